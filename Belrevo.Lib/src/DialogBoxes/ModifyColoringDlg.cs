using System;
using System.Drawing;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;

namespace Belrevo.Lib.DialogBoxes
{
	/// <summary>
	/// Dialog to give the drawn pixels of the current selection one colour, starting from the
	/// current drawing colour. The canvas shows the new colour while the dialog is open; OK keeps
	/// the change (with undo), Cancel drops it.
	/// </summary>
	public class ModifyColoringDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel colorPanel;
		private System.Windows.Forms.Button colorButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ModifyColoringDlg()
		{
			InitializeComponent();

			colorPanel.BackColor = GlobalApplicationSettings.ColorWheelControl.CurrentColor;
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
			this.colorPanel = new System.Windows.Forms.Panel();
			this.colorButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "Color:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// colorPanel
			// 
			this.colorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorPanel.Location = new System.Drawing.Point(64, 16);
			this.colorPanel.Name = "colorPanel";
			this.colorPanel.Size = new System.Drawing.Size(40, 24);
			this.colorPanel.TabIndex = 3;
			// 
			// colorButton
			// 
			this.colorButton.Location = new System.Drawing.Point(112, 16);
			this.colorButton.Name = "colorButton";
			this.colorButton.Size = new System.Drawing.Size(96, 24);
			this.colorButton.TabIndex = 0;
			this.colorButton.Text = "&Choose Color...";
			this.colorButton.Click += new System.EventHandler(this.colorButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(32, 56);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(120, 56);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "C&ancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// ModifyColoringDlg
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(226, 91);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.colorButton);
			this.Controls.Add(this.colorPanel);
			this.Controls.Add(this.label1);
			this.Name = "ModifyColoringDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Selection Coloring";
			this.Load += new System.EventHandler(this.ModifyColoringDlg_Load);
			this.Closed += new System.EventHandler(this.ModifyColoringDlg_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Starts the preview and shows the starting colour on the canvas at once.
		/// </summary>
		private void ModifyColoringDlg_Load(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.StartPreviewModify();
			RenderPreview();
		}

		/// <summary>
		/// Ends the preview, which puts the layer back as it was; on OK the recolouring is then
		/// added to the layer and to the history.
		/// </summary>
		private void ModifyColoringDlg_Closed(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.EndPreviewModify();

			if(this.DialogResult != DialogResult.OK) return;

			RasterRecolorCommand cmd = new RasterRecolorCommand((Region)GlobalApplicationSettings.CurrentView.SelectionRegion.Clone(), colorPanel.BackColor);
			GlobalApplicationSettings.CurrentView.CurrentLayer.AddRenderingCommand(cmd);
			GlobalApplicationSettings.CurrentDocument.History.Add(cmd);
		}

		/// <summary>
		/// Shows the selection in the chosen colour. Each preview starts again from the layer as it
		/// was when the dialog opened.
		/// </summary>
		private void RenderPreview()
		{
			RasterRecolorCommand cmd = new RasterRecolorCommand((Region)GlobalApplicationSettings.CurrentView.SelectionRegion.Clone(), colorPanel.BackColor);
			GlobalApplicationSettings.CurrentView.RenderPreviewModifyCommand(cmd);
			cmd.Dispose();
		}

		private void colorButton_Click(object sender, System.EventArgs e)
		{
			ColorDialog colorDlg = new ColorDialog();
			colorDlg.Color = colorPanel.BackColor;
			if(colorDlg.ShowDialog(this) == DialogResult.OK)
			{
				colorPanel.BackColor = colorDlg.Color;
				RenderPreview();
			}
			colorDlg.Dispose();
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
