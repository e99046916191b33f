#region Using Directives

using System.Drawing;
using System.Drawing.Drawing2D;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;

#endregion

namespace Belrevo.Lib.Drawing.Cursors
{
	/// <summary>
	/// A shape being dragged out from a start point to the mouse, drawn with a round pen in the
	/// brush's colour or texture and filled with the brush when asked, limited to a clip region
	/// when one is given.
	/// </summary>
	public class ShapeCursor : AbstractDrawingCursor
	{
		private DrawingShapeType shape;
		private Point start;
		private Point end;
		private BelrevoBrush brush;
		private int lineWidth;
		private bool filled;
		private Region clip;
		private PathRenderingCommand cmd;

		/// <summary>
		/// The shape starts with no size at start. clip may be null; each command gets its own
		/// copy of it.
		/// </summary>
		public ShapeCursor(DrawingShapeType shape, Point start, BelrevoBrush brush, int lineWidth, bool filled, Region clip)
		{
			this.shape = shape;
			this.start = start;
			this.end = start;
			this.brush = brush;
			this.lineWidth = lineWidth;
			this.filled = filled;
			this.clip = clip;
		}

		/// <summary>
		/// True when the drag gives no shape: a line of no length, or an outline with no width or
		/// no height.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if(shape == DrawingShapeType.LINE) return start == end;

				GraphicsPath path = ShapeBuilder.BuildShape(shape, start, end);
				RectangleF bounds = path.GetBounds();
				path.Dispose();
				return bounds.Width == 0 || bounds.Height == 0;
			}
		}

		/// <summary>
		/// Moves the dragged corner (or the line's end) to a document point.
		/// </summary>
		public void Move(Point pt)
		{
			if(pt == end) return;
			end = pt;

			// The shape at the old size was only previewed, so its command is dropped.
			if(cmd != null) cmd.Dispose();
			cmd = null;
		}

		public override void Render(Graphics g)
		{
			GetGeneratedCommand().Render(g);
		}

		public override AbstractRenderingCommand GetGeneratedCommand()
		{
			if(cmd == null)
				cmd = new PathRenderingCommand(ShapeBuilder.BuildShape(shape, start, end), lineWidth, brush, filled, false, (clip == null ? null : clip.Clone()));
			return cmd;
		}

		public override RectangleF GetRectangle()
		{
			return ((PathRenderingCommand)GetGeneratedCommand()).Path.GetBounds();
		}
	}
}
