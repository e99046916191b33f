#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Belrevo.Lib.Drawing.Commands;

#endregion

namespace Belrevo.Lib.Drawing.Cursors
{
	/// <summary>
	/// An edit of a vector layer's path, made on a copy while the mouse moves: dragging one of
	/// its points, dragging one of the eight size handles, or placing a new point after the last
	/// one. Which edit it is follows from the first of MovePoint, MoveSizeHandle and MoveAddPoint
	/// that is called.
	/// </summary>
	public class ModifyVectorCursor : AbstractDrawingCursor
	{
		private const int EDIT_NONE = 0;
		private const int EDIT_POINT = 1;
		private const int EDIT_SIZE = 2;
		private const int EDIT_ADD = 3;

		private Pen pen;
		private GraphicsPath originalPath;
		private GraphicsPath editedPath;
		private int edit = EDIT_NONE;
		private int pointIdx = -1;
		private Matrix matrix = new Matrix();
		private PointF addPoint;
		private bool addLine;
		private AbstractRenderingCommand cmd;

		/// <summary>
		/// The path is copied; the layer's own path is not touched. Until the mouse moves the new
		/// point of an add sits on the last point.
		/// </summary>
		public ModifyVectorCursor(Pen pen, GraphicsPath path)
		{
			this.pen = pen;
			originalPath = (GraphicsPath)path.Clone();
			editedPath = (GraphicsPath)path.Clone();
			addPoint = originalPath.GetLastPoint();
		}

		/// <summary>
		/// Moves the point whose marker (a 6 x 6 square on it, as the view draws them) holds
		/// grabPoint by the distance from grabPoint to pt.
		/// </summary>
		public void MovePoint(Point grabPoint, Point pt)
		{
			edit = EDIT_POINT;

			PointF[] points = originalPath.PathPoints;
			if(pointIdx < 0)
			{
				for(int i = 0; i < points.Length && pointIdx < 0; i++)
					if(new Rectangle((int)points[i].X - 3, (int)points[i].Y - 3, 6, 6).Contains(grabPoint)) pointIdx = i;
			}
			if(pointIdx < 0) return;

			points[pointIdx] = new PointF(points[pointIdx].X + pt.X - grabPoint.X, points[pointIdx].Y + pt.Y - grabPoint.Y);
			SetEditedPath(new GraphicsPath(points, originalPath.PathTypes));
		}

		/// <summary>
		/// Scales the shape as the size handle idx (0..7 clockwise from the top-left) is dragged
		/// from grabPoint to pt: the side or corner of the handle follows the mouse and the
		/// opposite one stays where it is. A shape with no width or no height keeps it.
		/// </summary>
		public void MoveSizeHandle(int idx, Point grabPoint, Point pt)
		{
			edit = EDIT_SIZE;

			RectangleF bounds = originalPath.GetBounds();
			float dx = pt.X - grabPoint.X;
			float dy = pt.Y - grabPoint.Y;

			float sx = 1;
			float sy = 1;
			float anchorX = bounds.Left;
			float anchorY = bounds.Top;

			if(bounds.Width > 0)
			{
				if(idx == 0 || idx == 6 || idx == 7)
				{
					anchorX = bounds.Right;
					sx = (bounds.Width - dx) / bounds.Width;
				}
				else if(idx == 2 || idx == 3 || idx == 4)
					sx = (bounds.Width + dx) / bounds.Width;
			}

			if(bounds.Height > 0)
			{
				if(idx == 0 || idx == 1 || idx == 2)
				{
					anchorY = bounds.Bottom;
					sy = (bounds.Height - dy) / bounds.Height;
				}
				else if(idx == 4 || idx == 5 || idx == 6)
					sy = (bounds.Height + dy) / bounds.Height;
			}

			matrix.Reset();
			matrix.Translate(anchorX, anchorY);
			matrix.Scale(sx, sy);
			matrix.Translate(-anchorX, -anchorY);

			GraphicsPath path = (GraphicsPath)originalPath.Clone();
			path.Transform(matrix);
			SetEditedPath(path);
		}

		/// <summary>
		/// Puts the new point at pt after the last point, joined to it by a line or by a curve
		/// that starts out straight; the shape closes from there, as the vector layer adds it.
		/// </summary>
		public void MoveAddPoint(Point pt, bool line)
		{
			edit = EDIT_ADD;
			addPoint = new PointF(pt.X, pt.Y);
			addLine = line;

			PointF[] oldPoints = originalPath.PathPoints;
			byte[] oldTypes = originalPath.PathTypes;
			int count = oldPoints.Length;
			int added = line ? 1 : 3;

			PointF[] points = new PointF[count + added];
			byte[] types = new byte[count + added];
			Array.Copy(oldPoints, points, count);
			Array.Copy(oldTypes, types, count);
			types[count - 1] = (byte)(types[count - 1] & ~(byte)PathPointType.CloseSubpath);

			if(line)
			{
				points[count] = addPoint;
				types[count] = (byte)((byte)PathPointType.Line | (byte)PathPointType.CloseSubpath);
			}
			else
			{
				PointF last = oldPoints[count - 1];
				points[count] = new PointF(last.X + (addPoint.X - last.X) / 3, last.Y + (addPoint.Y - last.Y) / 3);
				points[count + 1] = new PointF(last.X + 2 * (addPoint.X - last.X) / 3, last.Y + 2 * (addPoint.Y - last.Y) / 3);
				points[count + 2] = addPoint;
				types[count] = (byte)PathPointType.Bezier3;
				types[count + 1] = (byte)PathPointType.Bezier3;
				types[count + 2] = (byte)((byte)PathPointType.Bezier3 | (byte)PathPointType.CloseSubpath);
			}

			SetEditedPath(new GraphicsPath(points, types));
		}

		/// <summary>
		/// Draws the edited copy of the path with the cursor's pen.
		/// </summary>
		public override void Render(Graphics g)
		{
			g.DrawPath(pen, editedPath);
		}

		/// <summary>
		/// A point drag gives a command that replaces the path by the edited copy, a size handle
		/// drag a MatrixVectorCommand with the scaling, and an add a command that inserts the new
		/// point after the last one.
		/// </summary>
		public override AbstractRenderingCommand GetGeneratedCommand()
		{
			if(cmd == null)
			{
				if(edit == EDIT_SIZE)
					cmd = new MatrixVectorCommand(matrix.Clone());
				else if(edit == EDIT_ADD)
					cmd = new ModifyVectorRenderingCommand(originalPath.PointCount, addPoint, (addLine ? ModifyVectorRenderingCommand.INSERT_LINE : ModifyVectorRenderingCommand.INSERT_CURVE));
				else
					cmd = new ModifyVectorRenderingCommand(editedPath);
			}
			return cmd;
		}

		public override RectangleF GetRectangle()
		{
			return editedPath.GetBounds();
		}

		/// <summary>
		/// Replaces the edited copy; a command made from the old one was not handed out yet.
		/// </summary>
		private void SetEditedPath(GraphicsPath path)
		{
			editedPath.Dispose();
			editedPath = path;

			if(cmd != null) cmd.Dispose();
			cmd = null;
		}
	}
}
