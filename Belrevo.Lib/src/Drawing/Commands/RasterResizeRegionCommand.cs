using System.Drawing;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Scales the pixels of a selection to a new width and height, keeping the top-left corner of
	/// its bounds in place. The command owns the region.
	/// </summary>
	public class RasterResizeRegionCommand : AbstractRenderingCommand
	{
		private Region region;
		private int newWidth;
		private int newHeight;

		public RasterResizeRegionCommand(Region region, int newWidth, int newHeight)
		{
			this.region = region;
			this.newWidth = newWidth;
			this.newHeight = newHeight;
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
			g.DrawImage(piece, new Rectangle(bounds.X, bounds.Y, newWidth, newHeight), new Rectangle(0, 0, piece.Width, piece.Height), GraphicsUnit.Pixel);
			g.Dispose();
			piece.Dispose();
		}
	}
}
