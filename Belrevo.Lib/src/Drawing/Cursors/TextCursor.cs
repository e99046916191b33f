#region Using Directives

using System.Drawing;

using Belrevo.Lib.Drawing.Commands;

#endregion

namespace Belrevo.Lib.Drawing.Cursors
{
	/// <summary>
	/// A text that follows the mouse until it is placed; its top-left corner sits at the cursor
	/// location.
	/// </summary>
	public class TextCursor : AbstractDrawingCursor
	{
		private PointF location;
		private Brush brush;
		private Font font;
		private string text;
		private TextRenderingCommand cmd;

		/// <summary>
		/// The brush and font are copied by the command, so the caller keeps its own.
		/// </summary>
		public TextCursor(PointF location, Brush brush, Font font, string text)
		{
			this.location = location;
			this.brush = brush;
			this.font = font;
			this.text = text;
		}

		/// <summary>
		/// Moves the text to a document point.
		/// </summary>
		public void Move(Point pt)
		{
			location = new PointF(pt.X, pt.Y);

			// A command made at the old place was only previewed, so it is dropped.
			if(cmd != null) cmd.Dispose();
			cmd = null;
		}

		public override void Render(Graphics g)
		{
			GetGeneratedCommand().Render(g);
		}

		public override AbstractRenderingCommand GetGeneratedCommand()
		{
			if(cmd == null) cmd = new TextRenderingCommand(location, brush, font, text);
			return cmd;
		}

		public override RectangleF GetRectangle()
		{
			return ((TextRenderingCommand)GetGeneratedCommand()).Bounds;
		}
	}
}
