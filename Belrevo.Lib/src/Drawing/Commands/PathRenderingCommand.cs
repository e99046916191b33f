using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Draws a path with a pen of the given width in the brush's colour or texture, filled with
	/// the brush when filled is set. A clip region limits the drawing to the region, or to
	/// everything outside it when isExclusionClip is set. The command keeps its own copy of the
	/// brush and owns the path and the region.
	/// </summary>
	public class PathRenderingCommand : AbstractRenderingCommand
	{
		private GraphicsPath path;
		private Pen pen;
		private BelrevoBrush brush;
		private bool filled;
		private bool isExclusionClip;
		private Region clipRegion;

		public PathRenderingCommand(GraphicsPath path, int lineWidth, BelrevoBrush brush, bool filled, bool isExclusionClip, Region clipRegion)
		{
			this.path = path;
			this.brush = brush.Clone();
			this.filled = filled;
			this.isExclusionClip = isExclusionClip;
			this.clipRegion = clipRegion;

			pen = MakePen(this.brush, lineWidth);
		}

		/// <summary>
		/// A round-ended pen in the brush's colour, or with its texture.
		/// </summary>
		public static Pen MakePen(BelrevoBrush brush, float lineWidth)
		{
			Pen pen;
			if(brush.Brush is SolidBrush)
				pen = new Pen(((SolidBrush)brush.Brush).Color, lineWidth);
			else
				pen = new Pen(brush.Brush, lineWidth);
			pen.StartCap = LineCap.Round;
			pen.EndCap = LineCap.Round;
			pen.LineJoin = LineJoin.Round;
			return pen;
		}

		public override void Dispose()
		{
			path.Dispose();
			pen.Dispose();
			brush.Dispose();
			if(clipRegion != null) clipRegion.Dispose();
		}

		public GraphicsPath Path
		{
			get { return path; }
		}

		public Pen Pen
		{
			get { return pen; }
		}

		public BelrevoBrush Brush
		{
			get { return brush; }
		}

		public bool Filled
		{
			get { return filled; }
		}

		public override bool HasClipRegion
		{
			get { return clipRegion != null; }
		}

		public override bool IsExclusionClip
		{
			get { return isExclusionClip; }
		}

		public override Region GenerateClip()
		{
			return clipRegion == null ? null : clipRegion.Clone();
		}

		public override void Render(Graphics g)
		{
			if(clipRegion != null)
				g.SetClip(clipRegion, isExclusionClip ? CombineMode.Exclude : CombineMode.Replace);

			if(filled)
				g.FillPath(brush.Brush, path);
			g.DrawPath(pen, path);

			if(clipRegion != null)
				g.ResetClip();
		}
	}
}
