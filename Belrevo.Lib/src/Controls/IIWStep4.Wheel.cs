using System;
using System.Drawing;
using System.Windows.Forms;
using Belrevo.Lib.Drawing;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// The colour wheel (panel1) and brightness bar (panel2) of the import wizard's last step.
	/// </summary>
	public partial class IIWStep4
	{
		/// <summary>
		/// Builds the colour wheel the first time, then redraws the brightness bar for the chosen
		/// wheel point, which sets the stencil colour and renders the preview. The first colour is
		/// the wheel's white centre at the foot of the bar, the darkest the bar gives; a colour
		/// chosen before is kept when the step is shown again.
		/// </summary>
		private void InitializeColors()
		{
			if (colorWheel == null)
			{
				// CreateGradient sets the centre, puts colorPoint there and clears the corners to
				// the control colour.
				colorWheel = CreateGradient();
				// Mono's GDI+ ignores a path gradient's surround colours and leaves the disc
				// white, so the disc is painted with the colours the gradient describes.
				ColorControl.PaintWheel(colorWheel, centerPoint, WheelRadius, SystemColors.Control);
				panel1.BackgroundImage = colorWheel;
				brightnessPoint = new Point(panel2.Width / 2, panel2.Height - 1);
			}
			ResetColors();
			this.panel1.Invalidate();
			this.panel2.Invalidate();
		}

		/// <summary>
		/// Radius of the wheel, as CreateGradient works it out from the panel.
		/// </summary>
		private int WheelRadius
		{
			get { return Math.Min(panel1.Width, panel1.Height) / 2; }
		}

		private void panel1_MouseDown(object sender, MouseEventArgs e)
		{
			// Only clicks on the wheel itself choose a colour; the corners around it are ignored.
			int dx = e.X - centerPoint.X;
			int dy = e.Y - centerPoint.Y;
			if (dx * dx + dy * dy > WheelRadius * WheelRadius)
				return;
			colorPoint = new Point(e.X, e.Y);
			ResetColors();
			this.panel1.Invalidate();
			this.panel2.Invalidate();
		}
	}
}
