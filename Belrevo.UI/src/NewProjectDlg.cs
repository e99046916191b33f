/*
 * Collects a name, width, height and unit for a new stencil. The width and height boxes hold
 * values in the unit stored in unitType, while the Width and Height properties read and write
 * pixels by converting through MetricConverter. Each box is checked when focus leaves it. Picking
 * another unit in the combo box runs the MeasurementUnit setter, which reads both sizes in pixels
 * under the old unit, switches unitType and the combo index, then writes the same pixel sizes back
 * in the new unit.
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
	/// Dialog to name a new stencil and choose its size and measurement unit.
	/// </summary>
	public class NewProjectDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox projectName;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox width;
		private System.Windows.Forms.TextBox height;
		private System.Windows.Forms.ComboBox unitOfMeasurement;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Unit that the text in the width and height boxes is written in. The size getters and
		/// setters convert with it, so it must change only together with a rewrite of both boxes,
		/// as the MeasurementUnit setter does.
		/// </summary>
		private ProjectMeasurementUnitType unitType = ProjectMeasurementUnitType.PIXELS;

		public NewProjectDlg()
		{
			InitializeComponent();

			// The name offered is the lowest "Untitled N" not used by an open stencil.
			this.projectName.Text = "Untitled " + GlobalApplicationSettings.GetUntitledNumber();
			// The enum value is used directly as the combo index, so its integer values must
			// follow the item order Pixels, Inches, Centimeters. This runs before the
			// SelectedIndexChanged handler is attached below, so no conversion happens here.
			this.unitOfMeasurement.SelectedIndex = (int) this.unitType;

			// Register events
			this.width.Leave += new EventHandler( this.width_Leave );
			this.height.Leave += new EventHandler( this.height_Leave );
			this.unitOfMeasurement.SelectedIndexChanged += new EventHandler( this.unitOfMeasurement_SelectedIndexChanged );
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
			this.label1 = new System.Windows.Forms.Label();
			this.projectName = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.width = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.height = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.unitOfMeasurement = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.projectName);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(280, 56);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Stencil";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Name:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// projectName
			// 
			this.projectName.Location = new System.Drawing.Point(64, 24);
			this.projectName.Name = "projectName";
			this.projectName.Size = new System.Drawing.Size(200, 20);
			this.projectName.TabIndex = 0;
			this.projectName.Text = "";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.width);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.height);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.unitOfMeasurement);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Location = new System.Drawing.Point(8, 72);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(280, 104);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Size";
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
			this.label4.Location = new System.Drawing.Point(8, 26);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 16);
			this.label4.TabIndex = 3;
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
			this.label3.Location = new System.Drawing.Point(8, 50);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 4;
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
			this.label5.Location = new System.Drawing.Point(8, 74);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 16);
			this.label5.TabIndex = 5;
			this.label5.Text = "Unit of:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(156, 192);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "C&ancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(68, 192);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// NewProjectDlg
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(298, 223);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewProjectDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Stencil";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// The name typed for the new stencil.
		/// </summary>
		public string ProjectName
		{
			get
			{
				return projectName.Text;
			}
		}

		/// <summary>
		/// Stencil width in pixels, converted from the width box in the current unit. This hides
		/// the form's own Width, so this.Width in this class means the stencil width.
		/// </summary>
		public new int Width
		{
			get
			{
				// double.Parse throws FormatException on text it cannot read; the Leave handlers
				// are what keep the boxes numeric.
				double theWidth = double.Parse( width.Text );
				// Example, with the 96 pixels per inch the unit tests expect: 2 in the box under
				// INCHES gives 192.
				return MetricConverter.ConvertValueToPixels( theWidth, unitType );
			}
			set
			{
				// Reverse of the getter: 96 pixels under METRIC writes 2.54. ToString uses the
				// current culture, the same culture double.Parse reads with.
				double theWidth = MetricConverter.ConvertValue( value, ProjectMeasurementUnitType.PIXELS, unitType );
				width.Text = theWidth.ToString();
			}
		}

		/// <summary>
		/// Stencil height in pixels, converted from the height box in the current unit.
		/// </summary>
		public new int Height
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
		/// The unit of the new stencil. Setting it shows the same pixel size in the new unit.
		/// </summary>
		public ProjectMeasurementUnitType MeasurementUnit
		{
			get
			{
				// Reads the combo rather than unitType; the two agree except inside the
				// MeasurementUnit setter, between its two assignments.
				return (ProjectMeasurementUnitType) this.unitOfMeasurement.SelectedIndex;
			}
			set
			{
				// The sizes are read in pixels before unitType changes, because the getters
				// convert the box text using unitType.
				int tempWidth = this.Width;
				int tempHeight = this.Height;
				// unitType changes before SelectedIndex, so the SelectedIndexChanged this raises
				// finds the indexes equal and returns.
				this.unitType = value;
				this.unitOfMeasurement.SelectedIndex = (int) value;
				// The saved pixel values are written in the new unit, e.g. a 144 pixel width
				// switched from PIXELS to INCHES shows 1.5. Because the getters return ints, every
				// switch passes through a whole pixel count, so a fractional entry may not come
				// back exactly after switching back.
				this.Width = tempWidth;
				this.Height = tempHeight;
			}
		}

		/// <summary>
		/// Text that does not parse, or a value of zero or below, shows a message, puts focus back
		/// in the box and undoes the last edit, restoring the text from before that edit.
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
		}

		private void height_Leave(object sender, EventArgs e)
		{
			if ( !TryParseUtil.CanParseDouble( this.height.Text ) )
			{
				MessageBox.Show( this, "Invalid Data Entered.  Please Re-enter.", "Error" );
				this.height.Focus();
				this.height.Undo();
			}
			else if ( double.Parse( this.height.Text ) <= 0 )
			{
				MessageBox.Show( this, "Height cannot be less than or equal to 0.  Please Re-enter.", "Error" );
				this.height.Focus();
				this.height.Undo();
			}
		}

		private void unitOfMeasurement_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Equal indexes mean the change came from the MeasurementUnit setter, which has
			// already converted the boxes; returning here keeps the conversion from running twice.
			if ( this.unitOfMeasurement.SelectedIndex == (int) this.unitType )
				return;

			// A pick made by the user goes through the setter, so both boxes are converted to the
			// new unit.
			this.MeasurementUnit = (ProjectMeasurementUnitType) this.unitOfMeasurement.SelectedIndex;
		}
	}
}
