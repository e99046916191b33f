/*
 * Collects a new canvas size and the position of the existing image on it, and draws a scaled
 * preview of both in a panel. The caller sets OrigWidth and OrigHeight before showing the dialog;
 * these fill the size boxes and seed the last-size fields. When focus leaves a size box, its Leave
 * handler validates the text, optionally keeps the original ratio, moves the offset spinners by
 * half the size change and redraws the preview. The Width and Height properties convert between
 * the text, written in the unit held in unitType, and pixels. After OK the caller reads Width,
 * Height and Offset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Utilities;

namespace Belrevo.UI
{
	/// <summary>
	/// Dialog to specify the new size of the canvas and the position of the existing image on it.
	/// </summary>
	public class CanvasSizeDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox width;
		private System.Windows.Forms.TextBox height;
		private System.Windows.Forms.ComboBox unitOfMeasurement;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.TextBox originalWidthText;
		private System.Windows.Forms.TextBox originalHeightText;
		private System.Windows.Forms.CheckBox mainHWRatioCheckBox;
		private System.Windows.Forms.NumericUpDown topUpDown;
		private System.Windows.Forms.NumericUpDown leftUpDown;
		private System.Windows.Forms.Button centerButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Unit the width and height text boxes are currently written in. Only the MeasurementUnit
		/// setter changes it, and every Width or Height read or write converts through it.
		/// </summary>
		private ProjectMeasurementUnitType unitType = ProjectMeasurementUnitType.PIXELS;
		/// <summary>
		/// Canvas size in pixels as of the last spinner update. RecalcSpinners and
		/// centerButton_Click compare against it to move the offset by half of each change.
		/// </summary>
		private int lastWidth = 0;
		private int lastHeight = 0;
		/// <summary>
		/// Original image size in pixels, set through OrigWidth and OrigHeight. It drives the
		/// ratio, the spinner ranges and the blue box in the preview.
		/// </summary>
		private int origWidth = 0;
		private int origHeight = 0;

		/// <summary>
		/// Only the Leave handlers are wired here; the ValueChanged, Click and Load handlers are
		/// wired in InitializeComponent.
		/// </summary>
		public CanvasSizeDlg()
		{
			InitializeComponent();

			// Register events
			this.width.Leave += new EventHandler( this.width_Leave );
			this.height.Leave += new EventHandler(height_Leave);
			this.unitOfMeasurement.SelectedIndexChanged += new EventHandler( this.unitOfMeasurement_SelectedIndexChanged );
			this.panel1.Paint += new PaintEventHandler( this.panel1_Paint );
			this.leftUpDown.Leave += new EventHandler( this.leftUpDown_Leave );
			this.topUpDown.Leave += new EventHandler( this.topUpDown_Leave );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.originalWidthText = new System.Windows.Forms.TextBox();
			this.originalHeightText = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.width = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.height = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.unitOfMeasurement = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.mainHWRatioCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.centerButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.topUpDown = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.leftUpDown = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.topUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.leftUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(280, 72);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Original Size";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Height:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Width:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// originalWidthText
			// 
			this.originalWidthText.BackColor = System.Drawing.SystemColors.Control;
			this.originalWidthText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.originalWidthText.Location = new System.Drawing.Point(72, 32);
			this.originalWidthText.Name = "originalWidthText";
			this.originalWidthText.ReadOnly = true;
			this.originalWidthText.TabIndex = 1;
			this.originalWidthText.TabStop = false;
			this.originalWidthText.Text = "";
			// 
			// originalHeightText
			// 
			this.originalHeightText.BackColor = System.Drawing.SystemColors.Control;
			this.originalHeightText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.originalHeightText.Location = new System.Drawing.Point(72, 56);
			this.originalHeightText.Name = "originalHeightText";
			this.originalHeightText.ReadOnly = true;
			this.originalHeightText.TabIndex = 2;
			this.originalHeightText.TabStop = false;
			this.originalHeightText.Text = "";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.width);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.height);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.unitOfMeasurement);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.mainHWRatioCheckBox);
			this.groupBox2.Location = new System.Drawing.Point(8, 88);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(280, 128);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "New Size";
			// 
			// width
			// 
			this.width.Location = new System.Drawing.Point(64, 24);
			this.width.Name = "width";
			this.width.Size = new System.Drawing.Size(96, 20);
			this.width.TabIndex = 0;
			this.width.Text = "0";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 26);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(48, 16);
			this.label4.TabIndex = 1;
			this.label4.Text = "Width:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// height
			// 
			this.height.Location = new System.Drawing.Point(64, 48);
			this.height.Name = "height";
			this.height.Size = new System.Drawing.Size(96, 20);
			this.height.TabIndex = 1;
			this.height.Text = "0";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 52);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Height:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// unitOfMeasurement
			// 
			this.unitOfMeasurement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.unitOfMeasurement.Items.AddRange(new object[] {
															   "Pixels",
															   "Inches",
															   "Centimeters"});
			this.unitOfMeasurement.Location = new System.Drawing.Point(64, 72);
			this.unitOfMeasurement.Name = "unitOfMeasurement";
			this.unitOfMeasurement.Size = new System.Drawing.Size(200, 21);
			this.unitOfMeasurement.TabIndex = 2;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 72);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 24);
			this.label5.TabIndex = 9;
			this.label5.Text = "Unit of:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// mainHWRatioCheckBox
			// 
			this.mainHWRatioCheckBox.Checked = true;
			this.mainHWRatioCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mainHWRatioCheckBox.Location = new System.Drawing.Point(64, 96);
			this.mainHWRatioCheckBox.Name = "mainHWRatioCheckBox";
			this.mainHWRatioCheckBox.Size = new System.Drawing.Size(136, 24);
			this.mainHWRatioCheckBox.TabIndex = 3;
			this.mainHWRatioCheckBox.Text = "Maintain H/W Ratio";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.centerButton);
			this.groupBox3.Controls.Add(this.panel1);
			this.groupBox3.Controls.Add(this.topUpDown);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Location = new System.Drawing.Point(8, 224);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(280, 200);
			this.groupBox3.TabIndex = 4;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Position";
			// 
			// centerButton
			// 
			this.centerButton.Location = new System.Drawing.Point(192, 160);
			this.centerButton.Name = "centerButton";
			this.centerButton.TabIndex = 6;
			this.centerButton.Text = "&Center";
			this.centerButton.Click += new System.EventHandler(this.centerButton_Click);
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(8, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(160, 160);
			this.panel1.TabIndex = 0;
			// 
			// topUpDown
			// 
			this.topUpDown.Location = new System.Drawing.Point(224, 24);
			this.topUpDown.Name = "topUpDown";
			this.topUpDown.Size = new System.Drawing.Size(48, 20);
			this.topUpDown.TabIndex = 4;
			this.topUpDown.ValueChanged += new System.EventHandler(this.topUpDown_ValueChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(176, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(48, 16);
			this.label6.TabIndex = 6;
			this.label6.Text = "Top:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// leftUpDown
			// 
			this.leftUpDown.Location = new System.Drawing.Point(232, 272);
			this.leftUpDown.Name = "leftUpDown";
			this.leftUpDown.Size = new System.Drawing.Size(48, 20);
			this.leftUpDown.TabIndex = 5;
			this.leftUpDown.ValueChanged += new System.EventHandler(this.leftUpDown_ValueChanged);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(184, 272);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(40, 16);
			this.label9.TabIndex = 10;
			this.label9.Text = "Left:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(156, 440);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "C&ancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(68, 440);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// CanvasSizeDlg
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(298, 471);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.leftUpDown);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.originalHeightText);
			this.Controls.Add(this.originalWidthText);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Name = "CanvasSizeDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Canvas Size";
			this.Load += new System.EventHandler(this.CanvasSizeDlg_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.topUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.leftUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Draws the first preview from the sizes the caller set before showing the dialog.
		/// </summary>
		private void CanvasSizeDlg_Load(object sender, System.EventArgs e)
		{
			DrawPanel();
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Enter presses OK while a size box may still have the focus. Moving the focus here
			// runs that box's Leave check, and the dialog stays open when the check keeps it there.
			this.ActiveControl = this.okButton;
			if ( this.ActiveControl != this.okButton )
			{
				// The OK button's own DialogResult would otherwise close ShowDialog even though
				// the size box is still invalid.
				this.DialogResult = DialogResult.None;
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Nothing is read back after Cancel, so no value is checked here.
		/// </summary>
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	
		/// <summary>
		/// Pixel offset of the image on the canvas: X comes from the left spinner and Y from the
		/// top spinner, with the decimal values cast to int.
		/// </summary>
		public Point Offset
		{
			get
			{
				return new Point( (int) leftUpDown.Value, (int) topUpDown.Value );
			}
		}

		/// <summary>
		/// Shown as given in a read-only box; the caller supplies the formatted text.
		/// </summary>
		public string OriginalWidthText
		{
			get
			{
				return originalWidthText.Text;
			}
			set
			{
				originalWidthText.Text = value;
			}
		}

		public string OriginalHeightText
		{
			get
			{
				return originalHeightText.Text;
			}
			set
			{
				originalHeightText.Text = value;
			}
		}

		public int OrigWidth
		{
			get { return origWidth; }
			// Also writes the new-width box, converted to the current unit, and resets lastWidth
			// so the first spinner update measures change from the original size.
			set { origWidth = value; Width = value; lastWidth = value; }
		}

		public int OrigHeight
		{
			get { return origHeight; }
			// Same as OrigWidth, for the height box and lastHeight.
			set { origHeight = value; Height = value; lastHeight = value; }
		}

		public int LastWidth
		{
			get { return lastWidth; }
			set { lastWidth = value; }
		}

		public int LastHeight
		{
			get { return lastHeight; }
			set { lastHeight = value; }
		}

		/// <summary>
		/// Hides the inherited form Width, so inside this class this.Width is the canvas width in
		/// pixels, not the window's width. The getter parses the box with double.Parse, which
		/// throws on non-numeric text, so callers depend on width_Leave having rejected such text.
		/// </summary>
		public int Width
		{
			get
			{
				double theWidth = double.Parse( width.Text );
				return MetricConverter.ConvertValueToPixels( theWidth, unitType );
			}
			// Converts a pixel count into the current unit and writes it as text.
			set
			{
				double theWidth = MetricConverter.ConvertValue( value, ProjectMeasurementUnitType.PIXELS, unitType );
				width.Text = theWidth.ToString();
			}
		}

		public int Height
		{
			get
			{
				double theHeight = double.Parse( height.Text );
				return MetricConverter.ConvertValueToPixels( theHeight, unitType );
			}
			set
			{
				double theHeight = MetricConverter.ConvertValue( value, ProjectMeasurementUnitType.PIXELS, unitType );
				height.Text = theHeight.ToString();
			}
		}

		/// <summary>
		/// The getter casts the combo index to the enum, so the item order Pixels, Inches,
		/// Centimeters must match the enum values.
		/// </summary>
		public ProjectMeasurementUnitType MeasurementUnit
		{
			get
			{
				return (ProjectMeasurementUnitType) this.unitOfMeasurement.SelectedIndex;
			}
			set
			{
				// Both sizes are read in pixels under the old unit before unitType changes;
				// swapping these steps would reinterpret the existing text in the new unit.
				// Setting SelectedIndex raises SelectedIndexChanged, whose handler returns at once
				// because unitType already matches.
				int tempWidth = this.Width;
				int tempHeight = this.Height;
				this.unitType = value;
				this.unitOfMeasurement.SelectedIndex = (int) value;
				this.Width = tempWidth;
				this.Height = tempHeight;
			}
		}

		/// <summary>
		/// Runs when focus leaves the width box. On bad or non-positive text it shows a message,
		/// refocuses the box and undoes the edit; the refocus is what okButton_Click detects to
		/// keep the dialog open.
		/// </summary>
		private void width_Leave(object sender, EventArgs e)
		{
			if ( !TryParseUtil.CanParseDouble( this.width.Text ) )
			{
				MessageBox.Show( this, "Invalid Data Entered.  Please Re-enter.", "Error" );
				this.width.Focus();
				this.width.Undo();
			}
			else if ( double.Parse( this.width.Text ) <= 0 )
			{
				MessageBox.Show( this, "Width cannot be less than or equal to 0.  Please Re-enter.", "Error" );
				this.width.Focus();
				this.width.Undo();
			}
			else
			{
				if ( this.mainHWRatioCheckBox.Checked )
				{
					// The ratio comes from the original size, not the last entered one. Example:
					// original 800x600 gives 1.333; a new width of 1000 px sets the height to
					// Round(1000 / 1.333) = 750.
					double ratio = (double) this.origWidth / this.origHeight;
					this.Height = (int) Math.Round( this.Width / ratio );
				}

				this.RecalcSpinners();
				this.DrawPanel();
			}
		}

		/// <summary>
		/// Mirrors width_Leave for the height box.
		/// </summary>
		private void height_Leave(object sender, EventArgs e)
		{
			if (!TryParseUtil.CanParseDouble(this.height.Text))
			{
				MessageBox.Show(this, "Invalid Data Entered.  Please Re-enter.", "Error");
				this.height.Focus();
				this.height.Undo();
			}
			else if (double.Parse(this.height.Text) <= 0)
			{
				MessageBox.Show(this, "Height cannot be less than or equal to 0.  Please Re-enter.", "Error");
				this.height.Focus();
				this.height.Undo();
			}
			else
			{
				if (this.mainHWRatioCheckBox.Checked)
				{
					// Example: original 800x600 gives 0.75; a new height of 900 px sets the width
					// to Round(900 / 0.75) = 1200.
					double ratio = (double)this.origHeight / this.origWidth;
					this.Width = (int)Math.Round(this.Height / ratio);
				}

				this.RecalcSpinners();
				this.DrawPanel();
			}
		}

		private void unitOfMeasurement_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips changes the MeasurementUnit setter makes itself; a user's choice goes through
			// the setter so the text is converted.
			if (this.unitOfMeasurement.SelectedIndex == (int) this.unitType)
				return;

			this.MeasurementUnit = (ProjectMeasurementUnitType) this.unitOfMeasurement.SelectedIndex;
		}

		private void RecalcSpinners()
		{
			// The differences are taken before the last-size fields are updated. Example: last
			// width 800, new width 1000 gives 100, so the left offset grows by 100 and the image
			// stays centred. Integer division truncates, so a 1 px change moves nothing.
			int widthDiff = (this.Width - this.lastWidth) / 2;
			int heightDiff = (this.Height - this.lastHeight) / 2;

			// Storing the current size keeps the next call from counting the same change twice.
			this.lastWidth = this.Width;
			this.lastHeight = this.Height;

			// The ranges are set before the values, and each new value is clamped to plus or minus
			// the original size, which a canvas more than three times as large would pass.
			this.topUpDown.Maximum = this.origHeight;
			this.topUpDown.Minimum = this.origHeight * -1;
			// Assigning a different Value raises ValueChanged, which redraws the preview.
			this.topUpDown.Value = Math.Max( this.topUpDown.Minimum, Math.Min( this.topUpDown.Maximum, this.topUpDown.Value + heightDiff ) );
			this.leftUpDown.Maximum = this.origWidth;
			this.leftUpDown.Minimum = this.origWidth * -1;
			this.leftUpDown.Value = Math.Max( this.leftUpDown.Minimum, Math.Min( this.leftUpDown.Maximum, this.leftUpDown.Value + widthDiff ) );
		}

		/// <summary>
		/// Picks one of four branches by whether the canvas is larger than the original in each
		/// dimension. In each one, the box covering both rectangles is fitted into the panel less
		/// 10 px by FitImage, and scaleX and scaleY map pixels to preview pixels. The canvas is
		/// drawn white and the image in translucent blue with a border; the larger one is centred
		/// and the other is placed by the scaled spinner offsets.
		/// </summary>
		private void DrawPanel()
		{
			if ( this.origWidth < this.Width && this.origHeight < this.Height )
			{
				Bitmap bigBitmap = new Bitmap( this.panel1.Width, this.panel1.Height );
				Graphics bmpG = Graphics.FromImage( bigBitmap );
				bmpG.Clear( SystemColors.AppWorkspace );

				// Only the size of this blank bitmap matters; FitImage's result supplies the
				// preview size. Example: canvas 1600x1200 returning 150x112 gives a scale of about
				// 0.094, so an 800x600 image becomes 75x56.
				Bitmap memBitmap = new Bitmap( this.Width, this.Height );
				Bitmap imgResize = ResizeUtility.FitImage( memBitmap, this.panel1.Width - 10, this.panel1.Height - 10, true );
				memBitmap.Dispose();

				double scaleX = (double)imgResize.Width / this.Width;
				double scaleY = (double)imgResize.Height / this.Height;
				Graphics imgG = Graphics.FromImage( imgResize );
				imgG.Clear ( Color.White );

				Bitmap memBitmap2 = new Bitmap( (int) (this.origWidth * scaleX), (int) (this.origHeight * scaleY) );
				Graphics memBitmap2G = Graphics.FromImage( memBitmap2 );
				memBitmap2G.Clear( Color.FromArgb( 64, Color.Blue ) );
				memBitmap2G.DrawRectangle( Pens.Blue, 0, 0, memBitmap2.Width - 1, memBitmap2.Height - 1 );

				int imgX = (this.panel1.Width - imgResize.Width) / 2;
				int imgY = (this.panel1.Height - imgResize.Height) / 2;

				bmpG.DrawImage( imgResize, imgX, imgY );
				bmpG.DrawImage( memBitmap2, imgX + (int)((double) this.leftUpDown.Value * scaleX), imgY + (int)((double) this.topUpDown.Value * scaleY) );

				// The old preview bitmap is disposed before the new one replaces it, so repeated
				// redraws do not leave bitmaps behind.
				if ( this.panel1.BackgroundImage != null )
					this.panel1.BackgroundImage.Dispose();
				this.panel1.BackgroundImage = bigBitmap;

				bmpG.Dispose();
				imgResize.Dispose();
				imgG.Dispose();
				memBitmap2.Dispose();
				memBitmap2G.Dispose();
			}
			else if ( this.origWidth >= this.Width && this.origHeight >= this.Height )
			{
				Bitmap bigBitmap = new Bitmap( this.panel1.Width, this.panel1.Height );
				Graphics bmpG = Graphics.FromImage( bigBitmap );
				bmpG.Clear( SystemColors.AppWorkspace );

				Bitmap memBitmap = new Bitmap ( this.origWidth, this.origHeight );
				Bitmap imgResize = ResizeUtility.FitImage ( memBitmap, this.panel1.Width - 10, this.panel1.Height - 10, true);
				memBitmap.Dispose();

				double scaleX = (double) imgResize.Width / this.origWidth;
				double scaleY = (double) imgResize.Height / this.origHeight;
				Graphics imgG = Graphics.FromImage( imgResize );
				imgG.Clear ( Color.FromArgb( 64, Color.Blue ) );
				imgG.DrawRectangle( Pens.Blue, 0, 0, imgResize.Width - 1, imgResize.Height - 1 );

				Bitmap memBitmap2 = new Bitmap ( (int) (this.Width * scaleX), (int) (this.Height * scaleY) );
				Graphics memBitmap2G = Graphics.FromImage( memBitmap2 );
				memBitmap2G.Clear( Color.White );

				int imgX = (this.panel1.Width - imgResize.Width) / 2;
				int imgY = (this.panel1.Height - imgResize.Height) / 2;

				// When the canvas is smaller, the canvas moves the opposite way, by the offset
				// subtracted from the centred image position.
				bmpG.DrawImage( memBitmap2, imgX - (int) ((double) this.leftUpDown.Value * scaleX), imgY - (int) ((double) this.topUpDown.Value * scaleY) );
				bmpG.DrawImage( imgResize, imgX, imgY );

				if ( this.panel1.BackgroundImage != null )
					this.panel1.BackgroundImage.Dispose();
				this.panel1.BackgroundImage = bigBitmap;

				bmpG.Dispose();
				imgResize.Dispose();
				imgG.Dispose();
				memBitmap2.Dispose();
				memBitmap2G.Dispose();
			}
			else if ( this.origWidth >= this.Width && this.origHeight < this.Height )
			{
				Bitmap bigBitmap = new Bitmap( this.panel1.Width, this.panel1.Height );
				Graphics bmpG = Graphics.FromImage( bigBitmap );
				bmpG.Clear( SystemColors.AppWorkspace );

				Bitmap memBitmap = new Bitmap ( this.origWidth, this.Height );
				Bitmap imgResize = ResizeUtility.FitImage ( memBitmap, this.panel1.Width - 10, this.panel1.Height - 10, true);
				memBitmap.Dispose();

				double scaleX = (double) imgResize.Width / this.origWidth;
				double scaleY = (double) imgResize.Height / this.Height;
				Graphics imgG = Graphics.FromImage( imgResize );
				imgG.Clear ( Color.FromArgb( 64, Color.Blue ) );
				imgG.DrawRectangle( Pens.Blue, 0, 0, imgResize.Width - 1, imgResize.Height - 1 );

				Bitmap memBitmap2 = new Bitmap ( (int) (this.Width * scaleX), (int) (this.origHeight * scaleY) );
				Graphics memBitmap2G = Graphics.FromImage( memBitmap2 );
				memBitmap2G.Clear( Color.White );

				int imgX = (this.panel1.Width - imgResize.Width) / 2;
				int imgY = (this.panel1.Height - imgResize.Height) / 2;

				// Mixed case: x subtracts the scaled left offset while y adds the scaled top
				// offset.
				bmpG.DrawImage( memBitmap2, imgX - (int) ((double) this.leftUpDown.Value * scaleX), imgY + (int) ((double) this.topUpDown.Value * scaleY) );
				bmpG.DrawImage( imgResize, imgX, imgY );

				if ( this.panel1.BackgroundImage != null )
					this.panel1.BackgroundImage.Dispose();
				this.panel1.BackgroundImage = bigBitmap;

				bmpG.Dispose();
				imgResize.Dispose();
				imgG.Dispose();
				memBitmap2.Dispose();
				memBitmap2G.Dispose();
			}
			else if ( this.origWidth < this.Width && this.origHeight >= this.Height )
			{
				Bitmap bigBitmap = new Bitmap( this.panel1.Width, this.panel1.Height );
				Graphics bmpG = Graphics.FromImage( bigBitmap );
				bmpG.Clear( SystemColors.AppWorkspace );

				Bitmap memBitmap = new Bitmap ( this.Width, this.origHeight );
				Bitmap imgResize = ResizeUtility.FitImage ( memBitmap, this.panel1.Width - 10, this.panel1.Height - 10, true);
				memBitmap.Dispose();

				double scaleX = (double) imgResize.Width / this.Width;
				double scaleY = (double) imgResize.Height / this.origHeight;
				Graphics imgG = Graphics.FromImage( imgResize );
				imgG.Clear ( Color.FromArgb( 64, Color.Blue ) );
				imgG.DrawRectangle( Pens.Blue, 0, 0, imgResize.Width - 1, imgResize.Height - 1 );

				Bitmap memBitmap2 = new Bitmap ( (int) (this.origWidth * scaleX), (int) (this.Height * scaleY) );
				Graphics memBitmap2G = Graphics.FromImage( memBitmap2 );
				memBitmap2G.Clear( Color.White );

				int imgX = (this.panel1.Width - imgResize.Width) / 2;
				int imgY = (this.panel1.Height - imgResize.Height) / 2;

				// Mixed case: x adds the scaled left offset while y subtracts the scaled top
				// offset.
				bmpG.DrawImage( memBitmap2, imgX + (int) ((double) this.leftUpDown.Value * scaleX), imgY - (int) ((double) this.topUpDown.Value * scaleY) );
				bmpG.DrawImage( imgResize, imgX, imgY );

				if ( this.panel1.BackgroundImage != null )
					this.panel1.BackgroundImage.Dispose();
				this.panel1.BackgroundImage = bigBitmap;

				bmpG.Dispose();
				imgResize.Dispose();
				imgG.Dispose();
				memBitmap2.Dispose();
				memBitmap2G.Dispose();
			}
		}

		private void centerButton_Click(object sender, EventArgs e)
		{
			// Centres against the current document's size rather than origWidth and origHeight.
			// Example: canvas 1000 px wide and document 800 gives a left offset of 100.
			int widthDiff = this.Width - GlobalApplicationSettings.CurrentDocument.Width;
			int heightDiff = this.Height - GlobalApplicationSettings.CurrentDocument.Height;

			// Resets the baseline so a later RecalcSpinners shifts from this centred position.
			this.lastWidth = this.Width;
			this.lastHeight = this.Height;

			// Clamped as in RecalcSpinners, since half the difference passes the range once the
			// canvas is more than three times the document.
			this.topUpDown.Maximum = this.origHeight;
			this.topUpDown.Minimum = this.origHeight * -1;
			this.topUpDown.Value = Math.Max( this.topUpDown.Minimum, Math.Min( this.topUpDown.Maximum, heightDiff / 2 ) );
			this.leftUpDown.Maximum = this.origWidth;
			this.leftUpDown.Minimum = this.origWidth * -1;
			this.leftUpDown.Value = Math.Max( this.leftUpDown.Minimum, Math.Min( this.leftUpDown.Maximum, widthDiff / 2 ) );

			this.DrawPanel();
		}

		/// <summary>
		/// Redraws on every spinner change, including arrow clicks, so the preview follows the
		/// offset.
		/// </summary>
		private void topUpDown_ValueChanged(object sender, EventArgs e)
		{
			this.DrawPanel();
		}

		private void leftUpDown_ValueChanged(object sender, EventArgs e)
		{
			this.DrawPanel();
		}

		/// <summary>
		/// Empty because the preview is shown through the panel's BackgroundImage, which DrawPanel
		/// replaces.
		/// </summary>
		private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		/// <summary>
		/// Redraws again when focus leaves the spinner, after any typed value is committed.
		/// </summary>
		private void leftUpDown_Leave(object sender, EventArgs e)
		{
			this.DrawPanel();
		}

		private void topUpDown_Leave(object sender, EventArgs e)
		{
			this.DrawPanel();
		}
	}
}
