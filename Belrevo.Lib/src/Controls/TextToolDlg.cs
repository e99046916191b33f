/*
 * Collects the text to place, its font and a new-layer choice; the caller reads TextValue,
 * TextFont and CreateInNewLayer after ShowDialog returns, with Enter and Escape acting as OK and
 * Cancel. The font starts as Arial 24pt and changes only when the font dialog returns OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// Asks for the text the text tool places, its font, and whether it goes into a new layer.
	/// </summary>
	public class TextToolDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label textLabel;
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Label fontCaptionLabel;
		private System.Windows.Forms.Label fontLabel;
		private System.Windows.Forms.Button fontButton;
		private System.Windows.Forms.CheckBox newLayerCheckBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.FontDialog fontDialog;

		private Font textFont;
		private System.ComponentModel.Container components = null;

		public TextToolDlg()
		{
			InitializeComponent();

			textFont = new Font("Arial", 24F);
			ShowFontName();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null) components.Dispose();
				// The dialog owns the current font, so TextFont must not be used after the dialog
				// is disposed.
				textFont.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.textLabel = new System.Windows.Forms.Label();
			this.textBox = new System.Windows.Forms.TextBox();
			this.fontCaptionLabel = new System.Windows.Forms.Label();
			this.fontLabel = new System.Windows.Forms.Label();
			this.fontButton = new System.Windows.Forms.Button();
			this.newLayerCheckBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.fontDialog = new System.Windows.Forms.FontDialog();
			this.SuspendLayout();
			// 
			// textLabel
			// 
			this.textLabel.Location = new System.Drawing.Point(8, 12);
			this.textLabel.Name = "textLabel";
			this.textLabel.Size = new System.Drawing.Size(48, 16);
			this.textLabel.TabIndex = 0;
			this.textLabel.Text = "Text:";
			// 
			// textBox
			// 
			this.textBox.Location = new System.Drawing.Point(56, 8);
			this.textBox.Name = "textBox";
			this.textBox.Size = new System.Drawing.Size(232, 20);
			this.textBox.TabIndex = 1;
			this.textBox.Text = "";
			// 
			// fontCaptionLabel
			// 
			this.fontCaptionLabel.Location = new System.Drawing.Point(8, 44);
			this.fontCaptionLabel.Name = "fontCaptionLabel";
			this.fontCaptionLabel.Size = new System.Drawing.Size(48, 16);
			this.fontCaptionLabel.TabIndex = 2;
			this.fontCaptionLabel.Text = "Font:";
			// 
			// fontLabel
			// 
			this.fontLabel.Location = new System.Drawing.Point(56, 44);
			this.fontLabel.Name = "fontLabel";
			this.fontLabel.Size = new System.Drawing.Size(152, 16);
			this.fontLabel.TabIndex = 3;
			// 
			// fontButton
			// 
			this.fontButton.Location = new System.Drawing.Point(216, 40);
			this.fontButton.Name = "fontButton";
			this.fontButton.Size = new System.Drawing.Size(72, 23);
			this.fontButton.TabIndex = 4;
			this.fontButton.Text = "F&ont...";
			this.fontButton.Click += new System.EventHandler(this.fontButton_Click);
			// 
			// newLayerCheckBox
			// 
			this.newLayerCheckBox.Location = new System.Drawing.Point(8, 72);
			this.newLayerCheckBox.Name = "newLayerCheckBox";
			this.newLayerCheckBox.Size = new System.Drawing.Size(200, 24);
			this.newLayerCheckBox.TabIndex = 5;
			this.newLayerCheckBox.Text = "Create in a new layer";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(136, 108);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(72, 23);
			this.okButton.TabIndex = 6;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(216, 108);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(72, 23);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "C&ancel";
			// 
			// TextToolDlg
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(298, 141);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.newLayerCheckBox);
			this.Controls.Add(this.fontButton);
			this.Controls.Add(this.fontLabel);
			this.Controls.Add(this.fontCaptionLabel);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.textLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextToolDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Text";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Whether the text goes into a new layer above the current one.
		/// </summary>
		public bool CreateInNewLayer
		{
			get { return newLayerCheckBox.Checked; }
		}

		/// <summary>
		/// The chosen font; it belongs to the dialog.
		/// </summary>
		public Font TextFont
		{
			get { return textFont; }
		}

		public string TextValue
		{
			get { return textBox.Text; }
		}

		private void fontButton_Click(object sender, System.EventArgs e)
		{
			// Opens the font dialog on the current font; on Cancel, textFont and the label stay as
			// they were.
			fontDialog.Font = textFont;
			if(fontDialog.ShowDialog(this) != DialogResult.OK) return;

			textFont = fontDialog.Font;
			ShowFontName();
		}

		/// <summary>
		/// Shows the font as its name and size, for example "Arial, 24pt".
		/// </summary>
		private void ShowFontName()
		{
			// SizeInPoints is formatted in the current culture, so 10.5pt may show as "10,5pt".
			fontLabel.Text = textFont.Name + ", " + textFont.SizeInPoints.ToString() + "pt";
		}
	}
}
