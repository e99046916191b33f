#region Using Directives

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using Belrevo.Lib.Drawing.Commands;

#endregion

namespace Belrevo.Lib.Drawing.Cursors
{
	/// <summary>
	/// A freehand pen stroke: the points the mouse passed through, joined by lines and drawn with
	/// a round pen in the brush's colour or texture, limited to a clip region when one is given.
	/// </summary>
	public class PenCursor : AbstractDrawingCursor
	{
		private ArrayList points = new ArrayList();
		private BelrevoBrush brush;
		private int lineWidth;
		private Region clip;
		private PathRenderingCommand cmd;
		private RectangleF lastSegment;

		/// <summary>
		/// The stroke starts at start. clip may be null; each command gets its own copy of it.
		/// </summary>
		public PenCursor(Point start, BelrevoBrush brush, int lineWidth, Region clip)
		{
			this.brush = brush;
			this.lineWidth = lineWidth;
			this.clip = clip;

			points.Add(start);
			lastSegment = new RectangleF(start.X, start.Y, 0, 0);
		}

		/// <summary>
		/// True while the stroke has no length, that is while the mouse has not left its
		/// starting point.
		/// </summary>
		public bool IsEmpty
		{
			get { return points.Count < 2; }
		}

		/// <summary>
		/// Extends the stroke to pt. A point equal to the last one adds nothing.
		/// </summary>
		public void AddPoint(Point pt)
		{
			Point last = (Point)points[points.Count - 1];
			if(last == pt) return;

			points.Add(pt);
			lastSegment = RectangleF.FromLTRB(Math.Min(last.X, pt.X), Math.Min(last.Y, pt.Y), Math.Max(last.X, pt.X), Math.Max(last.Y, pt.Y));

			// The stroke so far was only previewed, so its command is dropped.
			if(cmd != null) cmd.Dispose();
			cmd = null;
		}

		public override void Render(Graphics g)
		{
			if(IsEmpty) return;
			GetGeneratedCommand().Render(g);
		}

		/// <summary>
		/// The whole stroke as one path command; the stroke must not be empty.
		/// </summary>
		public override AbstractRenderingCommand GetGeneratedCommand()
		{
			if(cmd == null)
			{
				GraphicsPath path = new GraphicsPath();
				path.AddLines((Point[])points.ToArray(typeof(Point)));
				cmd = new PathRenderingCommand(path, lineWidth, brush, false, false, (clip == null ? null : clip.Clone()));
			}
			return cmd;
		}

		/// <summary>
		/// The bounds of the last piece added, through the centre of the line: the only part of
		/// the canvas that changed since the previous point. The caller widens it by the pen size.
		/// </summary>
		public override RectangleF GetRectangle()
		{
			return lastSegment;
		}
	}
}
