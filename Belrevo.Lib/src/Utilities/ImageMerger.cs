using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Utilities
{
	public class ImageMerger
	{
		private ImageMerger() 
		{
		}

		/// <summary>
		/// Copies every pixel of src whose alpha is above zero onto dest at destPt, replacing
		/// rather than blending, so partly transparent pixels overwrite dest with their own alpha.
		/// Nothing clips to dest, so src placed at destPt must lie wholly inside dest.
		/// </summary>
		public static unsafe void WriteImage(Bitmap src, Bitmap dest, Point destPt)
		{
			//get src image information
			GraphicsUnit pixEl = GraphicsUnit.Pixel;
			RectangleF bounds = src.GetBounds(ref pixEl);
			Rectangle srcRect = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
			// Row stride is width times the 4-byte PixelData, rounded up to a multiple of 4; with
			// 4-byte pixels the rounding never changes it, e.g. width 10 gives 40.
			int srcStride = ((int)bounds.Width) * System.Runtime.InteropServices.Marshal.SizeOf((object)(new PixelData()));
			if(srcStride % 4 != 0)
				srcStride = 4 * (srcStride / 4 + 1);
			// Both bitmaps are locked as 32bpp ARGB so each pixel matches the blue, green, red,
			// alpha byte order of PixelData.
			BitmapData srcBmData = src.LockBits(srcRect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte* srcPointer = (byte*) srcBmData.Scan0.ToPointer();
			

			//get dest image information
			bounds = dest.GetBounds(ref pixEl);
			Rectangle destRect = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
			int destStride = ((int)bounds.Width) * System.Runtime.InteropServices.Marshal.SizeOf((object)(new PixelData()));
			if(destStride % 4 != 0)
				destStride = 4 * (destStride / 4 + 1);
			BitmapData destBmData = dest.LockBits(destRect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte* destPointer = (byte*) destBmData.Scan0.ToPointer();

			//run thru src image
			for(int y = 0; y < src.Height; y++)
			{
				PixelData* srcPix = PixelAt(srcPointer, 0, y, srcStride);
				// The dest row starts at destPt.X, and destPix then steps one pixel per src
				// column.
				PixelData* destPix = PixelAt(destPointer, destPt.X, destPt.Y + y, destStride);

				for(int x = 0; x < src.Width; x++)
				{
					//check to see if this one is drawn
					if((*srcPix).alpha > 0)
					{
						(*destPix).red = (*srcPix).red;
						(*destPix).green = (*srcPix).green;
						(*destPix).blue = (*srcPix).blue;
						(*destPix).alpha = (*srcPix).alpha;
					}
					//advance the pointer to the next pix
					srcPix++;
					destPix++;
				}
			}

			//unlock the src image
			src.UnlockBits(srcBmData);
			srcBmData = null;
			srcPointer = null;

			//unlock the dest image
			dest.UnlockBits(destBmData);
			destBmData = null;
			destPointer = null;
		}

		/// <summary>
		/// stride here is the row stride in bytes, not the pixel width; for x 3, y 2 and stride 40
		/// the offset is 2*40 + 3*4 = 92.
		/// </summary>
		public static unsafe PixelData* PixelAt(byte* pBase, int x, int y, int stride)
		{
			return (PixelData*)(pBase + y * stride + x * Marshal.SizeOf(new PixelData()));
		}
	}
} // end namespace
