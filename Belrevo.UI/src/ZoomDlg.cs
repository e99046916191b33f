/*
 * Lets the user pick a zoom factor from fixed presets or a custom percentage, and hands it back
 * through ZoomRatio. The dialog opens with Custom checked and the spinner seeded from the caller's
 * factor. Each preset handler disables the spinner and stores its own factor, Custom re-enables
 * the spinner and reads it, and spinner edits update the factor directly. OK and Cancel set
 * DialogResult and close, leaving the caller to decide whether to apply ZoomRatio.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Belrevo.UI
{
	/// <summary>
	/// Summary description for ZoomDlg.
	/// </summary>
	public class ZoomDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton zoomNormal;
		private System.Windows.Forms.RadioButton zoom200;
		private System.Windows.Forms.RadioButton zoom150;
		private System.Windows.Forms.RadioButton zoom300;
		private System.Windows.Forms.RadioButton zoom1200;
		private System.Windows.Forms.RadioButton zoom600;
		private System.Windows.Forms.RadioButton zoom800;
		private System.Windows.Forms.RadioButton zoom400;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.NumericUpDown customUpDown;
		private System.Windows.Forms.RadioButton zoomCustom;

		/// <summary>
		/// The constructor and every handler write this field, and ZoomRatio returns whichever
		/// wrote last.
		/// </summary>
		double zoomRatio;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// zoomRatio is a scale factor where 1.0 means 100%. Outside the spinner's 10 to 1200 the
		/// spinner starts at its nearer end.
		/// </summary>
		public ZoomDlg(double zoomRatio)
		{
			// This must come first, because the lines below use customUpDown, which is created
			// here.
			InitializeComponent();

			this.zoomRatio = zoomRatio;
			// This truncates, then fires ValueChanged, which overwrites zoomRatio: 1.255 becomes
			// 125, then 1.25. Exactly 1.0 matches the spinner default, so no event fires.
			customUpDown.Value = Math.Max(customUpDown.Minimum, Math.Min(customUpDown.Maximum, (int)(zoomRatio*100)));
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if(components != null)	components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.zoomNormal = new System.Windows.Forms.RadioButton();
			this.zoom200 = new System.Windows.Forms.RadioButton();
			this.zoom150 = new System.Windows.Forms.RadioButton();
			this.zoom300 = new System.Windows.Forms.RadioButton();
			this.zoom1200 = new System.Windows.Forms.RadioButton();
			this.zoom600 = new System.Windows.Forms.RadioButton();
			this.zoom800 = new System.Windows.Forms.RadioButton();
			this.zoom400 = new System.Windows.Forms.RadioButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.customUpDown = new System.Windows.Forms.NumericUpDown();
			this.zoomCustom = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.customUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// zoomNormal
			// 
			this.zoomNormal.Location = new System.Drawing.Point(13, 8);
			this.zoomNormal.Name = "zoomNormal";
			this.zoomNormal.Size = new System.Drawing.Size(64, 24);
			this.zoomNormal.TabIndex = 0;
			this.zoomNormal.Text = "Normal";
			this.zoomNormal.CheckedChanged += new System.EventHandler(this.zoomNormal_CheckedChanged);
			// 
			// zoom200
			// 
			this.zoom200.Location = new System.Drawing.Point(13, 56);
			this.zoom200.Name = "zoom200";
			this.zoom200.Size = new System.Drawing.Size(64, 24);
			this.zoom200.TabIndex = 2;
			this.zoom200.Text = "200%";
			this.zoom200.CheckedChanged += new System.EventHandler(this.zoom200_CheckedChanged);
			// 
			// zoom150
			// 
			this.zoom150.Location = new System.Drawing.Point(13, 32);
			this.zoom150.Name = "zoom150";
			this.zoom150.Size = new System.Drawing.Size(64, 24);
			this.zoom150.TabIndex = 1;
			this.zoom150.Text = "150%";
			this.zoom150.CheckedChanged += new System.EventHandler(this.zoom150_CheckedChanged);
			// 
			// zoom300
			// 
			this.zoom300.Location = new System.Drawing.Point(13, 80);
			this.zoom300.Name = "zoom300";
			this.zoom300.Size = new System.Drawing.Size(64, 24);
			this.zoom300.TabIndex = 3;
			this.zoom300.Text = "300%";
			this.zoom300.CheckedChanged += new System.EventHandler(this.zoom300_CheckedChanged);
			// 
			// zoom1200
			// 
			this.zoom1200.Location = new System.Drawing.Point(85, 80);
			this.zoom1200.Name = "zoom1200";
			this.zoom1200.Size = new System.Drawing.Size(64, 24);
			this.zoom1200.TabIndex = 8;
			this.zoom1200.Text = "1200%";
			this.zoom1200.CheckedChanged += new System.EventHandler(this.zoom1200_CheckedChanged);
			// 
			// zoom600
			// 
			this.zoom600.Location = new System.Drawing.Point(85, 32);
			this.zoom600.Name = "zoom600";
			this.zoom600.Size = new System.Drawing.Size(64, 24);
			this.zoom600.TabIndex = 6;
			this.zoom600.Text = "600%";
			this.zoom600.CheckedChanged += new System.EventHandler(this.zoom600_CheckedChanged);
			// 
			// zoom800
			// 
			this.zoom800.Location = new System.Drawing.Point(85, 56);
			this.zoom800.Name = "zoom800";
			this.zoom800.Size = new System.Drawing.Size(64, 24);
			this.zoom800.TabIndex = 7;
			this.zoom800.Text = "800%";
			this.zoom800.CheckedChanged += new System.EventHandler(this.zoom800_CheckedChanged);
			// 
			// zoom400
			// 
			this.zoom400.Location = new System.Drawing.Point(85, 8);
			this.zoom400.Name = "zoom400";
			this.zoom400.Size = new System.Drawing.Size(64, 24);
			this.zoom400.TabIndex = 5;
			this.zoom400.Text = "400%";
			this.zoom400.CheckedChanged += new System.EventHandler(this.zoom400_CheckedChanged);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(85, 144);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(56, 23);
			this.cancelButton.TabIndex = 12;
			this.cancelButton.Text = "C&ancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(21, 144);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(56, 23);
			this.okButton.TabIndex = 11;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// customUpDown
			// 
			this.customUpDown.Location = new System.Drawing.Point(85, 106);
			this.customUpDown.Maximum = new System.Decimal(new int[] {
																		 1200,
																		 0,
																		 0,
																		 0});
			this.customUpDown.Minimum = new System.Decimal(new int[] {
																		 10,
																		 0,
																		 0,
																		 0});
			this.customUpDown.Name = "customUpDown";
			this.customUpDown.Size = new System.Drawing.Size(56, 20);
			this.customUpDown.TabIndex = 9;
			this.customUpDown.Value = new System.Decimal(new int[] {
																	   100,
																	   0,
																	   0,
																	   0});
			this.customUpDown.ValueChanged += new System.EventHandler(this.customUpDown_ValueChanged);
			// 
			// zoomCustom
			// 
			this.zoomCustom.Checked = true;
			this.zoomCustom.Location = new System.Drawing.Point(13, 104);
			this.zoomCustom.Name = "zoomCustom";
			this.zoomCustom.Size = new System.Drawing.Size(64, 24);
			this.zoomCustom.TabIndex = 4;
			this.zoomCustom.TabStop = true;
			this.zoomCustom.Text = "Custom";
			this.zoomCustom.CheckedChanged += new System.EventHandler(this.zoomCustom_CheckedChanged);
			// 
			// ZoomDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(162, 175);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.zoomCustom);
			this.Controls.Add(this.customUpDown);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.zoom1200);
			this.Controls.Add(this.zoom600);
			this.Controls.Add(this.zoom800);
			this.Controls.Add(this.zoom400);
			this.Controls.Add(this.zoom300);
			this.Controls.Add(this.zoom150);
			this.Controls.Add(this.zoom200);
			this.Controls.Add(this.zoomNormal);
			this.Name = "ZoomDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Zoom Settings";
			((System.ComponentModel.ISupportInitialize)(this.customUpDown)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// This keeps the last selection even after Cancel, so DialogResult decides whether to use
		/// it.
		/// </summary>
		public double ZoomRatio
		{
			get { return zoomRatio; }
		}

		/// <summary>
		/// Like every radio handler here, it ignores Checked and also runs on uncheck; zoomRatio is
		/// only right if the newly checked button's handler runs last.
		/// </summary>
		private void zoomCustom_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = true;
			// The spinner holds a percentage, so 250 becomes 2.5. Reading it here also restores a
			// custom value after a preset was picked, since the disabled spinner kept that value.
			zoomRatio = ((double)customUpDown.Value)/100.0;
		}

		private void zoomNormal_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = false;
			// A factor of 1 is 100%, which is also the spinner's designer default.
			zoomRatio = 1;
		}

		private void zoom400_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = false;
			// Each preset stores its label's percentage divided by 100, so 400% is 4.
			zoomRatio = 4;
		}

		private void customUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			zoomRatio = ((double)customUpDown.Value)/100.0;
		}

		private void zoom150_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = false;
			zoomRatio = 1.5;
		}

		private void zoom200_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = false;
			zoomRatio = 2;
		}

		private void zoom300_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = false;
			zoomRatio = 3;
		}

		private void zoom600_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = false;
			zoomRatio = 6;		
		}

		private void zoom800_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = false;
			zoomRatio = 8;		
		}

		private void zoom1200_CheckedChanged(object sender, System.EventArgs e)
		{
			customUpDown.Enabled = false;
			zoomRatio = 12;		
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// ShowDialog returns this value to the caller, and Close then ends the modal loop.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
