using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Turns the pixels of a selection about the centre of its bounds, clockwise for positive
	/// degrees. The command owns the region.
	/// </summary>
	public class RasterRotateRegionCommand : AbstractRenderingCommand
	{
		private Region region;
		private float degrees;

		public RasterRotateRegionCommand(Region region, float degrees)
		{
			this.region = region;
			this.degrees = degrees;
		}

		public override void Dispose()
		{
			region.Dispose();
		}

		public override bool HasClipRegion => false;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			return null;
		}

		public override void Render(Bitmap buffer)
		{
			Rectangle bounds;
			Bitmap piece = RasterRegion.CutOut(buffer, region, out bounds);
			Graphics g = RasterRegion.HardEdged(buffer);
			Matrix m = new Matrix();
			m.RotateAt(degrees, new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f));
			g.Transform = m;
			g.DrawImage(piece, bounds.X, bounds.Y, piece.Width, piece.Height);
			g.Dispose();
			m.Dispose();
			piece.Dispose();
		}
	}
}
