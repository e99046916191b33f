using System.Drawing;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Moves the pixels of a selection by an offset, leaving the selection's old place
	/// transparent. The command owns the region.
	/// </summary>
	public class MoveRasterSelectionCommand : AbstractRenderingCommand
	{
		private Region region;
		private Point offset;

		public MoveRasterSelectionCommand(Region region, Point offset)
		{
			this.region = region;
			this.offset = offset;
		}

		public override void Dispose()
		{
			region.Dispose();
		}

		public override bool HasClipRegion => true;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			Region clip = region.Clone();
			clip.Translate(offset.X, offset.Y);
			return clip;
		}

		public override void Render(Bitmap buffer)
		{
			Rectangle bounds;
			Bitmap piece = RasterRegion.CutOut(buffer, region, out bounds);
			Graphics g = RasterRegion.HardEdged(buffer);
			g.DrawImage(piece, bounds.X + offset.X, bounds.Y + offset.Y, piece.Width, piece.Height);
			g.Dispose();
			piece.Dispose();
		}
	}
}
