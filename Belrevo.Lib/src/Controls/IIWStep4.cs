/*
 * Takes the stencil image from step 3 and lets the user pick a colour, a fill or outline style, a
 * line width and a target size, showing the result in a scrolling preview. Assigning DataObject
 * seeds Step4Image and the size boxes and then sets up the colours. After that, each change of
 * colour, mode, tool size or size calls RenderImage, which builds the bitmap through FinalImage.
 * Sizes live as text in the chosen unit and are converted to pixels on each read through the Width
 * and Height properties, which hide the control's own Width and Height. The colour comes from a
 * hue wheel and a vertical bar fading to black, and the pixel under the brightness marker becomes
 * currentColor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Utilities;

namespace Belrevo.Lib.Controls
{
	public partial class IIWStep4 : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// About 57.2958, used by GetPoint to turn degrees into the radians Math.Cos and Math.Sin
		/// expect.
		/// </summary>
		private const double DEGREES_PER_RADIAN = 180 / Math.PI;
		/// <summary>
		/// 1536 entries: one hue and one rim point per entry on the wheel's gradient path.
		/// </summary>
		private const int COLOR_COUNT = 6 * 256;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel imageWorkPanel;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RadioButton fillCutoutRadioButton;
		private System.Windows.Forms.RadioButton cutoutLinesRadioButton;
		private System.Windows.Forms.NumericUpDown toolSizeUpDown;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox layerName;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox width;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox height;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox unitOfMeasurement;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox keepHWRatio;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Centre of the wheel inside panel1, set by CreateGradient to (radius, radius).
		/// </summary>
		private Point centerPoint;
		/// <summary>
		/// Wheel position sampled for the hue; CreateGradient resets it to the centre.
		/// </summary>
		private Point colorPoint;
		/// <summary>
		/// Marker in the brightness bar; only its Y is changed by clicks, and its pixel gives
		/// currentColor.
		/// </summary>
		private Point brightnessPoint;
		private Region colorRegion;
		private Bitmap colorWheel;
		private Color colorWheelColor;
		private Color currentColor;
		/// <summary>
		/// Stays null until DataObject is assigned; FinalImage and the Leave handlers read its
		/// Step4Image, so they need it set first.
		/// </summary>
		private Belrevo.Lib.DataObjects.StencilObject so = null;

		private Belrevo.Lib.DataObjects.ProjectMeasurementUnitType unitType = ProjectMeasurementUnitType.PIXELS;
         
		public IIWStep4() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			width.Leave += new EventHandler(this.width_Leave);
			height.Leave += new EventHandler(this.height_Leave);
			// The designer also wires this handler, so it runs twice per change; the guard in the
			// handler makes the second run return at once.
			unitOfMeasurement.SelectedIndexChanged += new EventHandler(this.unitOfMeasurement_SelectedIndexChanged);

			// Replaces the designer's "Untitled" text with the document's next layer number.
			layerName.Text = "Layer " + Belrevo.Lib.DataObjects.GlobalApplicationSettings.CurrentDocument.GetLayerNumber().ToString();
			// Index 0 matches the initial PIXELS unitType, so the handler returns without
			// converting anything.
			unitOfMeasurement.SelectedIndex = 0;
			panel1.Paint += new PaintEventHandler(panel1_Paint);
			panel2.Paint += new PaintEventHandler(panel2_Paint);
			panel1.MouseDown += new MouseEventHandler(panel1_MouseDown);
			panel2.MouseDown += new MouseEventHandler(panel2_MouseDown);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.toolSizeUpDown = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.cutoutLinesRadioButton = new System.Windows.Forms.RadioButton();
			this.fillCutoutRadioButton = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.keepHWRatio = new System.Windows.Forms.CheckBox();
			this.unitOfMeasurement = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.height = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.width = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.layerName = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.imageWorkPanel = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.toolSizeUpDown)).BeginInit();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.imageWorkPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.panel3);
			this.groupBox1.Controls.Add(this.panel2);
			this.groupBox1.Controls.Add(this.panel1);
			this.groupBox1.Controls.Add(this.toolSizeUpDown);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.cutoutLinesRadioButton);
			this.groupBox1.Controls.Add(this.fillCutoutRadioButton);
			this.groupBox1.Location = new System.Drawing.Point(8, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(136, 240);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Tools";
			// 
			// panel3
			// 
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel3.Location = new System.Drawing.Point(46, 112);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(44, 24);
			this.panel3.TabIndex = 16;
			// 
			// panel2
			// 
			this.panel2.Location = new System.Drawing.Point(104, 16);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(24, 88);
			this.panel2.TabIndex = 15;
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(8, 16);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(88, 88);
			this.panel1.TabIndex = 14;
			// 
			// toolSizeUpDown
			// 
			this.toolSizeUpDown.Location = new System.Drawing.Point(56, 208);
			this.toolSizeUpDown.Minimum = new System.Decimal(new int[] {
																		   1,
																		   0,
																		   0,
																		   0});
			this.toolSizeUpDown.Name = "toolSizeUpDown";
			this.toolSizeUpDown.Size = new System.Drawing.Size(40, 20);
			this.toolSizeUpDown.TabIndex = 13;
			this.toolSizeUpDown.Value = new System.Decimal(new int[] {
																		 1,
																		 0,
																		 0,
																		 0});
			this.toolSizeUpDown.ValueChanged += new System.EventHandler(this.toolSizeUpDown_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 208);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 16);
			this.label2.TabIndex = 12;
			this.label2.Text = "Size:";
			// 
			// cutoutLinesRadioButton
			// 
			this.cutoutLinesRadioButton.Location = new System.Drawing.Point(16, 176);
			this.cutoutLinesRadioButton.Name = "cutoutLinesRadioButton";
			this.cutoutLinesRadioButton.TabIndex = 1;
			this.cutoutLinesRadioButton.Text = "Cutout Lines";
			this.cutoutLinesRadioButton.CheckedChanged += new System.EventHandler(this.cutoutLinesRadioButton_CheckedChanged);
			// 
			// fillCutoutRadioButton
			// 
			this.fillCutoutRadioButton.Checked = true;
			this.fillCutoutRadioButton.Location = new System.Drawing.Point(16, 152);
			this.fillCutoutRadioButton.Name = "fillCutoutRadioButton";
			this.fillCutoutRadioButton.TabIndex = 0;
			this.fillCutoutRadioButton.TabStop = true;
			this.fillCutoutRadioButton.Text = "Fill Cutout";
			this.fillCutoutRadioButton.CheckedChanged += new System.EventHandler(this.fillCutoutRadioButton_CheckedChanged);
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(190)), ((System.Byte)(181)));
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(784, 40);
			this.label1.TabIndex = 5;
			this.label1.Text = " Step 4 - Finalize Stencil";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.keepHWRatio);
			this.groupBox3.Controls.Add(this.unitOfMeasurement);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.height);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.width);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.layerName);
			this.groupBox3.Controls.Add(this.label7);
			this.groupBox3.Location = new System.Drawing.Point(8, 296);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(136, 232);
			this.groupBox3.TabIndex = 8;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Settings";
			// 
			// keepHWRatio
			// 
			this.keepHWRatio.Checked = true;
			this.keepHWRatio.CheckState = System.Windows.Forms.CheckState.Checked;
			this.keepHWRatio.Location = new System.Drawing.Point(24, 120);
			this.keepHWRatio.Name = "keepHWRatio";
			this.keepHWRatio.TabIndex = 31;
			this.keepHWRatio.Text = "Keep H/W Ratio";
			// 
			// unitOfMeasurement
			// 
			this.unitOfMeasurement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.unitOfMeasurement.Items.AddRange(new object[] {
																   "Pixels",
																   "Inches",
																   "Centimeters"});
			this.unitOfMeasurement.Location = new System.Drawing.Point(8, 168);
			this.unitOfMeasurement.Name = "unitOfMeasurement";
			this.unitOfMeasurement.Size = new System.Drawing.Size(120, 21);
			this.unitOfMeasurement.TabIndex = 30;
			this.unitOfMeasurement.SelectedIndexChanged += new System.EventHandler(this.unitOfMeasurement_SelectedIndexChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 144);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 24);
			this.label5.TabIndex = 29;
			this.label5.Text = "Unit of:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.label5.Click += new System.EventHandler(this.label5_Click);
			// 
			// height
			// 
			this.height.Location = new System.Drawing.Point(48, 96);
			this.height.Name = "height";
			this.height.Size = new System.Drawing.Size(80, 20);
			this.height.TabIndex = 28;
			this.height.Text = "100";
			this.height.TextChanged += new System.EventHandler(this.height_TextChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 98);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(40, 16);
			this.label4.TabIndex = 27;
			this.label4.Text = "Height:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// width
			// 
			this.width.Location = new System.Drawing.Point(48, 72);
			this.width.Name = "width";
			this.width.Size = new System.Drawing.Size(80, 20);
			this.width.TabIndex = 26;
			this.width.Text = "100";
			this.width.TextChanged += new System.EventHandler(this.width_TextChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 74);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 25;
			this.label3.Text = "Width:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// layerName
			// 
			this.layerName.Location = new System.Drawing.Point(8, 40);
			this.layerName.Name = "layerName";
			this.layerName.Size = new System.Drawing.Size(120, 20);
			this.layerName.TabIndex = 23;
			this.layerName.Text = "Untitled";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(72, 16);
			this.label7.TabIndex = 24;
			this.label7.Text = "Layer Name:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.imageWorkPanel);
			this.groupBox2.Location = new System.Drawing.Point(152, 48);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(624, 480);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Stencil Preview";
			// 
			// imageWorkPanel
			// 
			this.imageWorkPanel.AutoScroll = true;
			this.imageWorkPanel.Controls.Add(this.pictureBox1);
			this.imageWorkPanel.Location = new System.Drawing.Point(8, 24);
			this.imageWorkPanel.Name = "imageWorkPanel";
			this.imageWorkPanel.Size = new System.Drawing.Size(608, 448);
			this.imageWorkPanel.TabIndex = 0;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(608, 448);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			// 
			// IIWStep4
			// 
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Name = "IIWStep4";
			this.Size = new System.Drawing.Size(784, 536);
			this.Load += new System.EventHandler(this.IIWStep4_Load);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.toolSizeUpDown)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.imageWorkPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Switching modes raises CheckedChanged on both buttons, so the preview is rendered twice
		/// per switch.
		/// </summary>
		private void fillCutoutRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			RenderImage();
			toolSizeUpDown.Enabled = false;
		}

		/// <summary>
		/// The size box is enabled only in outline mode, because only MakeOutline uses the line
		/// width.
		/// </summary>
		private void cutoutLinesRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			RenderImage();
			toolSizeUpDown.Enabled = true;
		}

		public string LayerName {
			get {
				// An emptied name box falls back to the same "Layer N" default the constructor
				// sets.
				if (layerName.Text.Length == 0) return "Layer " + Belrevo.Lib.DataObjects.GlobalApplicationSettings.CurrentDocument.GetLayerNumber().ToString();
				else return layerName.Text;
			}
		}

		public Bitmap FinalImage {
			get {
				// Width and Height here are the pixel values of the size boxes, not the control's
				// size.
				Bitmap image = Belrevo.Lib.Utilities.ResizeUtility.Resize(so.Step4Image, Width, Height);
				Bitmap resized = image;
				// A width of 1 uses the colour overload of MakeOutline, and larger widths pass a
				// pen of that width; fill mode recolours the foreground instead.
				if(!fillCutoutRadioButton.Checked)
					if(toolSizeUpDown.Value == 1) 
						image = Belrevo.Lib.Utilities.ImageFilters.MakeOutline(image, Color.White, currentColor); 
					else
						using (Pen pen = new Pen(currentColor, (float)((int)toolSizeUpDown.Value)))
							image = Belrevo.Lib.Utilities.ImageFilters.MakeOutline(image, Color.White, pen); 
				else
					image = Belrevo.Lib.Utilities.ImageFilters.SetFgColor(image, currentColor, Color.White);
				// Each filter returns a new bitmap, so the resized one is released.
				resized.Dispose();
				return image;
			}
		}

		public StencilObject DataObject {
			get {
				return so;
			}
			set {
				// A null assignment is ignored, keeping any stencil already set.
				if (value == null)
					return;
				so = value;
				// The stencil made in step 3 is what this step colours and sizes.
				so.Step4Image = so.Step3Image;
				// The size starts at the stencil's own, shrunk to fit the document if needed.
				Size sizes = MetricConverter.ValidateSizesInPixels(so.Step4Image.Width, so.Step4Image.Height,
					GlobalApplicationSettings.CurrentDocument.Width, GlobalApplicationSettings.CurrentDocument.Height);
				// Setting Width and Height writes the size boxes in the current unit, so they show
				// the fitted size.
				Width = sizes.Width;
				Height = sizes.Height;
				// Sets up the wheel and the brightness bar, which renders the preview.
				InitializeColors();
			}
		}
		private void RenderImage() 
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			Bitmap finalImage = FinalImage;
			// The picture box is never smaller than the 608 by 448 work panel; larger images grow
			// it so the AutoScroll panel can scroll.
			if (finalImage.Width < 608)
				pictureBox1.Width = 608;
			else
				pictureBox1.Width = finalImage.Width;
			if (finalImage.Height < 448)
				pictureBox1.Height = 448;
			else
				pictureBox1.Height = finalImage.Height;
			// The previous preview is released once it is replaced.
			Image previous = pictureBox1.Image;
			pictureBox1.Image = finalImage;
			if (previous != null)
				previous.Dispose();
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		private void toolSizeUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			RenderImage();
		}

		private void label5_Click(object sender, System.EventArgs e)
		{
		
		}

		private void unitOfMeasurement_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// MeasurementUnit's setter assigns unitType before SelectedIndex, so the re-entrant
			// call this raises stops here.
			if(unitOfMeasurement.SelectedIndex == (int)unitType) return;
			// The index is cast straight to the enum, so the combo items must stay in enum order.
			MeasurementUnit = (ProjectMeasurementUnitType)(unitOfMeasurement.SelectedIndex);
		}

		private void width_Leave(object sender, System.EventArgs e)
		{
			// Invalid text is reported, focus goes back to the box, and Undo restores the previous
			// text.
			if(!TryParseUtil.CanParseDouble(this.width.Text))
			{
				MessageBox.Show(this, "Invalid Data Entered.  Please Re-enter.", "Error");
				width.Focus();
				width.Undo();
			}
			else
			{
				double tw = double.Parse(width.Text);
				// Both checks use the typed value, so with a document narrower than 16 pixels the
				// result is 16.
				if(MetricConverter.ConvertValueToPixels(tw, unitType) > GlobalApplicationSettings.CurrentDocument.Width)
					Width = GlobalApplicationSettings.CurrentDocument.Width;
				if(MetricConverter.ConvertValueToPixels(tw, unitType) < 16)
					Width = 16;
				if(keepHWRatio.Checked) 
				{
					// For a 200 by 100 stencil the ratio is 0.5, so a width of 300 pixels gives a
					// height of 150.
					double ratio = (double)so.Step4Image.Height / (double)so.Step4Image.Width;
					int ratioHeight = 0;
					// Reads width.Text again, which now holds the clamped value written by the
					// Width setter.
					if(MeasurementUnit == ProjectMeasurementUnitType.PIXELS)
						ratioHeight = (int)Math.Round(double.Parse(this.width.Text) * ratio);
					else
						ratioHeight = MetricConverter.ConvertValueToPixels(double.Parse(this.width.Text) * ratio, this.unitType);
					int mw = GlobalApplicationSettings.CurrentDocument.Width;
					int mh = GlobalApplicationSettings.CurrentDocument.Height;
					// Fits the ratio-kept pair into the document size.
					Size sizes = MetricConverter.ValidateSizesInPixels(Width, ratioHeight, mw, mh);
					Width = sizes.Width;
					Height = sizes.Height;
				}

				// The preview is skipped when its bitmap already has this width; with the ratio
				// unchecked, only the width can have changed.
				if(Width == pictureBox1.Image.Width)
					return;
				RenderImage();
			}
		}

		private void height_Leave(object sender, System.EventArgs e)
		{
			if(!TryParseUtil.CanParseDouble(this.height.Text))
			{
				MessageBox.Show(this, "Invalid Data Entered.  Please Re-enter.", "Error");
				height.Focus();
				height.Undo();
			}
			else
			{
				double th = double.Parse(height.Text);
				// Mirrors width_Leave, using the document height and the same 16 pixel floor.
				if(MetricConverter.ConvertValueToPixels(th, unitType) > GlobalApplicationSettings.CurrentDocument.Height)
					Height = GlobalApplicationSettings.CurrentDocument.Height;
				if(MetricConverter.ConvertValueToPixels(th, unitType) < 16)
					Height = 16;
				if(keepHWRatio.Checked) 
				{
					// Width over height here, the inverse of width_Leave's ratio, since the width
					// is derived from the height.
					double ratio = (double)so.Step4Image.Width / (double)so.Step4Image.Height;
					int ratioWidth = 0;
					if(MeasurementUnit == ProjectMeasurementUnitType.PIXELS)
						ratioWidth = (int)Math.Round(double.Parse(this.height.Text) * ratio);
					else
						ratioWidth = MetricConverter.ConvertValueToPixels(double.Parse(this.height.Text) * ratio, this.unitType);
					int mw = GlobalApplicationSettings.CurrentDocument.Width;
					int mh = GlobalApplicationSettings.CurrentDocument.Height;
					Size sizes = MetricConverter.ValidateSizesInPixels(ratioWidth, Height, mw, mh);
					Width = sizes.Width;
					Height = sizes.Height;
				}
				// Compared against the shown preview's height, so an unchanged height does not
				// re-render.
				if(Height == pictureBox1.Image.Height)
					return;
				RenderImage();
			}		
		}

		private void width_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void height_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void IIWStep4_Load(object sender, System.EventArgs e)
		{
		
		}

		public int Width 
		{
			get 
			{
				// Expects the box to hold a number, which the Leave handlers enforce; double.Parse
				// throws on other text.
				double w = double.Parse(width.Text);
				return MetricConverter.ConvertValueToPixels(w, unitType);
			}

			set 
			{
				// Converts pixels into the current unit and keeps up to four decimals, so 1.23456
				// is shown as "1.2346".
				width.Text = MetricConverter.ConvertValue(value, 
					ProjectMeasurementUnitType.PIXELS, this.unitType).ToString("#0.####");
			}
		}

		public int Height 
		{
			get 
			{
				double h = double.Parse(height.Text);
				return MetricConverter.ConvertValueToPixels(h, unitType);
			}

			set 
			{
				height.Text = MetricConverter.ConvertValue(value, 
					ProjectMeasurementUnitType.PIXELS, this.unitType).ToString("#0.####");
			}
		}

		public ProjectMeasurementUnitType MeasurementUnit {
			get {
				return (ProjectMeasurementUnitType)unitOfMeasurement.SelectedIndex;
			}
			set {
				// The pixel sizes are read under the old unit before it changes, then written back
				// so the boxes show the same size in the new unit.
				int w = this.Width;
				int h = this.Height;
				this.unitType = value;
				this.unitOfMeasurement.SelectedIndex = (int)value;
				this.Width = w;
				this.Height = h;
			}
		}

		private void ResetColors()
		{
			Color sample = colorWheel.GetPixel(colorPoint.X, colorPoint.Y);
			// A sample equal to the control's back colour leaves the bar and currentColor
			// unchanged and skips the render.
			if (sample.ToArgb() == this.BackColor.ToArgb()) 
				return;
			RedrawBrightness(sample);
		}

		private void RedrawBrightness(Color topColor) 
		{
			Bitmap myBitmap = new Bitmap(panel2.Width, panel2.Height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(myBitmap);
			Rectangle brightnessRectangle = new Rectangle(0,0, panel2.Width, panel2.Height);

			// The bar runs from the chosen hue at the top down to black at the bottom.
			LinearGradientBrush gradient = new LinearGradientBrush(brightnessRectangle, topColor, Color.Black, LinearGradientMode.Vertical);
			g.FillRectangle(gradient, brightnessRectangle);
			g.Dispose();
			gradient.Dispose();
			if (panel2.BackgroundImage != null)
				panel2.BackgroundImage.Dispose();
			panel2.BackgroundImage = myBitmap;

			// The colour is read from the new bar bitmap at the marker, so moving the marker or
			// the hue both change currentColor.
			panel3.BackColor = myBitmap.GetPixel(brightnessPoint.X, brightnessPoint.Y);
			this.currentColor = panel3.BackColor;
			RenderImage();
		}

		private Bitmap CreateGradient() 
		{
			Bitmap colorWheel1 = null;

			Rectangle colorWheelRectangle = new Rectangle(0,0, panel1.Width, panel1.Height);
			int radius = 0;
			using (GraphicsPath path = new GraphicsPath()) 
			{
				// For the 88 by 88 panel the radius is 44 and the centre is (44, 44).
				radius = (Math.Min(colorWheelRectangle.Width, colorWheelRectangle.Height) / 2);
				centerPoint = colorWheelRectangle.Location;
				centerPoint.Offset(radius, radius);
				colorPoint = centerPoint;
				path.AddEllipse(colorWheelRectangle);
				colorRegion = new Region(path);
			}

	
			// The brush path is a circle of 1536 rim points, each given its own hue by GetColors,
			// blending to white at the centre.
			using (PathGradientBrush pgb = new PathGradientBrush(GetPoints(radius, 
				new Point(radius, radius)))) 
			{
				pgb.CenterColor = Color.White;
				pgb.CenterPoint = new PointF(radius, radius);
				pgb.SurroundColors = GetColors();
				colorWheel1 = new Bitmap(colorWheelRectangle.Width, 
					colorWheelRectangle.Height, PixelFormat.Format32bppArgb);
				Graphics g1 = Graphics.FromImage(colorWheel1);
				// Pixels outside the ellipse keep SystemColors.Control, which is what ResetColors
				// treats as outside the wheel when it matches the back colour.
				g1.Clear(SystemColors.Control);
				g1.Dispose();
				using (Graphics g2 = Graphics.FromImage(colorWheel1)) 
				{
					g2.FillEllipse(pgb, 0, 0, colorWheelRectangle.Width, colorWheelRectangle.Height);
				}
			}

			return colorWheel1;
		}

		private Color[] GetColors() 
		{
			Color[] colors = new Color[COLOR_COUNT];
			for (int i = 0; i <= (COLOR_COUNT - 1); i++) 
			{
				// The hue argument runs from 0 up to 254 across the array; entry 768 gives 768 *
				// 255 / 1536 = 127.5, truncated to 127.
				colors[i] = ColorHandler.HSVtoColor((int)(((i * 255) / (double)COLOR_COUNT)), 255, 255);
			}
			return colors;
		}

		private Point[] GetPoints(double radius, Point centerPoint) 
		{
			Point[] points = new Point[COLOR_COUNT];
			for (int i = 0; i <= (COLOR_COUNT - 1); i++) 
			{
				// Entries are spread evenly round the circle; entry 384 is at 384 * 360 / 1536 =
				// 90 degrees.
				points[i] = GetPoint((i * 360 / (double)COLOR_COUNT), radius, centerPoint);
			}
			return points;
		}

		private Point GetPoint(double degrees, double radius, Point centerPoint) 
		{
			double angle = (degrees / DEGREES_PER_RADIAN);
			int x = (int)((centerPoint.X + Math.Floor((radius * Math.Cos(angle)))));
			// Y is subtracted because screen Y grows downward, so angles turn counterclockwise; at
			// 0 degrees with radius 44 and centre (44, 44) the point is (88, 44).
			int y = (int)((centerPoint.Y - Math.Floor((radius * Math.Sin(angle)))));
			return new Point(x, y);
		}

		private void panel1_Paint(object  sender, PaintEventArgs e)
		{
			// Draws a 6 pixel grey ring centred on the wheel position.
			e.Graphics.DrawEllipse(Pens.Gray, this.colorPoint.X - 3, this.colorPoint.Y - 3, 6, 6);
		}

		private void panel2_Paint(object  sender, PaintEventArgs e)
		{
			e.Graphics.DrawEllipse(Pens.Gray, this.brightnessPoint.X - 3, this.brightnessPoint.Y - 3, 6, 6);
		}

		private void panel2_MouseDown(object sender, MouseEventArgs e)
		{
			// Only the vertical position matters in the bar, so X keeps its value.
			brightnessPoint.Y = e.Y;
			ResetColors();
			// Both panels repaint so their marker rings move to the new positions.
			this.panel1.Invalidate();
			this.panel2.Invalidate();
		}

		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
