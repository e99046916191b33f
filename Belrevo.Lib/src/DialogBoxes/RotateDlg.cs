using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;

namespace Belrevo.Lib.DialogBoxes
{
	/// <summary>
	/// Dialog to turn the current selection by a number of degrees. The canvas shows the turned
	/// selection while the dialog is open; OK keeps the change (with undo), Cancel drops it.
	/// </summary>
	public class RotateDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown degreesUpDown;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True from the start of the canvas preview until it ends.
		/// </summary>
		private bool previewing = false;

		public RotateDlg()
		{
			InitializeComponent();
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
			this.label1 = new System.Windows.Forms.Label();
			this.degreesUpDown = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.degreesUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Rotate:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// degreesUpDown
			// 
			this.degreesUpDown.Location = new System.Drawing.Point(72, 16);
			this.degreesUpDown.Maximum = new System.Decimal(new int[] {
																		  360,
																		  0,
																		  0,
																		  0});
			this.degreesUpDown.Minimum = new System.Decimal(new int[] {
																		  360,
																		  0,
																		  0,
																		  -2147483648});
			this.degreesUpDown.Name = "degreesUpDown";
			this.degreesUpDown.Size = new System.Drawing.Size(64, 20);
			this.degreesUpDown.TabIndex = 0;
			this.degreesUpDown.Value = new System.Decimal(new int[] {
																		180,
																		0,
																		0,
																		0});
			this.degreesUpDown.ValueChanged += new System.EventHandler(this.degreesUpDown_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(144, 18);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "degrees";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(24, 56);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(112, 56);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "C&ancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// RotateDlg
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(210, 91);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.degreesUpDown);
			this.Controls.Add(this.label1);
			this.Name = "RotateDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Rotate Selection";
			this.Load += new System.EventHandler(this.RotateDlg_Load);
			this.Closed += new System.EventHandler(this.RotateDlg_Closed);
			((System.ComponentModel.ISupportInitialize)(this.degreesUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Starts the preview and shows the default angle on the canvas at once.
		/// </summary>
		private void RotateDlg_Load(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.StartPreviewModify();
			previewing = true;
			RenderPreview();
		}

		/// <summary>
		/// Ends the preview, which puts the layer back as it was; on OK the rotation is then added
		/// to the layer and to the history, and the selection outline turns with it.
		/// </summary>
		private void RotateDlg_Closed(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.EndPreviewModify();
			previewing = false;

			if(this.DialogResult != DialogResult.OK) return;

			float degrees = (float)degreesUpDown.Value;
			RasterRotateRegionCommand cmd = new RasterRotateRegionCommand((Region)GlobalApplicationSettings.CurrentView.SelectionRegion.Clone(), degrees);
			GlobalApplicationSettings.CurrentView.CurrentLayer.AddRenderingCommand(cmd);
			GlobalApplicationSettings.CurrentDocument.History.Add(cmd);

			// The outline turns about the centre of the selection's bounds, as the pixels do.
			RectangleF bounds = GlobalApplicationSettings.CurrentView.SelectionPath.GetBounds();
			Matrix m = new Matrix();
			m.RotateAt(degrees, new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f));
			GlobalApplicationSettings.CurrentView.ApplyMatrixToSeletion(m);
			m.Dispose();
		}

		/// <summary>
		/// Shows the selection turned by the current angle. Each preview starts again from the
		/// layer as it was when the dialog opened.
		/// </summary>
		private void RenderPreview()
		{
			RasterRotateRegionCommand cmd = new RasterRotateRegionCommand((Region)GlobalApplicationSettings.CurrentView.SelectionRegion.Clone(), (float)degreesUpDown.Value);
			GlobalApplicationSettings.CurrentView.RenderPreviewModifyCommand(cmd);
			cmd.Dispose();
		}

		private void degreesUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if(!previewing) return;
			RenderPreview();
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
