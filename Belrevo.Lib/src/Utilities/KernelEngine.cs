using System;
using System.Drawing.Imaging;

using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Utilities
{
	public class KernelEngine
	{
		//if you try to instantiate
		//this class you're going to have a bad day
		private KernelEngine()
		{
		}

		/// <summary>
		/// Box blur done as a horizontal pass into tempData followed by a vertical pass into
		/// destData, which must already be width by height. With radius zero or less the method
		/// returns at once and destData is left as it was.
		/// </summary>
		public static void RunOptimizedSampleAverage(int width, int height, int[,] srcData, int[,] destData, int radius)
		{
			if(radius <= 0)
			{
				destData = (int[,])destData.Clone();
				return;
			}

			//max x and y
			int maxX = width - 1;
			int maxY = height - 1;

			int sum = 0;
			int cnt = 0;
			int leftX = 0;
			int rightX = 0;
			int topY = 0;
			int bottomY = 0;

			//horizontal
			int[,] tempData = new int[width, height];
			for(int y = 0; y < height; y++)
			{
				leftX = 0;
				// The window starts at columns 0 to radius-1 and moves right once x passes radius,
				// so it is narrower at the left edge; radius 2 gives 0..2 at x 0 and 1..4 at x 3.
				rightX = radius - 1;
				for(int x = 0; x < width; x++)
				{
					//setup the array
					if(x > radius) 
						leftX++;
					if(width > x + radius) 
						rightX++;
					else
						rightX = width - 1;

					sum = 0;
					cnt = 0;

					for(int newX = leftX; newX <= rightX; newX++)
					{
						sum += srcData[newX, y];
						cnt++;
					}
					// cnt is never zero because each window holds at least one column; the
					// division is integer and rounds toward zero.
					tempData[x,y] = sum / cnt;
				}
			}

			//vertical
			topY = 0;
			// topY and bottomY are set before the row loop since each row window is shared by
			// every column in it.
			bottomY = radius - 1;
			for(int y = 0; y < height; y++)
			{
				//setup the array
				if(y > radius) 
					topY++;
				if(height > y + radius) 
					bottomY++;
				else
					bottomY = height - 1;

				for(int x = 0; x < width; x++)
				{
					sum = 0;
					cnt = 0;
					for(int newY = topY; newY <= bottomY; newY++)
					{
						sum += tempData[x, newY];
						cnt++;
					}

					destData[x, y] = sum / cnt;
				}
			}
		}

		/// <summary>
		/// Weights the (2r+1)-square neighbourhood by prototype, leaving out every sample whose
		/// column index n equals radius. With useCoef the sum is divided by the summed weights,
		/// which throws if those weights add up to zero.
		/// </summary>
		public static void RunVariableKernel(int width, int height, int[,] srcData, int[,] destData, int[,] prototype, int radius, bool useCoef)
		{
			//max x and y
			int maxX = width - 1;
			int maxY = height - 1;
			int sum = 0;
			int coef = 0;
			for(int x = 0; x < width; x++)
			{
				for(int y = 0; y < height; y++)
				{
					sum = 0;
					coef = 0;

					for(int i = -radius, m = 0; i <= radius; i++, m++)
					{
						for(int k = -radius, n = 0; k <= radius; k++, n++)
						{
							//check x
							if(x + i < 0 || x + i > maxX)
							{
								continue;
							}

							//check y
							if(y + k < 0 || y + k > maxY || n == radius)
							{
								continue;
							}

							sum += srcData[x + i, y + k] * prototype[m, n];
							coef += prototype[m, n];
						}
					}


					//set it
					if(useCoef) 
						destData[x, y] = sum / coef;
						
					else
						destData[x, y] = sum;
				}
			}

		}

		/// <summary>
		/// Adds a horizontal and a vertical 1-D pass over the same prototype weights; the vertical
		/// pass leaves out the centre tap (m == radius) so the centre pixel is counted once. Always
		/// divides by the summed weights.
		/// </summary>
		public static void RunOptimizedVariableKernel(int width, int height, int[,] srcData, int[,] destData, int[] prototype, int radius, bool useCoef)
		{
			//max x and y
			int maxX = width - 1;
			int maxY = height - 1;
			int sum = 0;
			int coef = 0;
			int x = 0;
			int y = 0;

			for(x = 0;  x < width; x++)
			{
				for(y = 0; y < height; y++)
				{
					sum = 0;
					coef = 0;
					//calc horizontal average
					for(int i = -radius, n = 0; i <= radius; i++, n++)
					{
						//check x
						if(x + i < 0 || x + i > maxX)
						{
							continue;
						}

						sum += srcData[x + i, y] * prototype[n];
						coef += prototype[n];
					}

					//calc vertical average
					for(int k = -radius, m = 0; k <= radius; k++, m++)
					{
						//check y
						if(y + k < 0 || y + k > maxY || m == radius)
						{
							continue;
						}

						sum += srcData[x, y + k] * prototype[m];
						coef += prototype[m];
					}


					//set it
					destData[x, y] = sum / coef;
				}
			}
		}

		/// <summary>
		/// runs a 3x3 kernel and sets each value to the max or min
		/// value depending on whether it passes the threshold
		/// </summary>
		/// <param name="width">the width of the image</param>
		/// <param name="height">the height of the image</param>
		/// <param name="srcData">the source data</param>
		/// <param name="destData">the destination data</param>
		/// <param name="matrix">the kernel filter you want to use</param>
		/// <param name="threshold">values above this get the max value</param>
		/// <param name="thresholdMinValue">value for everything at or below the threshold</param>
		/// <param name="thresholdMaxValue">value for everything above the threshold</param>
		public static void RunOptimized3x3Kernel(int width, int height, int[,] srcData, int[,] destData, int[,] matrix, int threshold, int thresholdMinValue, int thresholdMaxValue)
		{
			// The matrix is 3x3, so the neighbourhood is one pixel on each side.
			int radius = 1;

			//max x and y
			int maxX = width - 1;
			int maxY = height - 1;
			int sum = 0;

			for(int x = 0; x < width; x++)
			{
				for(int y = 0; y < height; y++)
				{
					sum = 0;

					for(int i = -radius, m = 0; i <= radius; i++, m++)
					{
						//check x
						if(x + i < 0 || x + i > maxX)
						{
							continue;
						}

						for(int k = -radius, n = 0; k <= radius; k++, n++)
						{
							//check y
							if(y + k < 0 || y + k > maxY)
							{
								continue;
							}

							sum += srcData[x + i, y + k] * matrix[m, n];
						}
					}

					// Taking the absolute value lets a negative edge response pass the threshold
					// as well.
					sum = Math.Abs(sum);

					//apply the threshold
					if(sum > threshold)
						sum = thresholdMaxValue;
					else
						sum = thresholdMinValue;

					//set it
					destData[x, y] = sum;
				}
			}
		}

		/// <summary>
		/// loads the kernel[] with the values centered
		/// around x and y
		/// </summary>
		/// <param name="x">center</param>
		/// <param name="y">center</param>
		/// <param name="xmax">max width</param>
		/// <param name="ymax">max height</param>
		/// <param name="tempData">source data</param>
		/// <param name="kernel">the 3x3 array to store the surounding vals in</param>
		public static void Kernel3x3Loader(int x, int y, int xmax, int ymax, int[,] tempData, int[,] kernel)
		{

				//top row
				if(x > 0 && y > 0) kernel[0, 0] = tempData[x - 1, y - 1];
				else kernel[0, 0] = 0;
				if(y > 0) kernel[1, 0] = tempData[x, y - 1];
				else kernel[1, 0] = 0;
				if(x < xmax && y > 0) kernel[2, 0] = tempData[x + 1, y - 1];
				else kernel[2, 0] = 0;

				//middle row
				if(x > 0) kernel[0, 1] = tempData[x - 1, y];
				else kernel[0, 1] = 0;
				kernel[1, 1] = tempData[x, y];
				if(x < xmax) kernel[2, 1] = tempData[x + 1, y];
				else kernel[2, 1] = 0;

				//bottom row
				if(x > 0 && y < ymax) kernel[0, 2] = tempData[x - 1, y + 1];
				else kernel[0, 2] = 0;
				if(y < ymax) kernel[1, 2] = tempData[x, y + 1];
				else kernel[1, 2] = 0;
				if(x < xmax && y < ymax) kernel[2, 2] = tempData[x + 1, y + 1];
				else kernel[2, 2] = 0;
			}


		/// <summary>
		/// does too many things
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="xmax"></param>
		/// <param name="ymax"></param>
		/// <param name="kernel"></param>
		/// <param name="matrix"></param>
		/// <param name="useCoef"></param>
		/// <returns></returns>
		public static int Calc3x3Kernel(int x, int y, int xmax, int ymax, int[,] kernel, int[,] matrix, bool useCoef)
		{
			int sum = 0;
			int coef = 0;

			for(int i = 0; i < 3; i++)
			{
				if(x + i - 1 < 0 || x + i - 1 > xmax)
					continue;
				for(int j = 0; j < 3; j++)
				{
					if(y + j - 1 < 0 || y + j - 1 > ymax)
						continue;

					sum += (kernel[i, j] * matrix[i, j]);
					coef += matrix[i, j];
				}
			}

			if(useCoef)
				sum = (int)((double)sum / (double)coef);

			return sum;
		}

		/// <summary>
		/// runs the kernel utilizing data for the source and destination values
		/// </summary>
		/// <param name="width">the width of the image</param>
		/// <param name="height">the height of the image</param>
		/// <param name="data">the source data all temp vals should be truncated out</param>
		/// <param name="matrix">the kernel filter you want to use</param>
		/// <param name="max">max val, larger values are clamped to it</param>
		/// <param name="min">min val, smaller values are clamped to it</param>
		public static void Run3x3Kernel(int width, int height, int[,] data, int[,] matrix, int max, int min)
		{
			//subtract widh and height by 1 so we don't have 
			//to perform this operation in the sum calculation above
			int maxWidth = width - 1;
			int maxHeight = height - 1;

			//sum will be updated with each extra addition to the sum
			int sum = 0;

			//this takes care of everything for us :>
			int[,] tempData = (int[,])data.Clone();
			int[,] kernel = new int[3, 3];

			for(int x = 0; x < width; x++)
			{
				for(int y = 0; y < height; y++)
				{

					//load up the kernel
					KernelEngine.Kernel3x3Loader(x, y, maxWidth, maxHeight, tempData, kernel);

					//run it
					sum = Math.Abs(KernelEngine.Calc3x3Kernel(x, y, maxWidth, maxHeight, kernel, matrix, false));

					//check the max and min
					sum = Math.Max(sum, min);			
					sum = Math.Min(sum, max);

					data[x, y] = sum;
				} // end for y
			} // end for x
		} // end run3x3kernel	

		public static void Run3x3Kernel(int width, int height, int[,] srcData, int[,] destData, int[,] matrix, bool useCoef)
		{
			Run3x3Kernel(width, height, srcData, destData, matrix, useCoef, 1);
		}

		public static void Run3x3Kernel(int width, int height, int[,] srcData, int[,] destData, int[,] matrix, bool useCoef, int passes)
		{
			//subtract widh and height by 1 so we don't have 
			//to perform this operation in the sum calculation above
			int maxWidth = width - 1;
			int maxHeight = height - 1;

			//this takes care of everything for us :>
			int[,] kernel = new int[3, 3];


			// Each pass reads from a copy of the last pass output and never from destData while it
			// is being written.
			int[,] sourceData = (int[,])srcData.Clone();

			//loop control thingy
			for(int i = 0; i < passes; i++)
			{
				for(int x = 0; x < width; x++)
				{
					for(int y = 0; y < height; y++)
					{
						//load up the kernel
						KernelEngine.Kernel3x3Loader(x, y, maxWidth, maxHeight, sourceData, kernel);

						//run it
						destData[x, y] = KernelEngine.Calc3x3Kernel(x, y, maxWidth, maxHeight, kernel, matrix, useCoef);
					} // end for y
				}// end for x

				sourceData = (int[,])destData.Clone();
			}

		}

		public static void Run3x3Kernel(int width, int height, int[,] data, int[,] matrix, bool useCoef)
		{
			Run3x3Kernel(width, height, data, matrix, useCoef, 1);
		}

		/// <summary>
		/// Runs in place; each pass takes a new copy of data so that the pass reads a stable image.
		/// </summary>
		public static void Run3x3Kernel(int width, int height, int[,] data, int[,] matrix, bool useCoef, int passes)
		{
			//subtract widh and height by 1 so we don't have 
			//to perform this operation in the sum calculation above
			int maxWidth = width - 1;
			int maxHeight = height - 1;

			//this takes care of everything for us :>
			int[,] tempData = null;
			int[,] kernel = new int[3, 3];

			for(int i = 0; i < passes; i++)
			{
				tempData = null;
				tempData = (int[,])data.Clone();

				for(int x = 0; x < width; x++)
				{
					for(int y = 0; y < height; y++)
					{
						//load up the kernel
						KernelEngine.Kernel3x3Loader(x, y, maxWidth, maxHeight, tempData, kernel);

						//run it
						data[x, y] = KernelEngine.Calc3x3Kernel(x, y, maxWidth, maxHeight, kernel, matrix, useCoef);
					} // end for y
				}// end for x
			}
		}
	}
}
