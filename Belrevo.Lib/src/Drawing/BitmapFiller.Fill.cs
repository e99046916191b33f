using System;
using System.Drawing;
using System.Drawing.Imaging;
using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing
{
	/// <summary>
	/// The flood fills the FloodFill overloads run, and the fallout marking of the preview.
	/// </summary>
	public partial class BitmapFiller
	{
		/// <summary>
		/// Fills the area of pt's exact colour that pt belongs to; a point outside the bitmap fills
		/// nothing.
		/// </summary>
		private unsafe static void DoFloodFill(Bitmap b, Point pt, Color c)
		{
			if (pt.X < 0 || pt.Y < 0 || pt.X >= b.Width || pt.Y >= b.Height) return;

			BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte* scan0 = (byte*)data.Scan0.ToPointer();
			int startColor = *(int*)(scan0 + CoordsToIndex(pt.X, pt.Y, data.Stride));
			LinearFloodFill4(scan0, pt.X, pt.Y, b.Size, data.Stride, (byte*)&startColor, NewFillBounds(), BGRA(c.B, c.G, c.R, c.A), new bool[b.Width, b.Height]);
			b.UnlockBits(data);
		}

		/// <summary>
		/// Same as the colour fill, each filled pixel taking the material's colour at that point.
		/// </summary>
		private unsafe static void DoFloodFill(Bitmap b, Point pt, MaterialItem material)
		{
			if (pt.X < 0 || pt.Y < 0 || pt.X >= b.Width || pt.Y >= b.Height) return;

			BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte* scan0 = (byte*)data.Scan0.ToPointer();
			int startColor = *(int*)(scan0 + CoordsToIndex(pt.X, pt.Y, data.Stride));
			material.Lock();
			LinearFloodFill4(scan0, pt.X, pt.Y, b.Size, data.Stride, (byte*)&startColor, NewFillBounds(), material, new bool[b.Width, b.Height]);
			material.Unlock();
			b.UnlockBits(data);
		}

		/// <summary>
		/// Marks what would fall out of a stencil cut from the image. Areas of sheetColor that no
		/// path of sheetColor joins to the image border become holeColor, and cutColor becomes
		/// cutShowColor.
		/// </summary>
		public unsafe static void ShowHoles(Bitmap image, Color sheetColor, Color holeColor, Color cutColor, Color cutShowColor)
		{
			BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			byte* scan0 = (byte*)data.Scan0.ToPointer();
			int sheet = BGRA(sheetColor.B, sheetColor.G, sheetColor.R, sheetColor.A);
			int cut = BGRA(cutColor.B, cutColor.G, cutColor.R, cutColor.A);
			bool[,] joined = new bool[image.Width, image.Height];

			// Filling the sheet with its own colour from every border pixel marks, in joined, the
			// sheet that stays in one piece.
			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
				{
					if (x != 0 && y != 0 && x != image.Width - 1 && y != image.Height - 1) continue;
					if (joined[x, y] || *(int*)(scan0 + CoordsToIndex(x, y, data.Stride)) != sheet) continue;
					LinearFloodFill4(scan0, x, y, image.Size, data.Stride, (byte*)&sheet, NewFillBounds(), sheet, joined);
				}

			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
				{
					int* px = (int*)(scan0 + CoordsToIndex(x, y, data.Stride));
					if (*px == sheet && !joined[x, y]) *px = BGRA(holeColor.B, holeColor.G, holeColor.R, holeColor.A);
					else if (*px == cut) *px = BGRA(cutShowColor.B, cutShowColor.G, cutShowColor.R, cutShowColor.A);
				}
			image.UnlockBits(data);
		}

		/// <summary>
		/// Bounds that any filled pixel widens: min x, min y, max x, max y.
		/// </summary>
		private static int[] NewFillBounds() => new int[] { int.MaxValue, int.MaxValue, int.MinValue, int.MinValue };
	}
}
