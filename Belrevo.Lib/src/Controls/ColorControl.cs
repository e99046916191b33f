using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// The drawing colour panel: a hue/saturation wheel, a brightness bar, a swatch of the
	/// current colour, the recent colours and the eyedropper button. A chosen colour becomes the
	/// brush that Text, Fill and Pen draw with and goes into the recent colours.
	/// </summary>
	public class ColorControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The recent colours are shown in two rows of this many cells.
		/// </summary>
		private const int RECENT_COLUMNS = 7;
		private const int RECENT_ROWS = 2;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel wheelPanel;
		private System.Windows.Forms.Panel brightnessPanel;
		private System.Windows.Forms.Panel swatchPanel;
		private System.Windows.Forms.Button dropperButton;
		private System.Windows.Forms.Panel recentPanel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The wheel at full brightness; pixels outside the circle are transparent.
		/// </summary>
		private Bitmap wheelImage;

		/// <summary>
		/// Hue and saturation give the wheel marker, value the brightness marker. While the mouse
		/// drags on the wheel or the bar only this changes; the choice is made on release.
		/// </summary>
		private HSV hsv;
		private Color currentColor = Color.Black;
		private Color testColor;
		private bool testing;
		private bool wheelDrag;
		private bool brightnessDrag;

		public ColorControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			hsv = ColorHandler.ColorToHSV(currentColor);
			wheelImage = CreateWheel(wheelPanel.Width, wheelPanel.Height);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
				if(wheelImage != null)
					wheelImage.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.wheelPanel = new System.Windows.Forms.Panel();
			this.brightnessPanel = new System.Windows.Forms.Panel();
			this.swatchPanel = new System.Windows.Forms.Panel();
			this.dropperButton = new System.Windows.Forms.Button();
			this.recentPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(190)), ((System.Byte)(181)));
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = " Color";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// wheelPanel
			// 
			this.wheelPanel.Location = new System.Drawing.Point(4, 20);
			this.wheelPanel.Name = "wheelPanel";
			this.wheelPanel.Size = new System.Drawing.Size(84, 84);
			this.wheelPanel.TabIndex = 1;
			this.wheelPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.wheelPanel_Paint);
			this.wheelPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.wheelPanel_MouseDown);
			this.wheelPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.wheelPanel_MouseMove);
			this.wheelPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.wheelPanel_MouseUp);
			this.wheelPanel.Resize += new System.EventHandler(this.wheelPanel_Resize);
			// 
			// brightnessPanel
			// 
			this.brightnessPanel.Location = new System.Drawing.Point(98, 20);
			this.brightnessPanel.Name = "brightnessPanel";
			this.brightnessPanel.Size = new System.Drawing.Size(16, 84);
			this.brightnessPanel.TabIndex = 2;
			this.brightnessPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.brightnessPanel_Paint);
			this.brightnessPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.brightnessPanel_MouseDown);
			this.brightnessPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.brightnessPanel_MouseMove);
			this.brightnessPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.brightnessPanel_MouseUp);
			// 
			// swatchPanel
			// 
			this.swatchPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.swatchPanel.Location = new System.Drawing.Point(4, 110);
			this.swatchPanel.Name = "swatchPanel";
			this.swatchPanel.Size = new System.Drawing.Size(44, 24);
			this.swatchPanel.TabIndex = 3;
			this.swatchPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.swatchPanel_Paint);
			// 
			// dropperButton
			// 
			this.dropperButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.dropperButton.Location = new System.Drawing.Point(52, 110);
			this.dropperButton.Name = "dropperButton";
			this.dropperButton.Size = new System.Drawing.Size(64, 24);
			this.dropperButton.TabIndex = 4;
			this.dropperButton.TabStop = false;
			this.dropperButton.Text = "Dropper";
			this.dropperButton.Click += new System.EventHandler(this.dropperButton_Click);
			// 
			// recentPanel
			// 
			this.recentPanel.Location = new System.Drawing.Point(4, 140);
			this.recentPanel.Name = "recentPanel";
			this.recentPanel.Size = new System.Drawing.Size(113, 33);
			this.recentPanel.TabIndex = 5;
			this.recentPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.recentPanel_Paint);
			this.recentPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.recentPanel_MouseDown);
			// 
			// ColorControl
			// 
			this.Controls.Add(this.recentPanel);
			this.Controls.Add(this.dropperButton);
			this.Controls.Add(this.swatchPanel);
			this.Controls.Add(this.brightnessPanel);
			this.Controls.Add(this.wheelPanel);
			this.Controls.Add(this.label1);
			this.Name = "ColorControl";
			this.Size = new System.Drawing.Size(120, 176);
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties and Methods
		/// <summary>
		/// The colour chosen last.
		/// </summary>
		public Color CurrentColor
		{
			get { return currentColor; }
		}

		/// <summary>
		/// Chooses the colour: it becomes current, goes into the recent colours, and the global
		/// brush is reset to it.
		/// </summary>
		public void SetColor(Color c)
		{
			hsv = ColorHandler.ColorToHSV(c);
			Choose(c);
		}

		/// <summary>
		/// Shows a colour in the swatch without choosing it (the eyedropper hovering).
		/// </summary>
		public void TestColor(Color c)
		{
			testColor = c;
			testing = true;
			swatchPanel.Invalidate();
		}

		/// <summary>
		/// The swatch shows the current colour again.
		/// </summary>
		public void ResetTestColor()
		{
			testing = false;
			swatchPanel.Invalidate();
		}

		/// <summary>
		/// The recent colours are loaded from app_config.xml after the control is made, so the
		/// colour chosen last in the previous run is taken up here.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			currentColor = GlobalApplicationSettings.RecentColors[GlobalApplicationSettings.RecentColorIdx];
			hsv = ColorHandler.ColorToHSV(currentColor);
			GlobalApplicationSettings.ResetCurrentBrush(currentColor);
		}

		/// <summary>
		/// Makes c the current colour and the brush colour, and marks it in the recent colours:
		/// a colour already there keeps its place; any other goes in first, the others move
		/// along by one and the oldest drops out.
		/// </summary>
		private void Choose(Color c)
		{
			currentColor = c;
			testing = false;

			Color[] recent = GlobalApplicationSettings.RecentColors;
			int idx = -1;
			for(int i = 0; i < recent.Length; i++)
			{
				if(recent[i].ToArgb() == c.ToArgb())
				{
					idx = i;
					break;
				}
			}
			if(idx < 0)
			{
				for(int i = recent.Length - 1; i > 0; i--)
					recent[i] = recent[i - 1];
				recent[0] = c;
				idx = 0;
			}
			GlobalApplicationSettings.RecentColorIdx = idx;

			GlobalApplicationSettings.ResetCurrentBrush(c);

			wheelPanel.Invalidate();
			brightnessPanel.Invalidate();
			swatchPanel.Invalidate();
			recentPanel.Invalidate();
		}

		/// <summary>
		/// The colour of the markers: hue and saturation from the wheel, value from the bar.
		/// </summary>
		private Color MarkedColor
		{
			get { return ColorHandler.HSVtoColor(hsv); }
		}

		/// <summary>
		/// A wheel filling the smaller side of width and height.
		/// </summary>
		private Bitmap CreateWheel(int width, int height)
		{
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			double radius = Math.Min(width, height) / 2.0;
			PaintWheel(bitmap, new PointF((float)(radius - 0.5), (float)(radius - 0.5)), radius, Color.Transparent);
			return bitmap;
		}

		/// <summary>
		/// Paints every pixel of the circle of the radius around centre with the hue of its angle
		/// (counter-clockwise from the right) and the saturation of its distance from the centre,
		/// at full brightness; the pixels outside the circle take the outside colour.
		/// </summary>
		internal static void PaintWheel(Bitmap bitmap, PointF centre, double radius, Color outside)
		{
			for(int y = 0; y < bitmap.Height; y++)
			{
				for(int x = 0; x < bitmap.Width; x++)
				{
					double dx = x - centre.X;
					double dy = centre.Y - y;
					double dist = Math.Sqrt(dx * dx + dy * dy);
					if(dist > radius)
						bitmap.SetPixel(x, y, outside);
					else
						bitmap.SetPixel(x, y, ColorHandler.HSVtoColor(HueOf(dx, dy), (int)(dist / radius * 255), 255));
				}
			}
		}

		/// <summary>
		/// The hue (0..255) of the angle of (dx, dy), y pointing up.
		/// </summary>
		private static int HueOf(double dx, double dy)
		{
			double degrees = Math.Atan2(dy, dx) * 180 / Math.PI;
			if(degrees < 0)
				degrees += 360;
			return (int)(degrees / 360 * 255);
		}

		/// <summary>
		/// Takes hue and saturation from a point of the wheel panel; points outside the circle
		/// count as its rim. At zero brightness every hue is black, so the brightness goes to
		/// full then.
		/// </summary>
		private void PickFromWheel(int x, int y)
		{
			double radius = Math.Min(wheelPanel.Width, wheelPanel.Height) / 2.0;
			double dx = x + 0.5 - radius;
			double dy = radius - (y + 0.5);
			double dist = Math.Min(Math.Sqrt(dx * dx + dy * dy), radius);
			hsv.Hue = HueOf(dx, dy);
			hsv.Saturation = (int)(dist / radius * 255);
			if(hsv.Value == 0)
				hsv.Value = 255;
			ShowMarked();
		}

		/// <summary>
		/// Takes the value from a point of the brightness bar: full at the top, black at the
		/// bottom.
		/// </summary>
		private void PickFromBrightness(int y)
		{
			hsv.Value = 255 - y * 255 / (brightnessPanel.Height - 1);
			ShowMarked();
		}

		/// <summary>
		/// Moves the markers and shows the marked colour in the swatch while the mouse drags.
		/// </summary>
		private void ShowMarked()
		{
			TestColor(MarkedColor);
			wheelPanel.Invalidate();
			brightnessPanel.Invalidate();
		}

		private void DrawMarker(Graphics g, int x, int y)
		{
			g.DrawEllipse(Pens.Black, x - 4, y - 4, 8, 8);
			g.DrawEllipse(Pens.White, x - 3, y - 3, 6, 6);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// The wheel is painted again at the panel's size, which changes when the form scales
		/// to its font.
		/// </summary>
		private void wheelPanel_Resize(object sender, System.EventArgs e)
		{
			if(wheelImage != null)
				wheelImage.Dispose();
			wheelImage = CreateWheel(wheelPanel.Width, wheelPanel.Height);
		}

		private void wheelPanel_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawImageUnscaled(wheelImage, 0, 0);

			double radius = Math.Min(wheelPanel.Width, wheelPanel.Height) / 2.0;
			double angle = hsv.Hue / 255.0 * 2 * Math.PI;
			double dist = hsv.Saturation / 255.0 * radius;
			DrawMarker(e.Graphics, (int)(radius + dist * Math.Cos(angle)), (int)(radius - dist * Math.Sin(angle)));
		}

		private void brightnessPanel_Paint(object sender, PaintEventArgs e)
		{
			Rectangle bar = new Rectangle(0, 0, brightnessPanel.Width, brightnessPanel.Height);
			using(LinearGradientBrush gradient = new LinearGradientBrush(bar, ColorHandler.HSVtoColor(hsv.Hue, hsv.Saturation, 255), Color.Black, LinearGradientMode.Vertical))
			{
				e.Graphics.FillRectangle(gradient, bar);
			}
			e.Graphics.DrawRectangle(Pens.Gray, 0, 0, bar.Width - 1, bar.Height - 1);
			// The marker is kept whole inside the bar at both ends.
			int y = (255 - hsv.Value) * (bar.Height - 1) / 255;
			DrawMarker(e.Graphics, bar.Width / 2, Math.Min(Math.Max(y, 4), bar.Height - 5));
		}

		private void swatchPanel_Paint(object sender, PaintEventArgs e)
		{
			using(SolidBrush brush = new SolidBrush(testing ? testColor : currentColor))
			{
				e.Graphics.FillRectangle(brush, swatchPanel.ClientRectangle);
			}
		}

		private void recentPanel_Paint(object sender, PaintEventArgs e)
		{
			Color[] recent = GlobalApplicationSettings.RecentColors;
			int cellWidth = (recentPanel.Width - 1) / RECENT_COLUMNS;
			int cellHeight = (recentPanel.Height - 1) / RECENT_ROWS;
			for(int i = 0; i < recent.Length; i++)
			{
				Rectangle cell = new Rectangle((i % RECENT_COLUMNS) * cellWidth, (i / RECENT_COLUMNS) * cellHeight, cellWidth, cellHeight);
				using(SolidBrush brush = new SolidBrush(recent[i]))
				{
					e.Graphics.FillRectangle(brush, cell);
				}
				e.Graphics.DrawRectangle(Pens.Gray, cell);
				// The colour chosen last is framed.
				if(i == GlobalApplicationSettings.RecentColorIdx)
				{
					e.Graphics.DrawRectangle(Pens.Black, cell.X + 1, cell.Y + 1, cell.Width - 2, cell.Height - 2);
					e.Graphics.DrawRectangle(Pens.White, cell.X + 2, cell.Y + 2, cell.Width - 4, cell.Height - 4);
				}
			}
		}

		private void recentPanel_MouseDown(object sender, MouseEventArgs e)
		{
			int column = e.X / ((recentPanel.Width - 1) / RECENT_COLUMNS);
			int i = (e.Y / ((recentPanel.Height - 1) / RECENT_ROWS)) * RECENT_COLUMNS + column;
			if(column >= RECENT_COLUMNS || i >= GlobalApplicationSettings.RecentColors.Length)
				return;
			SetColor(GlobalApplicationSettings.RecentColors[i]);
		}

		private void wheelPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Left)
				return;
			// A press in the corners outside the circle does nothing.
			if(wheelImage.GetPixel(e.X, e.Y).A == 0)
				return;
			wheelDrag = true;
			PickFromWheel(e.X, e.Y);
		}

		private void wheelPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if(wheelDrag)
				PickFromWheel(e.X, e.Y);
		}

		private void wheelPanel_MouseUp(object sender, MouseEventArgs e)
		{
			if(!wheelDrag)
				return;
			wheelDrag = false;
			Choose(MarkedColor);
		}

		private void brightnessPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Left)
				return;
			brightnessDrag = true;
			PickFromBrightness(e.Y);
		}

		private void brightnessPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if(brightnessDrag)
				PickFromBrightness(e.Y);
		}

		private void brightnessPanel_MouseUp(object sender, MouseEventArgs e)
		{
			if(!brightnessDrag)
				return;
			brightnessDrag = false;
			Choose(MarkedColor);
		}

		/// <summary>
		/// Starts the eyedropper on the current stencil. A click on the canvas (or Escape) ends
		/// it and brings back the tool used before.
		/// </summary>
		private void dropperButton_Click(object sender, System.EventArgs e)
		{
			if(GlobalApplicationSettings.CurrentDocument == null || GlobalApplicationSettings.ToolControl.CurrentTool == ToolType.DROPPER)
				return;
			GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.DROPPER;
			GlobalApplicationSettings.CurrentView.Focus();
		}
		#endregion
	}
}
