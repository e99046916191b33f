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
				PaintHues(colorWheel);
				panel1.BackgroundImage = colorWheel;
				brightnessPoint = new Point(panel2.Width / 2, panel2.Height - 1);
			}
			ResetColors();
			this.panel1.Invalidate();
			this.panel2.Invalidate();
		}

		/// <summary>
		/// Colours the wheel's disc pixel by pixel with the colours CreateGradient's path gradient
		/// describes: the hue follows the angle as in GetColors and GetPoints, and the saturation
		/// grows from white at the centre to the full hue at the rim. Mono's GDI+ ignores a path
		/// gradient's surround colours and leaves the disc white. Outside the disc the control
		/// colour is kept, also where a panel wider than high has the ellipse reach further.
		/// </summary>
		private void PaintHues(Bitmap wheel)
		{
			int radius = WheelRadius;
			for (int y = 0; y < wheel.Height; y++)
			{
				for (int x = 0; x < wheel.Width; x++)
				{
					int dx = x - centerPoint.X;
					int dy = centerPoint.Y - y;
					double distance = Math.Sqrt(dx * dx + dy * dy);
					if (distance > radius)
					{
						wheel.SetPixel(x, y, SystemColors.Control);
						continue;
					}
					double degrees = Math.Atan2(dy, dx) * DEGREES_PER_RADIAN;
					if (degrees < 0)
						degrees += 360;
					wheel.SetPixel(x, y, ColorHandler.HSVtoColor((int)(degrees * 255 / 360), (int)(distance * 255 / radius), 255));
				}
			}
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
