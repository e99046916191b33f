using System.Drawing;
using System.Drawing.Text;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Draws a text with its top-left corner at a point. The brush and font are copied, and the
	/// text is drawn without smoothing so its pixels keep the brush's exact colour.
	/// </summary>
	public class TextRenderingCommand : AbstractRenderingCommand
	{
		private PointF location;
		private Brush brush;
		private Font font;
		private string text;

		public TextRenderingCommand(PointF location, Brush brush, Font font, string text)
		{
			this.location = location;
			this.brush = (Brush)brush.Clone();
			this.font = (Font)font.Clone();
			this.text = text;
		}

		public override void Dispose()
		{
			brush.Dispose();
			font.Dispose();
		}

		public override bool HasClipRegion => true;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			return new Region(Bounds);
		}

		/// <summary>
		/// The area the text covers.
		/// </summary>
		public RectangleF Bounds
		{
			get
			{
				using(Bitmap b = new Bitmap(1, 1))
				using(Graphics g = Graphics.FromImage(b))
					return new RectangleF(location, g.MeasureString(text, font));
			}
		}

		public override void Render(Graphics g)
		{
			TextRenderingHint hint = g.TextRenderingHint;
			g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
			g.DrawString(text, font, brush, location);
			g.TextRenderingHint = hint;
		}
	}
}
