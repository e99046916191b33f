#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Belrevo.Lib.Drawing.Commands;

#endregion

namespace Belrevo.Lib.Drawing.Cursors
{
	/// <summary>
	/// An eraser drag: a circle or a square head, stamped along the path of the mouse closely
	/// enough that the heads overlap. Their union, kept inside a clip region when one is given,
	/// is the area made transparent.
	/// </summary>
	public class EraserCursor : AbstractDrawingCursor
	{
		private int headType;
		private int headSize;
		private Region clip;
		private Region erased;
		private Point lastPoint;
		private bool moved;
		private DeleteRegionRenderingCommand cmd;
		private RectangleF lastHeads;

		/// <summary>
		/// headType 0 is a circle and 1 a square, headSize pixels across, with the first head at
		/// start. clip may be null; each command gets its own copy of it.
		/// </summary>
		public EraserCursor(Point start, int headType, int headSize, Region clip)
		{
			this.headType = headType;
			this.headSize = headSize;
			this.clip = clip;

			erased = new Region();
			erased.MakeEmpty();

			lastPoint = start;
			lastHeads = AddHead(start);
		}

		/// <summary>
		/// True while the mouse has not left its starting point.
		/// </summary>
		public bool IsEmpty
		{
			get { return !moved; }
		}

		/// <summary>
		/// Stamps heads from the last point to pt, at most half a head apart. A point equal to the
		/// last one adds nothing.
		/// </summary>
		public void AddPoint(Point pt)
		{
			if(pt == lastPoint) return;

			int dx = pt.X - lastPoint.X;
			int dy = pt.Y - lastPoint.Y;
			int step = Math.Max(headSize / 2, 1);
			int count = (Math.Max(Math.Abs(dx), Math.Abs(dy)) + step - 1) / step;

			RectangleF heads = RectangleF.Empty;
			for(int i = 1; i <= count; i++)
			{
				Point head = new Point(lastPoint.X + dx * i / count, lastPoint.Y + dy * i / count);
				RectangleF r = AddHead(head);
				heads = (i == 1) ? r : RectangleF.Union(heads, r);
			}

			lastPoint = pt;
			lastHeads = heads;
			moved = true;

			// The area so far was only previewed, so its command is dropped.
			if(cmd != null) cmd.Dispose();
			cmd = null;
		}

		/// <summary>
		/// The erasing shows on the layer canvas itself, so there is nothing more to draw over
		/// it.
		/// </summary>
		public override void Render(Graphics g)
		{
		}

		public override AbstractRenderingCommand GetGeneratedCommand()
		{
			if(cmd == null)
			{
				Region r = erased.Clone();
				if(clip != null) r.Intersect(clip);
				cmd = new DeleteRegionRenderingCommand(r);
			}
			return cmd;
		}

		/// <summary>
		/// The bounds of the heads added by the last move: the only part of the canvas that
		/// changed since then.
		/// </summary>
		public override RectangleF GetRectangle()
		{
			return lastHeads;
		}

		/// <summary>
		/// Adds one head centred on pt to the erased area and returns its bounds.
		/// </summary>
		private RectangleF AddHead(Point pt)
		{
			Rectangle r = new Rectangle(pt.X - headSize / 2, pt.Y - headSize / 2, headSize, headSize);

			if(headType == 0)
			{
				GraphicsPath circle = new GraphicsPath();
				circle.AddEllipse(r);
				erased.Union(circle);
				circle.Dispose();
			}
			else
				erased.Union(r);

			return r;
		}
	}
}
