using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Utilities;

namespace Belrevo.Lib.DialogBoxes
{
	/// <summary>
	/// Dialog to scale the current selection to a new width and height, keeping its top-left
	/// corner. The canvas shows the scaled selection while the dialog is open; OK keeps the change
	/// (with undo), Cancel drops it.
	/// </summary>
	public class ModifyResizeDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox originalWidthText;
		private System.Windows.Forms.TextBox originalHeightText;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox width;
		private System.Windows.Forms.TextBox height;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox unitOfMeasurement;
		private System.Windows.Forms.CheckBox mainHWRatioCheckBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The unit the width and height boxes are shown in. It is kept equal to the combo's
		/// selection.
		/// </summary>
		private ProjectMeasurementUnitType unitType = ProjectMeasurementUnitType.PIXELS;
		private int origWidth = 0;
		private int origHeight = 0;
		/// <summary>
		/// The last new size in pixels that passed the checks; it is what the canvas shows and
		/// what OK applies.
		/// </summary>
		private int newWidth = 0;
		private int newHeight = 0;
		/// <summary>
		/// True from the start of the canvas preview until it ends.
		/// </summary>
		private bool previewing = false;

		public ModifyResizeDlg()
		{
			InitializeComponent();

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
			this.label2 = new System.Windows.Forms.Label();
			this.originalWidthText = new System.Windows.Forms.TextBox();
			this.originalHeightText = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.width = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.height = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.unitOfMeasurement = new System.Windows.Forms.ComboBox();
			this.mainHWRatioCheckBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.originalHeightText);
			this.groupBox1.Controls.Add(this.originalWidthText);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(280, 72);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Original Size";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Width:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Height:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// originalWidthText
			// 
			this.originalWidthText.BackColor = System.Drawing.SystemColors.Control;
			this.originalWidthText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.originalWidthText.Location = new System.Drawing.Point(72, 24);
			this.originalWidthText.Name = "originalWidthText";
			this.originalWidthText.ReadOnly = true;
			this.originalWidthText.Size = new System.Drawing.Size(192, 16);
			this.originalWidthText.TabIndex = 2;
			this.originalWidthText.TabStop = false;
			this.originalWidthText.Text = "";
			// 
			// originalHeightText
			// 
			this.originalHeightText.BackColor = System.Drawing.SystemColors.Control;
			this.originalHeightText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.originalHeightText.Location = new System.Drawing.Point(72, 48);
			this.originalHeightText.Name = "originalHeightText";
			this.originalHeightText.ReadOnly = true;
			this.originalHeightText.Size = new System.Drawing.Size(192, 16);
			this.originalHeightText.TabIndex = 3;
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
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "New Size";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 26);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 16);
			this.label4.TabIndex = 4;
			this.label4.Text = "Width:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// width
			// 
			this.width.Location = new System.Drawing.Point(72, 24);
			this.width.Name = "width";
			this.width.Size = new System.Drawing.Size(96, 20);
			this.width.TabIndex = 0;
			this.width.Text = "0";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 50);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "Height:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// height
			// 
			this.height.Location = new System.Drawing.Point(72, 48);
			this.height.Name = "height";
			this.height.Size = new System.Drawing.Size(96, 20);
			this.height.TabIndex = 1;
			this.height.Text = "0";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 74);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 16);
			this.label5.TabIndex = 6;
			this.label5.Text = "Unit of:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// unitOfMeasurement
			// 
			this.unitOfMeasurement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.unitOfMeasurement.Items.AddRange(new object[] {
																   "Pixels",
																   "Inches",
																   "Centimeters"});
			this.unitOfMeasurement.Location = new System.Drawing.Point(72, 72);
			this.unitOfMeasurement.Name = "unitOfMeasurement";
			this.unitOfMeasurement.Size = new System.Drawing.Size(192, 21);
			this.unitOfMeasurement.TabIndex = 2;
			// 
			// mainHWRatioCheckBox
			// 
			this.mainHWRatioCheckBox.Checked = true;
			this.mainHWRatioCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mainHWRatioCheckBox.Location = new System.Drawing.Point(72, 96);
			this.mainHWRatioCheckBox.Name = "mainHWRatioCheckBox";
			this.mainHWRatioCheckBox.Size = new System.Drawing.Size(160, 24);
			this.mainHWRatioCheckBox.TabIndex = 3;
			this.mainHWRatioCheckBox.Text = "Maintain H/W Ratio";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(68, 232);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(156, 232);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "C&ancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// ModifyResizeDlg
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(298, 267);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "ModifyResizeDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Resize Selection";
			this.Load += new System.EventHandler(this.ModifyResizeDlg_Load);
			this.Closed += new System.EventHandler(this.ModifyResizeDlg_Closed);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public string OriginalWidthText
		{
			set { originalWidthText.Text = value; }
		}

		public string OriginalHeightText
		{
			set { originalHeightText.Text = value; }
		}

		/// <summary>
		/// Selection width in pixels; the new width starts equal to it.
		/// </summary>
		public int OrigWidth
		{
			set { origWidth = value; newWidth = value; ShowNewSize(); }
		}

		public int OrigHeight
		{
			set { origHeight = value; newHeight = value; ShowNewSize(); }
		}

		/// <summary>
		/// The unit of the new width and height boxes; the same size in pixels is shown again in
		/// it.
		/// </summary>
		public ProjectMeasurementUnitType MeasurementUnit
		{
			set
			{
				// unitType must change before SelectedIndex. Setting SelectedIndex raises
				// SelectedIndexChanged, and the handler then sees the indexes equal and returns.
				this.unitType = value;
				this.unitOfMeasurement.SelectedIndex = (int) value;
				ShowNewSize();
			}
		}

		/// <summary>
		/// Writes the new size into the width and height boxes in the current unit.
		/// </summary>
		private void ShowNewSize()
		{
			width.Text = MetricConverter.ConvertValue( newWidth, ProjectMeasurementUnitType.PIXELS, unitType ).ToString();
			height.Text = MetricConverter.ConvertValue( newHeight, ProjectMeasurementUnitType.PIXELS, unitType ).ToString();
		}

		/// <summary>
		/// Starts the preview on the canvas.
		/// </summary>
		private void ModifyResizeDlg_Load(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.StartPreviewModify();
			previewing = true;
			RenderPreview();
		}

		/// <summary>
		/// Ends the preview, which puts the layer back as it was; on OK the scaling is then added
		/// to the layer and to the history, and the selection outline is scaled with it.
		/// </summary>
		private void ModifyResizeDlg_Closed(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.EndPreviewModify();
			previewing = false;

			if(this.DialogResult != DialogResult.OK) return;

			RasterResizeRegionCommand cmd = new RasterResizeRegionCommand((Region)GlobalApplicationSettings.CurrentView.SelectionRegion.Clone(), newWidth, newHeight);
			GlobalApplicationSettings.CurrentView.CurrentLayer.AddRenderingCommand(cmd);
			GlobalApplicationSettings.CurrentDocument.History.Add(cmd);

			// The outline is scaled about the top-left corner of its bounds, as the pixels are.
			RectangleF bounds = GlobalApplicationSettings.CurrentView.SelectionPath.GetBounds();
			Matrix m = new Matrix();
			m.Translate(bounds.X, bounds.Y);
			m.Scale(newWidth / bounds.Width, newHeight / bounds.Height);
			m.Translate(-bounds.X, -bounds.Y);
			GlobalApplicationSettings.CurrentView.ApplyMatrixToSeletion(m);
			m.Dispose();
		}

		/// <summary>
		/// Shows the selection at the new size. Each preview starts again from the layer as it was
		/// when the dialog opened.
		/// </summary>
		private void RenderPreview()
		{
			RasterResizeRegionCommand cmd = new RasterResizeRegionCommand((Region)GlobalApplicationSettings.CurrentView.SelectionRegion.Clone(), newWidth, newHeight);
			GlobalApplicationSettings.CurrentView.RenderPreviewModifyCommand(cmd);
			cmd.Dispose();
		}

		private void width_Leave(object sender, EventArgs e)
		{
			// A box can lose the focus while the dialog closes, after the preview has ended.
			if ( !previewing ) return;

			if ( !TryParseUtil.CanParseDouble( this.width.Text ) )
			{
				MessageBox.Show( this, "Invalid Data Entered.  Please Re-enter.", "Error" );
				// Focus returns to the box before Undo restores the text as it was before the last
				// edit.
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
				newWidth = MetricConverter.ConvertValueToPixels( double.Parse( this.width.Text ), unitType );
				if ( this.mainHWRatioCheckBox.Checked )
				{
					// Height follows the original aspect. For example, with a 200x100 selection
					// the ratio is 2, so a width of 100 gives a height of 50.
					double ratio = (double) this.origWidth / this.origHeight;
					newHeight = (int) Math.Round( newWidth / ratio );
					this.height.Text = MetricConverter.ConvertValue( newHeight, ProjectMeasurementUnitType.PIXELS, unitType ).ToString();
				}

				RenderPreview();
			}
		}

		private void height_Leave(object sender, EventArgs e)
		{
			if ( !previewing ) return;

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
			else
			{
				newHeight = MetricConverter.ConvertValueToPixels( double.Parse( this.height.Text ), unitType );
				if ( this.mainHWRatioCheckBox.Checked )
				{
					// For example, with a 200x100 selection the ratio is 0.5, so a height of 50
					// gives a width of 100.
					double ratio = (double) this.origHeight / this.origWidth;
					newWidth = (int) Math.Round( newHeight / ratio );
					this.width.Text = MetricConverter.ConvertValue( newWidth, ProjectMeasurementUnitType.PIXELS, unitType ).ToString();
				}

				RenderPreview();
			}
		}

		private void unitOfMeasurement_SelectedIndexChanged(object sender, EventArgs e)
		{
			// This matches when the change came from the MeasurementUnit setter, which stops
			// re-entry.
			if ( this.unitOfMeasurement.SelectedIndex == (int) this.unitType )
				return;

			this.MeasurementUnit = (ProjectMeasurementUnitType) this.unitOfMeasurement.SelectedIndex;
		}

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
	}
}
