using System.Drawing;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Shifts a whole layer by an offset; what moves off the canvas is lost.
	/// </summary>
	public class MoveCanvasRenderingCommand : AbstractRenderingCommand
	{
		private Point offset;

		public MoveCanvasRenderingCommand(Point offset)
		{
			this.offset = offset;
		}

		public Point Offset
		{
			get { return offset; }
		}

		public override bool HasClipRegion => false;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			return null;
		}

		public override void Render(Bitmap buffer)
		{
			Bitmap old = (Bitmap)buffer.Clone();
			Graphics g = RasterRegion.HardEdged(buffer);
			g.Clear(Color.Transparent);
			g.DrawImage(old, offset.X, offset.Y, old.Width, old.Height);
			g.Dispose();
			old.Dispose();
		}
	}
}
