using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// IIWStep1 is the user control where the image file is chosen and
	/// where the user decides whether to import it as is or make a stencil of it.
	/// </summary>
	public class IIWStep1 : UserControl
	{
		#region User Controls
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton stencilRadioButton;
		private System.Windows.Forms.RadioButton importAsIsRadioButton;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Private Members
		/// <summary>
		/// True when the file named in the text box loads as an image
		/// </summary>
		private bool isValidImageFile = false;
		#endregion

		#region Events
		/// <summary>
		/// Raised when the file name or the import choice changes
		/// </summary>
		public event EventHandler StateChanged;
		#endregion

		public IIWStep1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.importAsIsRadioButton = new System.Windows.Forms.RadioButton();
			this.stencilRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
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
			this.label1.TabIndex = 0;
			this.label1.Text = " Step 1 - Choose Image";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.browseButton);
			this.groupBox1.Controls.Add(this.fileNameTextBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(8, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(768, 88);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Image File";
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(672, 46);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(88, 23);
			this.browseButton.TabIndex = 2;
			this.browseButton.Text = "&Browse...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Location = new System.Drawing.Point(8, 48);
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.Size = new System.Drawing.Size(656, 20);
			this.fileNameTextBox.TabIndex = 1;
			this.fileNameTextBox.Text = "";
			this.fileNameTextBox.TextChanged += new System.EventHandler(this.fileNameTextBox_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(400, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "Image to import (BMP, JPEG, GIF or PNG):";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.importAsIsRadioButton);
			this.groupBox2.Controls.Add(this.stencilRadioButton);
			this.groupBox2.Location = new System.Drawing.Point(8, 144);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(768, 88);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Import";
			// 
			// importAsIsRadioButton
			// 
			this.importAsIsRadioButton.Location = new System.Drawing.Point(16, 52);
			this.importAsIsRadioButton.Name = "importAsIsRadioButton";
			this.importAsIsRadioButton.Size = new System.Drawing.Size(736, 24);
			this.importAsIsRadioButton.TabIndex = 1;
			this.importAsIsRadioButton.Text = "Import as is, straight into a new layer";
			this.importAsIsRadioButton.CheckedChanged += new System.EventHandler(this.importAsIsRadioButton_CheckedChanged);
			// 
			// stencilRadioButton
			// 
			this.stencilRadioButton.Checked = true;
			this.stencilRadioButton.Location = new System.Drawing.Point(16, 24);
			this.stencilRadioButton.Name = "stencilRadioButton";
			this.stencilRadioButton.Size = new System.Drawing.Size(736, 24);
			this.stencilRadioButton.TabIndex = 0;
			this.stencilRadioButton.TabStop = true;
			this.stencilRadioButton.Text = "Make a stencil of the image (modify, stencilize and finalize in the next steps)";
			// 
			// IIWStep1
			// 
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Name = "IIWStep1";
			this.Size = new System.Drawing.Size(784, 536);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Properties
		/// <summary>
		/// True when the chosen file loads as an image
		/// </summary>
		public bool IsValidImageFile
		{
			get { return isValidImageFile; }
		}

		/// <summary>
		/// True when the image goes straight into a new layer, false when the
		/// stencil steps follow
		/// </summary>
		public bool ImportAsIs
		{
			get { return importAsIsRadioButton.Checked; }
		}

		/// <summary>
		/// Path of the chosen image file
		/// </summary>
		public string ImageFileName
		{
			get { return fileNameTextBox.Text; }
		}
		#endregion

		#region Event Handlers

		private void browseButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Image Files (*.bmp; *.jpg; *.jpeg; *.gif; *.png)|*.bmp;*.jpg;*.jpeg;*.gif;*.png";

			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			// The text box check runs on the new name and reports the change.
			fileNameTextBox.Text = dlg.FileName;
		}

		private void fileNameTextBox_TextChanged(object sender, System.EventArgs e)
		{
			isValidImageFile = CanLoadImage(fileNameTextBox.Text);
			OnStateChanged();
		}

		private void importAsIsRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only this button's handler reports, so one click gives one notice.
			OnStateChanged();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// True when the file exists and loads as an image. The image is released at once, so
		/// the file is not kept locked.
		/// </summary>
		private bool CanLoadImage(string fileName)
		{
			if (fileName.Length == 0 || !File.Exists(fileName))
				return false;
			try
			{
				Image image = Image.FromFile(fileName);
				image.Dispose();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void OnStateChanged()
		{
			if (StateChanged != null)
				StateChanged(this, EventArgs.Empty);
		}

		#endregion
	}
}
