using System.Drawing;
using System.Drawing.Imaging;

using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Drawing.Print
{
	/// <summary>
	/// A set of small, static functions to make general Image Changes
	/// </summary>
	public class PrintImageTools
	{
		private PrintImageTools()
		{}

		public static unsafe void MakeGreyscale(Bitmap bitmap)
		{
			GraphicsUnit unit = GraphicsUnit.Pixel;
			RectangleF originalSize = bitmap.GetBounds(ref unit);
			Rectangle r = new Rectangle( (int)originalSize.X, (int)originalSize.Y, (int)originalSize.Width, (int)originalSize.Height );

			unsafe
			{
				// Get stride, we have to round it to multiple of 4 due to gdi+ alignment.
				int stride = 0;

				// Rows in a 32bpp locked bitmap already align to four bytes, so the rounding only
				// matters for other pixel sizes.
				stride = ((int)originalSize.Width) * sizeof(PixelData);
				if (stride % 4 != 0) 
					stride = 4 * (stride/4 + 1);

				// Lock the pixels into memory.
				BitmapData data = bitmap.LockBits(r, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

				// Change pscan0 to a byte pointer.
				byte* pData = (byte*)data.Scan0.ToPointer();

				// Loop through rows.
				for (int y = 0; y < bitmap.Height; y++) 
				{
					// Calculate pointer address at beginning of row.
					PixelData* pPixel = PixelAt(pData, stride, 0, y);

					// Loop through coloumns.
					for (int x = 0; x < bitmap.Width; x++) 
					{
						// Check if this pixel needs changed.
						if (pPixel->alpha > 0) 
						{
							// Integer weighting of 299, 587 and 114 parts per 1000; for example
							// red 200, green 100, blue 50 gives (59800+58700+5700)/1000 = 124.
							byte gsLevel = (byte) ( (299 * pPixel->red + 587 * pPixel->green + 114 * pPixel->blue) / 1000 );
							pPixel->blue = gsLevel;
							pPixel->green = gsLevel;
							pPixel->red = gsLevel;
						}

						// Increment pixel.
						pPixel = pPixel + 1;
					}
				}

				// Release lock.
				bitmap.UnlockBits(data);

				data = null;
				pData = null;
			}
		}

		#region Helper Functions
		/// <summary>
		/// Byte offset of a pixel, assuming four bytes per pixel.
		/// </summary>
		private static int CoordsToIndex(int x, int y, int stride)
		{
			return stride * y + x * 4;
		}

		private static int BGRA(byte B, byte G, byte R, byte A)
		{
			 // Packs bytes with blue lowest and alpha highest; alpha at 128 or more makes the
			 // result negative.
			 return B + (G << 8) + (R << 16) + (A << 24);
		}

		private static unsafe PixelData* PixelAt(byte* pBase, int stride, int x, int y) 
		{ 
			// Determine address of pixel
			return (PixelData*)(pBase + y*stride + x*sizeof(PixelData));
		}

		private static unsafe bool CheckPixel(byte *px, byte* startcolor)
		{
			bool match = true; 

			for(byte k = 0; k < 4; k++)
				match &= !(px[k] < startcolor[k] || px[k] > startcolor[k]);

			return match;
		}
		#endregion
	}
}
