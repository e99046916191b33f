using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Utilities
{
	public class ImageFilters
	{
		/// <summary>
		/// Weights sum to 16, with the centre at 4, the sides at 2 and the corners at 1, so nearer
		/// neighbours count for more in the blur.
		/// </summary>
		static int[,] blurMatrix = new int[3,3]{ { 1, 2, 1 },
																						 { 2, 4, 2 },
																						 { 1, 2, 1 }
																					 };

		/// <summary>
		/// Weights sum to zero, so a flat area gives 0 and only changes in intensity give a
		/// response.
		/// </summary>
		static int[,] laplacianMatrix = new int[3,3]{ { 1,  1,  1 },
																									{ 1, -8,  1 },
																									{ 1,  1,  1 }
																								};

		//***************************************************************************
		#region "     Pseudo Constructor     "
		//***************************************************************************
		private ImageFilters()
		{
		}
		#endregion





		//***************************************************************************
		#region "     Public Static Methods (Utility)     "
		//***************************************************************************
		//=======================================================
		// FindFillPath
		//
		//		Called to create a pathfilling image
		//=======================================================
		public static unsafe GraphicsPath FindFillPath(Bitmap image, Point pt)
		{
			// First, return value
			GraphicsPath path = new GraphicsPath();


			// Next, the actual working area
			UnsafeBitmap source = new UnsafeBitmap(image);
			// The bitmap stays locked for the whole trace and is unlocked only just before
			// returning. Any early return added here must unlock it too.
			source.LockBitmap();


			// Three, the check areas
			bool[,] edges = new bool[image.Width, image.Height];
			// Marks pixels TestArea has already scanned, so its recursion stops. Only edges is
			// used after the fill.
			bool[,] backedges = new bool[image.Width,image.Height];


			// Get the first char and depending on its color, determine how to apply colors
			PixelData* pData = source.PixelAt(pt.X, pt.Y);
			// The seed colour is the exact ARGB of the clicked pixel. The region is every pixel
			// reachable through up, down, left and right steps that has exactly that colour.
			TestArea(source, pt, edges, backedges, Color.FromArgb(pData->alpha, pData->red, pData->green, pData->blue), image.Width, image.Height);
			backedges = null;

			bool bFound = false;
			// Columns are scanned before rows, so the trace starts at the topmost edge pixel in
			// the leftmost column that has any edge.
			for (int x = 0; x < image.Width; x++)
			{
				for (int y = 0; y < image.Height; y++)
				{
					if (edges[x,y])
					{
						// Found first point
						BuildPath(path, new Point(x,y), edges, image.Width, image.Height);

						// Make it close and make it done
						bFound = true;
						// Closing the figure joins the last traced point back to the start point.
						path.CloseFigure();
						break;
					}
				}

				if (bFound)
				{
					break;
				}
			}

			source.UnlockBitmap();
			return path;
		}


		//=======================================================
		// CheckPoint
		//=======================================================
		private static bool CheckPoint(Point pt, int xOff, int yOff, bool[,] edges, bool[,] testedArea, int maxWidth, int maxHeight)
		{
			// Neighbours outside the image never count as candidates.
			if (pt.X + xOff < 0 || pt.X + xOff >= maxWidth || pt.Y + yOff < 0 || pt.Y + yOff >= maxHeight)
				return false;

			return (edges[pt.X + xOff,pt.Y + yOff] && !testedArea[pt.X + xOff,pt.Y + yOff]);
		}


		//=======================================================
		// BuildPath
		//=======================================================
		private static void BuildPath(GraphicsPath path, Point pt, bool[,] edges, int maxWidth, int maxHeight)
		{
			// Depth-first walk over edge pixels. Moves are tried in a fixed order: up, left,
			// right, down, then the four diagonals. Changing the order changes the outline
			// produced.
			Point origPt = pt;


			// Holds pixels we've visited
			int[,] visited = new int[maxWidth,maxHeight];
			bool bFinished = false;


			// Holds path we follow
			ArrayList aList = new ArrayList();
			// aList holds the current walk. Backing up pops from it, so the final path keeps only
			// points still on the walk.
			aList.Add(pt);
			while (!bFinished)
			{
				// Visited pixels are never entered again, which keeps the walk from looping.
				visited[pt.X,pt.Y] = 1;


				// Straight up first
				if (pt.Y-1 >= 0 && visited[pt.X,pt.Y - 1] == 0 && edges[pt.X,pt.Y - 1])
				{
					aList.Add(new Point(pt.X, pt.Y - 1));
					pt.Y--;
				}
				else if (pt.X-1 >= 0 && visited[pt.X - 1,pt.Y] == 0 && edges[pt.X - 1,pt.Y])
				{
					aList.Add(new Point(pt.X - 1, pt.Y));
					pt.X--;
				}
				else if (pt.X+1 < maxWidth && visited[pt.X + 1,pt.Y] == 0 && edges[pt.X + 1,pt.Y])
				{
					aList.Add(new Point(pt.X + 1, pt.Y));
					pt.X++;
				}
				else if (pt.Y+1 < maxHeight && visited[pt.X,pt.Y + 1] == 0 && edges[pt.X,pt.Y + 1])
				{
					aList.Add(new Point(pt.X, pt.Y + 1));
					pt.Y++;
				}
				else if (pt.X-1 >= 0 && pt.Y - 1 >= 0 && visited[pt.X - 1,pt.Y - 1] == 0 && edges[pt.X - 1,pt.Y - 1])
				{
					aList.Add(new Point(pt.X - 1, pt.Y - 1));
					pt.X--;
					pt.Y--;
				}
				else if (pt.X+1 < maxWidth && pt.Y - 1 >= 0 && visited[pt.X + 1,pt.Y - 1] == 0 && edges[pt.X + 1,pt.Y - 1])
				{
					aList.Add(new Point(pt.X + 1, pt.Y - 1));
					pt.X++;
					pt.Y--;
				}
				else if (pt.X-1 >= 0 && pt.Y + 1 < maxHeight && visited[pt.X - 1,pt.Y + 1] == 0 && edges[pt.X - 1,pt.Y + 1])
				{
					aList.Add(new Point(pt.X - 1, pt.Y + 1));
					pt.X--;
					pt.Y++;
				}
				else if (pt.X+1 < maxWidth && pt.Y+1 < maxHeight && visited[pt.X + 1,pt.Y + 1] == 0 && edges[pt.X + 1,pt.Y + 1])
				{
					aList.Add(new Point(pt.X + 1, pt.Y + 1));
					pt.X++;
					pt.Y++;
				}
				else
				{
					// First position, nowhere to go, leave
					if (pt.X - 1 == origPt.X && pt.Y - 1 == origPt.Y)
						break;

					// The walk stops once it is stuck on any of the eight neighbours of the start
					// point. It treats this as having gone all the way round.
					if (pt.X == origPt.X && pt.Y - 1 == origPt.Y)
						break;

					if (pt.X + 1 == origPt.X && pt.Y - 1 == origPt.Y)
						break;

					if (pt.X - 1 == origPt.X && pt.Y == origPt.Y)
						break;

					if (pt.X + 1 == origPt.X && pt.Y == origPt.Y)
						break;

					if (pt.X - 1 == origPt.X && pt.Y + 1 == origPt.Y)
						break;

					if (pt.X == origPt.X && pt.Y + 1 == origPt.Y)
						break;

					if (pt.X + 1 == origPt.X && pt.Y + 1 == origPt.Y)
						break;

					// Back up to last visited pt and continue from there
					//  We have to keep backing up until we find an unvisited point
					//  which is why we do this in a loop.

					// Back at the start with nowhere to go, the walk is done.
					if (aList.Count == 1)
						break;

					// The current point is popped and the one before it becomes current on the next
					// pass. If it has no unvisited neighbours, it is popped in turn, and so on.
					aList.RemoveAt(aList.Count - 1);
					pt = (Point)aList[aList.Count - 1];
				}
			}


			// Now turn this into a pretty path
			for (int i = 0; i < aList.Count - 1; i++)
				path.AddLine((Point)aList[i], (Point)aList[i + 1]);
		}


		//=======================================================
		// TestArea
		//=======================================================
		private static unsafe void TestArea(UnsafeBitmap source, Point pt, bool[,] edges, bool[,] testedArea, Color testColor, int maxWidth, int maxHeight)
		{
			// Bail if we've been here before
			if (testedArea[pt.X,pt.Y])
				return;

			// Marked before scanning so that recursive calls coming back to this point return at
			// once.
			testedArea[pt.X,pt.Y] = true;


			// Draw leftright
			int xMin = 0;
			int xMax = maxWidth - 1;
			int y = pt.Y;


			// First, left

			PixelData* pData = source.PixelAt(pt.X, pt.Y);
			// Scanline fill: first extend the run of matching pixels left and right along this
			// row, then recurse into matching pixels above and below it.
			for (int x = pt.X; x >= 0; x--)
			{
				testedArea[x,y] = true;

				if (!ComparePixelDataToColor(pData, testColor))
				{
					// Hit a non-matching color
					edges[x + 1,y] = true;
					// On the left side the edge mark goes on the last matching pixel, at x + 1.
					xMin = x + 1;
					break;
				}

				// Advance the pixel data
				pData--;
			}


			// Now, right
			pData = source.PixelAt(pt.X, pt.Y);
			for (int x = pt.X; x < maxWidth; x++)
			{
				testedArea[x,y] = true;

				if (!ComparePixelDataToColor(pData, testColor))
				{
					// Hit a non-matching color
					edges[x,y] = true;
					// On the right side the edge mark goes on the first non-matching pixel past
					// the run.
					xMax = x - 1;
					break;
				}

				// Advance the pixel data
				pData++;
			}


			// So, we've done one strip of pixels.  Check surrounding pixels
			//  to find edges
			for (int x = xMin; x <= xMax + 1 && x < maxWidth; x++)
			{
				// Up
				if (y - 1 >= 0)
				{
					pData = source.PixelAt(x, y - 1);
					if (!ComparePixelDataToColor(pData, testColor))
						edges[x,y] = true;
					else if (!testedArea[x,y - 1])
						TestArea(source, new Point(x, y - 1), edges, testedArea, testColor, maxWidth, maxHeight);
				}


				// Down
				if (y + 1 < maxHeight)
				{
					pData = source.PixelAt(x, y + 1);
					if (!ComparePixelDataToColor(pData, testColor))
						edges[x,y + 1] = true;
					else if (!testedArea[x,y + 1])
						TestArea(source, new Point(x, y + 1), edges, testedArea, testColor, maxWidth, maxHeight);
				}
			}
		}


		//=======================================================
		// SetFgColor
		//
		//		Called to set an image to the specified foreground color
		//
		// Parameters
		//		image		- Image we wish to colorize
		//		newColor		- The new fore ground color
		//		backColor	- The old BG color
		//=======================================================
		public static unsafe Bitmap SetFgColor(Bitmap image, Color newColor, Color backColor)
		{
			UnsafeBitmap bitmap = new UnsafeBitmap(image);
			bitmap.LockBitmap();


			// Go through and rip every color
			for (int y = 0; y < image.Height; y++)
			{
				PixelData* pData = bitmap.PixelAt(0, y);
				for (int x = 0; x < image.Width; x++)
				{
					// Matching is exact, alpha included. Every pixel not exactly backColor takes
					// newColor. The image is changed in place.
					if (!ComparePixelDataToColor(pData, backColor))
					{
						pData->blue = newColor.B;
						pData->green = newColor.G;
						pData->red = newColor.R;
						pData->alpha = newColor.A;
					}

					pData++;
				}
			}

			bitmap.UnlockBitmap();
			return bitmap.Bitmap;
		}


		//=======================================================
		// MakeTransparent
		//
		//		Called to make a color of an image transparent
		//
		// Parameters
		//		image		- Image we wish to change
		//		maskColor	- Color we wish to make transparent
		//=======================================================
		public static unsafe Bitmap MakeTransparent(Bitmap image, Color maskColor, Point pt, int width, int height)
		{
			UnsafeBitmap bitmap = new UnsafeBitmap(image);
			bitmap.LockBitmap();


			// width and height are exclusive end coordinates, not sizes. For example, pt = (10,10)
			// with width 20 covers x from 10 to 19.
			for (int y = pt.Y; y < height; y++)
			{
				PixelData* pData = bitmap.PixelAt(pt.X, y);
				for (int x = pt.X; x < width; x++)
				{
					if (ComparePixelDataToColor(pData, maskColor))
					{
						pData->blue = Color.Transparent.R;
						pData->green = Color.Transparent.G;
						pData->red = Color.Transparent.R;
						pData->alpha = Color.Transparent.A;
					}

					pData++;
				}
			}

			bitmap.UnlockBitmap();
			return bitmap.Bitmap;
		}


		/// <summary>
		/// The image as 8-bit grey levels indexed [x, y], with the count of pixels at each level
		/// added to levels (256 entries). Grey weighs red, green and blue 299, 587 and 114 parts per
		/// 1000.
		/// </summary>
		public static unsafe int[,] GetGreyScaleImageData(UnsafeBitmap image, int[] levels)
		{
			int w = image.Bitmap.Width;
			int h = image.Bitmap.Height;
			int[,] grey = new int[w, h];
			image.LockBitmap();
			for (int y = 0; y < h; y++)
			{
				PixelData* p = image.PixelAt(0, y);
				for (int x = 0; x < w; x++)
				{
					int level = (299 * p->red + 587 * p->green + 114 * p->blue) / 1000;
					grey[x, y] = level;
					levels[level]++;
					p++;
				}
			}
			image.UnlockBitmap();
			return grey;
		}

		//=======================================================
		// FloodFill
		//
		//		Called to flood fill an image area
		//
		// Parameters
		//		image		- Image we wish to colorize
		//		c			- Color we wish to paint with
		//		boundingRect - Boundaries of the update area
		//=======================================================
		public static Rectangle FloodFill(Bitmap image, Point pt, Color c, Rectangle boundingRect)
		{
			// Copy pertinent info
			Bitmap bitmap = new Bitmap(boundingRect.Width, boundingRect.Height);
			Graphics gfx = Graphics.FromImage(bitmap);
			gfx.DrawImage(image, new Rectangle(0, 0, boundingRect.Width, boundingRect.Height), boundingRect.X, boundingRect.Y, boundingRect.Width, boundingRect.Height, GraphicsUnit.Pixel);
			gfx.Dispose();


			UnsafeBitmap ub = new UnsafeBitmap(image);


			// Fill in image prior to copying back
			Rectangle newRect = ub.FloodFill(bitmap, pt, c);
			ub.Dispose();


			// Copy image back in
			gfx = Graphics.FromImage(image);
			gfx.DrawImage(bitmap, boundingRect.X, boundingRect.Y);
			gfx.Dispose();
			bitmap.Dispose();
			return newRect;
		}


		//=======================================================
		// FloodFill
		//
		//		Called to flood fill an image area.  Uses actual region
		//		for bounding
		//
		// Parameters
		//		image		- Image we wish to colorize
		//		c			- Color we wish to paint with
		//		boundingRect - Boundaries of the update area
		//=======================================================
		public static Rectangle FloodFill(Bitmap image, Point pt, Color c, Rectangle boundingRect, Region boundingRegion)
		{
			// Short calc if we don't have bounding region
			if (boundingRegion == null)
				return FloodFill(image, pt, c, boundingRect);


			// Copy pertinent info
			Bitmap bitmap = new Bitmap(boundingRect.Width, boundingRect.Height);
			Graphics gfx = Graphics.FromImage(bitmap);
			// Excluding the region paints everything outside it in a colour that differs from the
			// fill colour, so the fill stops at the region boundary (libgdiplus cannot Xor a path
			// into the clip).
			gfx.SetClip(boundingRegion, CombineMode.Exclude);
			if (c == Color.White)
				gfx.Clear(Color.Black);
			else
				gfx.Clear(Color.White);
			// The clip is reset so the image copy below covers the whole working bitmap.
			gfx.ResetClip();
			gfx.DrawImage(image, new Rectangle(0, 0, boundingRect.Width, boundingRect.Height), boundingRect.X, boundingRect.Y, boundingRect.Width, boundingRect.Height, GraphicsUnit.Pixel);
			gfx.Dispose();


			UnsafeBitmap ub = new UnsafeBitmap(image);


			// Fill in image prior to copying back
			Rectangle newRect = ub.FloodFill(bitmap, pt, c);
			ub.Dispose();


			// Copy image back in
			gfx = Graphics.FromImage(image);
			// Only pixels inside the region are written back, so the outside padding never reaches
			// image. The region, like pt, is in the working bitmap's coordinates.
			gfx.TranslateTransform(boundingRect.X, boundingRect.Y);
			gfx.SetClip(boundingRegion, CombineMode.Intersect);
			gfx.DrawImage(bitmap, 0, 0);
			gfx.Dispose();
			gfx = null;
			bitmap.Dispose();
			return newRect;
		}


		//=======================================================
		// FindHoles
		//
		//		Called to flood fill the holes on an image
		//=======================================================
		public static unsafe Bitmap FindHoles(Bitmap image, Color bgColor)
		{
			// Holes are background pixels not connected to the border. Every background pixel is
			// first painted red. Only red pixels connected to the border are then filled back to
			// bgColor, so enclosed holes stay red.
			ArrayList pointList = new ArrayList();
			UnsafeBitmap source = new UnsafeBitmap(image);
			source.LockBitmap();


			// First, find all the points in the image with the bgColor

			for (int y = 0; y < image.Height; y++)
			{
				// Find hole edges
				PixelData* pData = source.PixelAt(0, y);
				for (int x = 0; x < image.Width; x++)
				{
					if (ComparePixelDataToColor(pData, bgColor))
					{
						// Alpha is left unchanged, so the red test colour below has alpha 255 only
						// if the background did.
						pData->blue = 0;
						pData->green = 0;
						pData->red = 255;

						// Only background pixels on the image border become seeds for the refill.
						if (x == 0 || y == 0 || x == image.Width - 1 || y == image.Height - 1)
							pointList.Add(new Point(x, y));
					}
					pData++;
				}
			}

			source.UnlockBitmap();


			// Form our base
			Color c = Color.FromArgb(255, 0, 0);
			bool[,] area = null;
			for (int i = 0; i < pointList.Count; i++)
			{
				Point pt = (Point)pointList[i];
				if (area == null)
				{
					area = source.FloodFill(pt, bgColor);
				}
				else
				{
					// Seeds already covered by an earlier fill are skipped, so each connected
					// border area is filled once.
					if (area[pt.X,pt.Y])
						continue;

					source.FloodFill(pt, bgColor, area);
				}
			}

			return source.Bitmap;
		}


		//=======================================================
		// ComparePixelDataToColor
		//=======================================================
		public static unsafe bool ComparePixelDataToColor(PixelData *pData, Color c)
		{
			// Exact match on all four channels, so colours that differ only in alpha do not match.
			return (pData->blue == c.B && pData->green == c.G && pData->red == c.R && pData->alpha == c.A);
		}


		//=======================================================
		// ComparePixelDataToPixelData
		//=======================================================
		public static unsafe bool ComparePixelDataToPixelData(PixelData *pData1, PixelData* pData2)
		{
			return (pData1->blue == pData2->blue && pData1->green == pData2->green && pData1->red == pData2->red && pData1->alpha == pData2->alpha);
		}


		//=======================================================
		// RunOptimizedBlur
		//=======================================================
		public static unsafe void RunOptimizedBlur(int width, int height, int[,] srcData, int[,] destData, int radius)
		{
			// Pyramid kernel with powers of two, rising to the centre and falling after it. For
			// example, radius 2 gives 2, 4, 8, 4, 2, and radius 0 gives a single 2.
			int[] kernel = new int[radius * 2 + 1];
			int factor = 2;
			for (int x = 0; x < kernel.Length; x++)
			{
				kernel[x] = factor;
				if (x < radius)
					factor *= 2;
				else
					factor /= 2;
			}

			KernelEngine.RunOptimizedVariableKernel(width, height, srcData, destData, kernel, radius, true);
		}


		//=======================================================
		// RunOptimizedSampleAverage
		//=======================================================
		public static unsafe void RunOptimizedSampleAverage(int width, int height, int[,] srcData, int[,] destData, int radius)
		{
			KernelEngine.RunOptimizedSampleAverage(width, height, srcData, destData, radius);
		}


		//=======================================================
		// RunBlur3x3
		//=======================================================
		public static unsafe void RunBlur(int width, int height, int[,] srcData, int[,] destData, int passes)
		{
			KernelEngine.Run3x3Kernel(width, height, srcData, destData, blurMatrix, true, passes);
		}


		//=======================================================
		// RunEdgeDetect3x3
		//=======================================================
		public static unsafe void FindEdges(int width, int height, int[,] srcData, int[,] destData, int threshold)
		{
			KernelEngine.RunOptimized3x3Kernel(width, height, srcData, destData, laplacianMatrix, threshold, 0, 255);
		}


		//=======================================================
		// ApplyHistogramEqualization
		//=======================================================
		public static void ApplyHistogramEqualization(int width, int height, int[,] imageData, int[] histogram)
		{
			// hist becomes a cumulative lookup: each level maps to 255 times the share of pixels
			// at or below it. For example, 100 pixels with 50 at or below level i map i to 127.
			int length = width * height;
			int[] hist = new int[256];
			int total = 0;
			for (int i = 0; i < 256; i++)
			{
				total += histogram[i];
				hist[i] = (int)((255.0 * total) / length);
			}


			// Set image to new values
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					// Values in imageData must lie in 0..255, because they index the 256-entry
					// table.
					imageData[x,y] = hist[imageData[x,y]];
				}
			}
		}


		//=======================================================
		// DiscoverThreshold
		//=======================================================
		public static int DiscoverThreshold(int[] histogram)
		{
			// Iterative threshold: start at 128, average the two class means and repeat until the
			// value stops changing or about a hundred rounds have passed.
			long from, to, mean;
			long rounds = 0;
			double fm, tm;
			int[] hist = new int[256];
			hist[0] = histogram[0];
			for (long i = 1; i < 256; i++)
				hist[i] = hist[i - 1] + histogram[i];
			from = 0;
			mean = 128;
			do
			{
				from = mean;
				mean = 0;
				fm = 0;
				for (long i = 0; i < from; i++)
				{
					fm += histogram[i] * i;
				}
				// A class with no pixels takes the threshold itself as its mean.
				long below = (from > 0 ? hist[from - 1] : 0);
				fm = (below > 0 ? fm / below : from);


				tm = 0;
				for (long i = from; i < 256; i++)
				{
					tm += histogram[i] * i;
				}
				tm = (hist[255] > below ? tm / (hist[255] - below) : from);

				// For example, means of 40 and 100 give a next threshold of 70.
				mean = (int)((fm + tm) / 2);
				if (rounds++ > 100)
					break;
			} while (mean != from);

			return (int)mean;
		}


		//=======================================================
		// MakeOutline
		//=======================================================
		public static unsafe Bitmap MakeOutline(Bitmap image, Color bgColor, Color lineColor)
		{
			// res is cleared to bgColor and receives the lines. compare is an untouched copy that
			// is only read.
			Bitmap res = (Bitmap)image.Clone();
			Graphics gfx = Graphics.FromImage(res);
			gfx.Clear(bgColor);


			// Create a pristine copy
			UnsafeBitmap pristine = new UnsafeBitmap(res);
			UnsafeBitmap compare = new UnsafeBitmap((Bitmap)image.Clone());
			pristine.LockBitmap();
			compare.LockBitmap();


			for (int y = 0; y < pristine.Bitmap.Height; y++)
			{
				PixelData* compareData = compare.PixelAt(0, y);
				for (int x = 0; x < pristine.Bitmap.Width; x++)
				{
					if (x + 1 < pristine.Bitmap.Width)
					{
						// A pixel is marked when it differs from its right neighbour, so lines
						// fall on the left and top side of each colour boundary.
						if (!ComparePixelDataToPixelData(compareData, compareData + 1))
						{
							pristine.PixelAt(x, y)->red = lineColor.R;
							pristine.PixelAt(x, y)->green = lineColor.G;
							pristine.PixelAt(x, y)->blue = lineColor.B;
							pristine.PixelAt(x, y)->alpha = lineColor.A;
						}
					}
					compareData++;
				}
			}


			// Fill in Y edges
			for (int y = 0; y < pristine.Bitmap.Height; y++)
			{
				for (int x = 0; x < pristine.Bitmap.Width; x++)
				{
					if (y + 1 < pristine.Bitmap.Height)
					{
						if (!ComparePixelDataToPixelData(compare.PixelAt(x, y), compare.PixelAt(x, y + 1)))
						{
							pristine.PixelAt(x, y)->red = lineColor.R;
							pristine.PixelAt(x, y)->green = lineColor.G;
							pristine.PixelAt(x, y)->blue = lineColor.B;
							pristine.PixelAt(x, y)->alpha = lineColor.A;
						}
					}
				}
			}

			compare.UnlockBitmap();
			pristine.UnlockBitmap();
			// Only the compare copy is disposed. The returned bitmap belongs to the caller.
			compare.Bitmap.Dispose();

			return pristine.Bitmap;
		}


		//=======================================================
		// MakeOutline
		//=======================================================
		public static unsafe Bitmap MakeOutline(Bitmap image, Color bgColor, Pen pen)
		{
			Bitmap res = (Bitmap)image.Clone();
			Graphics gfx = Graphics.FromImage(res);
			gfx.Clear(bgColor);
			gfx.Dispose();


			// Create a pristine copy
			UnsafeBitmap pristine = new UnsafeBitmap(res);
			UnsafeBitmap compare = new UnsafeBitmap((Bitmap)image.Clone());
			// Edges are collected first and painted afterwards, so the drawing never affects the
			// comparison.
			int[,] edges = new int[pristine.Bitmap.Width, pristine.Bitmap.Height];
			pristine.LockBitmap();
			compare.LockBitmap();


			for (int y = 0; y < pristine.Bitmap.Height; y++)
			{
				PixelData* compareData = compare.PixelAt(0, y);
				for (int x = 0; x < pristine.Bitmap.Width; x++)
				{
					if (x + 1 < pristine.Bitmap.Width)
					{
						if (!ComparePixelDataToPixelData(compareData, compareData + 1))
						{
							edges[x,y] = 1;
						}
					}
					compareData++;
				}
			}


			// Fill in Y edges
			for (int y = 0; y < pristine.Bitmap.Height; y++)
			{
				for (int x = 0; x < pristine.Bitmap.Width; x++)
				{
					if (y + 1 < pristine.Bitmap.Height)
					{
						if (!ComparePixelDataToPixelData(compare.PixelAt(x, y), compare.PixelAt(x, y + 1)))
						{
							edges[x,y] = 1;
						}
					}
				}
			}

			compare.UnlockBitmap();
			pristine.UnlockBitmap();


			int width = pristine.Bitmap.Width;
			int height = pristine.Bitmap.Height;
			Brush br = new SolidBrush(pen.Color);
			gfx = Graphics.FromImage(pristine.Bitmap);
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					if (edges[x,y] == 1)
						gfx.FillEllipse(br, x - pen.Width / 2, y - pen.Width / 2, pen.Width, pen.Width);
				}
			}
			gfx.Dispose();
			br.Dispose();

			compare.Bitmap.Dispose();
			return pristine.Bitmap;
		}


		//=======================================================
		// UpdateOutlineMarkers
		//=======================================================
		private static bool UpdateOutlineMarkers(ref int cx, ref int cy, int w, int h, int xoff, int yoff, int count, ref Point lastPoint, int[,] edges, GraphicsPath path)
		{
			// count 0 marks the point as 3 and extends the path from the previous marked point.
			// Other counts mark it 2. Either way it is no longer 1 and will not be walked again.
			if (cx + xoff >= 0 && cx + xoff < w && cy + yoff >= 0 && cy + yoff < h && edges[cx + xoff,cy + yoff] == 1)
			{
				if (count == 0)
				{
					edges[cx,cy] = 3;
					if (lastPoint.X > -1)
						path.AddLine(lastPoint.X, lastPoint.Y, cx, cy);

					lastPoint.X = cx;
					lastPoint.Y = cy;
				}
				else
					edges[cx,cy] = 2;

				cx = cx + xoff;
				cy = cy + yoff;
				return true;
			}
			return false;
		}


		//=======================================================
		// MakePrintable
		//
		//  We actually make two passes at this.  First, we color the image
		//	into an outline.  We then make a complete copy of that outline.
		//	Making two passes allows us to do gray tones (gray scale), as
		//	well as outlines at the same time.
		//=======================================================
		public static unsafe Bitmap MakePrintable(Bitmap image, Color whiteColor, Color grayColor, Color killColor, bool useDots, bool useLines, int fitWidth, int fitHeight)
		{
			// Pass 1
			//  We ignore all non white, and non kill color items because we'll actually
			//	flood fill so we want to be able to flood fill to this image at some point
			//	so we can actually have clean gray scales

			UnsafeBitmap pristine = new UnsafeBitmap((Bitmap)image.Clone());

			pristine.LockBitmap();
			// Pass 1 reduces the image to two colours: white or kill pixels become black and all
			// others white. Alpha is left unchanged.
			for (int y = 0; y < image.Height; y++)
			{
				PixelData* pData = pristine.PixelAt(0, y);
				for (int x = 0; x < image.Width; x++)
				{
					if (ComparePixelDataToColor(pData, whiteColor) || ComparePixelDataToColor(pData, killColor))
					{
						pData->blue = 0;
						pData->green = 0;
						pData->red = 0;
					}
					else
					{
						pData->blue = 255;
						pData->green = 255;
						pData->red = 255;
					}
					pData++;
				}
			}

			pristine.UnlockBitmap();



			// Magic phase:  Now we resize the image
			Bitmap rez = ResizeUtility.FitImage(pristine.Bitmap, fitWidth, fitHeight, false);
			// FitImage returns a new bitmap, so the pre-resize copy is no longer needed.
			pristine.Bitmap.Dispose();

			// Create a pristine copy
			pristine = new UnsafeBitmap(rez);
			pristine.LockBitmap();
			for (int y = 0; y < pristine.Bitmap.Height; y++)
			{
				PixelData* pData = pristine.PixelAt(0, y);
				for (int x = 0; x < pristine.Bitmap.Width; x++)
				{
					// Resizing blends pixels. Thresholding red at 128 brings the image back to two
					// flat levels: light gray 196 and white. This is needed so the exact
					// comparisons below find clean edges.
					if (pData->red < 128)
					{
						pData->blue = 196;
						pData->green = 196;
						pData->red = 196;
					}
					else
					{
						pData->blue = 255;
						pData->green = 255;
						pData->red = 255;
					}
					pData++;
				}
			}

			pristine.UnlockBitmap();



			// Now do 2nd pass against resized data
			UnsafeBitmap compare = new UnsafeBitmap((Bitmap)pristine.Bitmap.Clone());
			int[,] edges = new int[pristine.Bitmap.Width, pristine.Bitmap.Height];
			pristine.LockBitmap();
			compare.LockBitmap();

			for (int y = 0; y < pristine.Bitmap.Height; y++)
			{
				PixelData* compareData = compare.PixelAt(0, y);
				for (int x = 0; x < pristine.Bitmap.Width; x++)
				{
					// Find X edges

					if (x + 1 < pristine.Bitmap.Width)
					{
						// As in MakeOutline, a pixel is marked when it differs from its right
						// neighbour and, below, from the pixel under it.
						if (!ComparePixelDataToPixelData(compareData, compareData + 1))
						{
							edges[x,y] = 1;
							if (useLines)
							{
								pristine.PixelAt(x, y)->red = 0;
								pristine.PixelAt(x, y)->green = 0;
								pristine.PixelAt(x, y)->blue = 0;
							}
						}
					}
					compareData++;
				}
			}


			// Fill in Y edges
			for (int y = 0; y < pristine.Bitmap.Height; y++)
			{
				for (int x = 0; x < pristine.Bitmap.Width; x++)
				{
					if (y + 1 < pristine.Bitmap.Height)
					{
						if (!ComparePixelDataToPixelData(compare.PixelAt(x, y), compare.PixelAt(x, y + 1)))
						{
							edges[x,y] = 1;
							if (useLines)
							{
								pristine.PixelAt(x, y)->red = 0;
								pristine.PixelAt(x, y)->green = 0;
								pristine.PixelAt(x, y)->blue = 0;
							}
						}
					}
				}
			}

			compare.UnlockBitmap();
			pristine.UnlockBitmap();


			// If no dots, then we're done
			if (!useDots)
			{
				compare.Bitmap.Dispose();
				edges = null;
				return pristine.Bitmap;
			}


			// Trace the path from one endpoint to another (will be all curvy where we have no lines)
			int width = pristine.Bitmap.Width;
			int height = pristine.Bitmap.Height;
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					if (edges[x,y] == 1)
					{
						bool done = false;
						int cx = x;
						int cy = y;
						// cnt is incremented before use, so it runs 17, 18, 19, 20, 0. The fifth
						// step is the first dot, and after that every 21st step, since cnt wraps
						// from 20 to 0.
						int cnt = 16;	// 0 == Dashed dot

						// The walk only follows pixels still marked 1 and marks each one it
						// leaves, so it always ends.
						while (!done)
						{
							// Clip
							if (cnt >= 20)
								cnt = 0;
							else
								cnt++;


							// Test all directions for next valid edge
							// Right
							if (cx + 1 < width && edges[cx + 1,cy] == 1)
							{
								if (cnt == 0)
									edges[cx,cy] = 3;	// Gap where dash is
								else
									edges[cx,cy] = 2;	// Mark spot

								cx = cx + 1;
							}
							else if (cx - 1 >= 0 && edges[cx - 1,cy] == 1)
							{
								if (cnt == 0)
									edges[cx,cy] = 3;	// Gap where dash is
								else
									edges[cx,cy] = 2;	// Mark spot

								cx = cx - 1;
							}
							else if (cy + 1 < height && edges[cx,cy + 1] == 1)
							{
								if (cnt == 0)
									edges[cx,cy] = 3;	// Gap where dash is
								else
									edges[cx,cy] = 2;	// Mark spot

								cy = cy + 1;
							}
							else if (cy - 1 >= 0 && edges[cx,cy - 1] == 1)
							{
								if (cnt == 0)
									edges[cx,cy] = 3;	// Gap where dash is
								else
									edges[cx,cy] = 2;	// Mark spot

								cy = cy - 1;
							}
							else if (cx + 1 < width && cy + 1 < height && edges[cx + 1,cy + 1] == 1)
							{
								if (cnt == 0)
									edges[cx,cy] = 3;	// Gap where dash is
								else
									edges[cx,cy] = 2;	// Mark spot

								cx = cx + 1;
								cy = cy + 1;
							}
							else if (cx + 1 < width && cy - 1 >= 0 && edges[cx + 1,cy - 1] == 1)
							{
								if (cnt == 0)
									edges[cx,cy] = 3;	// Gap where dash is
								else
									edges[cx,cy] = 2;	// Mark spot

								cx = cx + 1;
								cy = cy - 1;
							}
							else if (cx - 1 >= 0 && cy + 1 < height && edges[cx - 1,cy + 1] == 1)
							{
								if (cnt == 0)
									edges[cx,cy] = 3;	// Gap where dash is
								else
									edges[cx,cy] = 2;	// Mark spot

								cx = cx - 1;
								cy = cy + 1;
							}
							else if (cx - 1 >= 0 && cy - 1 >= 0 && edges[cx - 1,cy - 1] == 1)
							{
								if (cnt == 0)
									edges[cx,cy] = 3;	// Gap where dash is
								else
									edges[cx,cy] = 2;	// Mark spot

								cx = cx - 1;
								cy = cy - 1;
							}
							else
								done = true;
						}
					}
				}
			}

			Graphics gfx = Graphics.FromImage(pristine.Bitmap);
			// Clipping to the bitmap keeps dots at the image border inside it.
			gfx.SetClip(new Rectangle(0, 0, pristine.Bitmap.Width, pristine.Bitmap.Height));
			SolidBrush br = new SolidBrush(Color.Black);
			// Dots are 5 pixels across and centred on each pixel marked 3.
			float xdim = 5.0f;
			float xdimHalf = xdim / 2.0f;

			gfx.SmoothingMode = SmoothingMode.HighQuality;
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					if (edges[x,y] == 3)
						gfx.FillEllipse(br, x - xdimHalf, y - xdimHalf, xdim, xdim);
				}
			}
			gfx.Dispose();
			br.Dispose();

			compare.Bitmap.Dispose();
			edges = null;
			return pristine.Bitmap;
		}
		#endregion
	}
}
