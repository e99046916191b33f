#region Using Directives

using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;

#endregion

namespace Belrevo.Lib.Drawing.Cursors
{
	/// <summary>
	/// A selection marquee being dragged: a square, rectangle, circle or ellipse from the start
	/// point to the mouse (square and circle take the shorter side), or the freehand line the
	/// mouse has drawn, closed when the selection is made.
	/// </summary>
	public class SelectCursor : AbstractDrawingCursor
	{
		private SelectShapeType shape;
		private Point start;
		private Point end;
		private ArrayList points = new ArrayList();
		private Pen pen;

		public SelectCursor(SelectShapeType shape, Point start)
		{
			this.shape = shape;
			this.start = start;
			this.end = start;
			points.Add(start);

			pen = new Pen(Color.Black, 1);
			pen.DashStyle = DashStyle.Dash;
		}

		/// <summary>
		/// Moves the marquee's dragged corner to a document point, or extends the freehand line to
		/// it.
		/// </summary>
		public void Move(Point pt)
		{
			end = pt;
			if(shape == SelectShapeType.FREEHAND && (Point)points[points.Count - 1] != pt) points.Add(pt);
		}

		/// <summary>
		/// The closed outline of the selection, which the caller owns, or null when the drag
		/// encloses no area.
		/// </summary>
		public GraphicsPath GetSelectionPath()
		{
			GraphicsPath path = BuildOutline();
			if(path == null) return null;

			RectangleF bounds = path.GetBounds();
			if(bounds.Width == 0 || bounds.Height == 0)
			{
				path.Dispose();
				return null;
			}

			path.CloseFigure();
			return path;
		}

		public override void Render(Graphics g)
		{
			GraphicsPath path = BuildOutline();
			if(path == null) return;

			g.DrawPath(pen, path);
			path.Dispose();
		}

		/// <summary>
		/// A selection changes no pixels, so there is no rendering command: this always gives
		/// null. The selection itself comes from GetSelectionPath.
		/// </summary>
		public override AbstractRenderingCommand GetGeneratedCommand()
		{
			return null;
		}

		public override RectangleF GetRectangle()
		{
			GraphicsPath path = BuildOutline();
			if(path == null) return new RectangleF(start.X, start.Y, 0, 0);

			RectangleF bounds = path.GetBounds();
			path.Dispose();
			return bounds;
		}

		/// <summary>
		/// The outline as dragged so far, or null for a freehand line of fewer than two points.
		/// </summary>
		private GraphicsPath BuildOutline()
		{
			if(shape == SelectShapeType.FREEHAND)
			{
				if(points.Count < 2) return null;

				GraphicsPath path = new GraphicsPath();
				path.AddLines((Point[])points.ToArray(typeof(Point)));
				return path;
			}

			DrawingShapeType outline = DrawingShapeType.RECTANGLE;
			if(shape == SelectShapeType.SQUARE) outline = DrawingShapeType.SQUARE;
			else if(shape == SelectShapeType.CIRCLE) outline = DrawingShapeType.CIRCLE;
			else if(shape == SelectShapeType.ELLIPSE) outline = DrawingShapeType.ELLIPSE;

			return ShapeBuilder.BuildShape(outline, start, end);
		}
	}
}
