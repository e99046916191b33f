using System.Drawing;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Sets the line width (0 keeps it), the brush (null keeps it), and whether a vector layer's
	/// shape is filled and closed.
	/// </summary>
	public class VectorAttributesCommand : AbstractRenderingCommand
	{
		private int lineWidth;
		private BelrevoBrush brush;
		private bool filled;
		private bool closed;

		public VectorAttributesCommand(int lineWidth, BelrevoBrush brush, bool filled, bool closed)
		{
			this.lineWidth = lineWidth;
			this.brush = brush == null ? null : brush.Clone();
			this.filled = filled;
			this.closed = closed;
		}

		public override void Dispose()
		{
			if(brush != null) brush.Dispose();
		}

		public int LineWidth
		{
			get { return lineWidth; }
		}

		public BelrevoBrush Brush
		{
			get { return brush; }
		}

		public bool Filled
		{
			get { return filled; }
		}

		public bool Closed
		{
			get { return closed; }
		}

		public override bool HasClipRegion => false;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			return null;
		}
	}
}
