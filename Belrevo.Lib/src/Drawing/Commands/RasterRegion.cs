using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Lifting the pixels of a region off a raster canvas, for the commands that move, turn or
	/// scale a selection.
	/// </summary>
	internal class RasterRegion
	{
		private RasterRegion()
		{
		}

		/// <summary>
		/// Copies the region's pixels into a bitmap the size of the region's bounds, then makes the
		/// region transparent on the buffer.
		/// </summary>
		public static Bitmap CutOut(Bitmap buffer, Region region, out Rectangle bounds)
		{
			Graphics g = Graphics.FromImage(buffer);
			bounds = Rectangle.Round(region.GetBounds(g));
			Bitmap piece = new Bitmap(Math.Max(bounds.Width, 1), Math.Max(bounds.Height, 1));

			Graphics pg = Graphics.FromImage(piece);
			Region clip = region.Clone();
			clip.Translate(-bounds.X, -bounds.Y);
			pg.SetClip(clip, CombineMode.Replace);
			pg.DrawImage(buffer, new Rectangle(0, 0, bounds.Width, bounds.Height), bounds, GraphicsUnit.Pixel);
			pg.Dispose();
			clip.Dispose();

			g.CompositingMode = CompositingMode.SourceCopy;
			g.FillRegion(Brushes.Transparent, region);
			g.Dispose();
			return piece;
		}

		/// <summary>
		/// A drawing surface on the buffer that keeps pixels hard-edged.
		/// </summary>
		public static Graphics HardEdged(Bitmap buffer)
		{
			Graphics g = Graphics.FromImage(buffer);
			g.PixelOffsetMode = PixelOffsetMode.None;
			g.SmoothingMode = SmoothingMode.None;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			return g;
		}
	}
}
