using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Belrevo.Lib.DataObjects
{
	/// <summary>
	/// UnsafeBitmap - unsafe wrapper around a GDI+ Bitmap
	/// </summary>
	//--------------------------------------------

	public class UnsafeBitmap
	{
		//--------------------------------------
		// Memebers
		//
		private Bitmap bitmap					= null;
		private BitmapData bitmapData			= null;
		private int stride;

		//The unsafe Byte* equivalent to using IntPtr with Marshal
		private unsafe byte* pBase				= null;

		//To be used when filling in 32 bit blocks (faster)
		private int fillColor					= 0;
		private bool[,]pixelsChecked			= null;
		/// <summary>
		/// fillBounds holds min x, min y, max x, max y of the filled area; the fill only widens it,
		/// so it must be preset before a fill starts.
		/// </summary>
		private int[] fillBounds				= new int[4];

		//--------------------------------------
		// Constructor/Destructor
		//
		public UnsafeBitmap(int width, int height)
			{ this.bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb); }

		/// <summary>
		/// Redraws into a new 32bpp ARGB bitmap so its format matches the one LockBitmap locks
		/// with, and the caller's bitmap is never written.
		/// </summary>
		public UnsafeBitmap(Bitmap bitmap)
		{
			Bitmap temp = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(temp);
			g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
			g.Dispose();
			this.bitmap = temp;
		}

		public void Dispose()
			{ this.bitmap.Dispose(); }

		//--------------------------------------
		// Accessors
		//

		public Bitmap Bitmap
			{ get { return this.bitmap; } }

		public Point PixelSize
		{
			get
			{
				GraphicsUnit unit = GraphicsUnit.Pixel;
				RectangleF bounds = bitmap.GetBounds(ref unit);
				return new Point((int)bounds.Width, (int)bounds.Height);
			}
		}


		//--------------------------------------
		// Memeber Functions
		//
		public unsafe void LockBitmap()
		{
			// Pair every LockBitmap with UnlockBitmap; PixelAt is only meaningful in between.
			GraphicsUnit unit = GraphicsUnit.Pixel;
			RectangleF boundsF = bitmap.GetBounds(ref unit);
			Rectangle bounds = new Rectangle((int)boundsF.X,
											 (int)boundsF.Y,
											 (int)boundsF.Width,
											 (int)boundsF.Height);

			//Figure out the number of bytes in a row
			//This is rounded up to be a multiple of 4 bytes, since a scan line in an image must always be a multiple of 4 bytes in length.
			stride = (int)boundsF.Width * sizeof(PixelData);
			if (stride % 4 != 0) stride = 4 * (stride / 4 + 1);

			//Lock the bitmap
			bitmapData = bitmap.LockBits(bounds, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			//Get the address of the first line.
			pBase  = (byte*)bitmapData.Scan0.ToPointer();
		}

		/// <summary>
		/// No bounds check; the address comes from the row size computed in LockBitmap.
		/// </summary>
		public unsafe PixelData* PixelAt(int x, int y)
		{
			return (PixelData*)(pBase + y * stride + x * sizeof(PixelData));
		}

		public unsafe void UnlockBitmap()
		{
			// Drops the pointer so nothing keeps an address into the released bits.
			bitmap.UnlockBits(bitmapData);
			bitmapData = null;
			pBase = null;
		}

		//Byte access methods
		public static byte GetR(int ARGB)
			{ return LoByte(LoWord(ARGB)); }

		public static byte GetG(int ARGB)
			{ return HiByte(LoWord(ARGB)); }

		public static byte GetB(int ARGB)
			{ return LoByte(HiWord(ARGB)); }

		public static byte GetA(int ARGB)
			{ return HiByte(HiWord(ARGB)); }

		/// <summary>
		/// R sits in the low byte, matching GetR..GetA: RGBA(1, 2, 3, 4) is 0x04030201. BGRA packs
		/// the other way round, so GetR on its result returns blue.
		/// </summary>
		public static int RGBA(byte R, byte G, byte B, byte A)
			{ return R | G << 8 | B << 16 | A << 24; }

		public static int RGB(byte R, byte G, byte B)
			{ return R | G << 8 | B << 16; }

		public static int BGRA(byte B, byte G, byte R, byte A)
			{ return B | G << 8 | R << 16 | A << 24; }

		public static int BGR(byte B, byte G, byte R)
			{ return B | G << 8 | R << 16; }

		#region Conversion Utility
		public static short LoWord(int n)
			{ return (short)(n & 0xFFFF); }

		/// <summary>
		/// Masking after the shift drops the sign bits that an arithmetic shift copies in for
		/// negative values.
		/// </summary>
		public static short HiWord(int n)
			{ return (short)((n >> 16) & 0xFFFF); }

		public static byte LoByte(short n)
			{ return (byte)(n & 0xFF); }

		public static byte HiByte(short n)
			{ return (byte)((n >> 8) & 0xFF); }
		#endregion

		#region Flood fill
		/// <summary>
		/// Fills the area of pt's colour in image (not this wrapper's bitmap) and returns the
		/// bounds of what was filled.
		/// </summary>
		public unsafe Rectangle FloodFill(Bitmap image, Point pt, Color c)
		{
			BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			pixelsChecked = new bool[image.Width, image.Height];
			Fill((byte*)data.Scan0.ToPointer(), data.Stride, image.Size, pt, c);
			image.UnlockBits(data);
			return Rectangle.FromLTRB(fillBounds[0], fillBounds[1], fillBounds[2] + 1, fillBounds[3] + 1);
		}

		/// <summary>
		/// Fills the area of pt's colour in this bitmap and returns the map of the pixels filled.
		/// </summary>
		public bool[,] FloodFill(Point pt, Color c)
		{
			bool[,] area = new bool[bitmap.Width, bitmap.Height];
			FloodFill(pt, c, area);
			return area;
		}

		/// <summary>
		/// Fills the area of pt's colour in this bitmap, adding the pixels filled to area; pixels
		/// already in area are not filled again.
		/// </summary>
		public unsafe void FloodFill(Point pt, Color c, bool[,] area)
		{
			LockBitmap();
			pixelsChecked = area;
			Fill(pBase, stride, bitmap.Size, pt, c);
			UnlockBitmap();
		}

		private unsafe void Fill(byte* scan0, int stride, Size size, Point pt, Color c)
		{
			fillColor = BGRA(c.B, c.G, c.R, c.A);
			fillBounds[0] = fillBounds[1] = int.MaxValue;
			fillBounds[2] = fillBounds[3] = int.MinValue;
			int startColor = *(int*)(scan0 + CoordsToIndex(pt.X, pt.Y, stride));
			LinearFloodFill4(scan0, pt.X, pt.Y, size, stride, (byte*)&startColor);
		}
		#endregion

		#region Line flood fill
		//Fast flood fill algorithm
		private unsafe void LinearFloodFill4(byte* scan0, int x, int y, Size bmpsize, int stride, byte *startcolor)
		{
			// fillColor, pixelsChecked and fillBounds must be set up before the first call;
			// fillColor is written as one 32-bit value per pixel.
			int *px = (int*)(scan0+CoordsToIndex(x,y,stride));
			fillBounds[1]=Math.Min(fillBounds[1],y);
			fillBounds[3]=Math.Max(fillBounds[3],y);  
			
			int l=x;
			int *lp=px;
			while(true)
			{
				*lp=fillColor;
				pixelsChecked[l,y]=true;
				--l;
				--lp;     
				// Stops at the first pixel that differs from the start colour or was already
				// visited; pixelsChecked is what keeps the recursion from refilling a span.
				if (l < 0 || CheckPixel((byte*)lp, startcolor)==false || pixelsChecked[l,y])
				{
					break;
				}
			}

			// l ends one past the last filled pixel, so step back before recording the bound; r is
			// handled the same way below.
			++l;      
			fillBounds[0]=Math.Min(fillBounds[0],l);
			
			int r=x;
			lp=px;
			while(true)
			{
				*lp=fillColor; 
				pixelsChecked[r,y]=true;
				++r;
				++lp;
				if (r >= bmpsize.Width || CheckPixel((byte*)lp, startcolor)==false || pixelsChecked[r,y])
				{
					break;
				}
			}    
			r--;
			fillBounds[2]=Math.Max(fillBounds[2],r);
			
			lp=(int*)(scan0+CoordsToIndex(l,y,stride));
			// Recurses into the rows above and below only where a pixel matches the start colour
			// and is unvisited.
			for(int i=l;i<=r;++i)
			{
				if(y>0 && CheckPixel(scan0+CoordsToIndex(i,y-1,stride),startcolor) && !pixelsChecked[i,y-1])
					LinearFloodFill4(scan0, i, y-1, bmpsize, stride, startcolor);

				if(y<bmpsize.Height-1 && CheckPixel(scan0+CoordsToIndex(i,y+1,stride),startcolor) && !pixelsChecked[i,y+1])
					LinearFloodFill4(scan0, i, y+1, bmpsize, stride, startcolor);
				++lp;
			}
		}
		#endregion

		#region Utility methods

		/// <summary>
		/// Exact match on all four bytes, alpha included.
		/// </summary>
		private unsafe bool CheckPixel(byte* px, byte* startcolor)
		{
			bool ret = true;
			for(byte i = 0; i < 4; ++i)
			{
				//Equals
				ret &= (px[i] >= startcolor[i] && px[i] <= startcolor[i]); 
			}           
			return ret;
		}

		//Convert the x and y coordinates to a linear native bitmap array address
		private int CoordsToIndex(int x, int y, int stride)
		{
			// Assumes 4 bytes per pixel.
			return (stride * y + x * 4);
		}
		#endregion
	}
}
