using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Utilities
{
	public class ImageModify
	{
		private ImageModify()
		{
		}

        /// <summary>
        /// stride is the row stride in bytes; the offset is y*stride + x*4, so x 1, y 1 with stride
        /// 8 gives 12.
        /// </summary>
        public static unsafe PixelData* PixelAt(byte* pBase, int x, int y, int stride)
        {
            return (PixelData*) (pBase + y*stride + x*Marshal.SizeOf(new PixelData()));
        }
	}
} // end namespace
