using System;
using System.Drawing;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;

namespace Belrevo.UI
{
	/// <summary>
	/// Start dialog: create a new stencil, open one of the recent stencils, or browse for
	/// another one. Every choice closes it with OK; Close returns Cancel.
	/// </summary>
	public class LaunchPad : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button newStencilButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.LinkLabel recentLink1;
		private System.Windows.Forms.LinkLabel recentLink2;
		private System.Windows.Forms.LinkLabel recentLink3;
		private System.Windows.Forms.LinkLabel recentLink4;
		private System.Windows.Forms.Label noRecentLabel;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.Button closeButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool newStencil = false;
		private string filename = "";

		public LaunchPad()
		{
			InitializeComponent();

			// The non-empty recent files fill the links from the top; unused links stay hidden.
			LinkLabel[] links = new LinkLabel[] { recentLink1, recentLink2, recentLink3, recentLink4 };
			int shown = 0;
			for( int i = 0; i < GlobalApplicationSettings.RecentFiles.Length && shown < links.Length; i++ )
			{
				if( GlobalApplicationSettings.RecentFiles[i].Length == 0 )
					continue;

				links[shown].Text = GlobalApplicationSettings.RecentFiles[i];
				links[shown].Tag = GlobalApplicationSettings.RecentFiles[i];
				links[shown].Visible = true;
				shown++;
			}
			noRecentLabel.Visible = ( shown == 0 );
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
			this.newStencilButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.recentLink1 = new System.Windows.Forms.LinkLabel();
			this.recentLink2 = new System.Windows.Forms.LinkLabel();
			this.recentLink3 = new System.Windows.Forms.LinkLabel();
			this.recentLink4 = new System.Windows.Forms.LinkLabel();
			this.noRecentLabel = new System.Windows.Forms.Label();
			this.browseButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(344, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Create a new stencil or open an existing one.";
			// 
			// newStencilButton
			// 
			this.newStencilButton.Location = new System.Drawing.Point(16, 36);
			this.newStencilButton.Name = "newStencilButton";
			this.newStencilButton.Size = new System.Drawing.Size(160, 24);
			this.newStencilButton.TabIndex = 1;
			this.newStencilButton.Text = "&New Stencil";
			this.newStencilButton.Click += new System.EventHandler(this.newStencilButton_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.recentLink1);
			this.groupBox1.Controls.Add(this.recentLink2);
			this.groupBox1.Controls.Add(this.recentLink3);
			this.groupBox1.Controls.Add(this.recentLink4);
			this.groupBox1.Controls.Add(this.noRecentLabel);
			this.groupBox1.Location = new System.Drawing.Point(8, 72);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(344, 116);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Recent Stencils";
			// 
			// recentLink1
			// 
			this.recentLink1.Location = new System.Drawing.Point(8, 20);
			this.recentLink1.Name = "recentLink1";
			this.recentLink1.Size = new System.Drawing.Size(328, 20);
			this.recentLink1.TabIndex = 0;
			this.recentLink1.TabStop = true;
			this.recentLink1.Visible = false;
			this.recentLink1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.recentLink_LinkClicked);
			// 
			// recentLink2
			// 
			this.recentLink2.Location = new System.Drawing.Point(8, 42);
			this.recentLink2.Name = "recentLink2";
			this.recentLink2.Size = new System.Drawing.Size(328, 20);
			this.recentLink2.TabIndex = 1;
			this.recentLink2.TabStop = true;
			this.recentLink2.Visible = false;
			this.recentLink2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.recentLink_LinkClicked);
			// 
			// recentLink3
			// 
			this.recentLink3.Location = new System.Drawing.Point(8, 64);
			this.recentLink3.Name = "recentLink3";
			this.recentLink3.Size = new System.Drawing.Size(328, 20);
			this.recentLink3.TabIndex = 2;
			this.recentLink3.TabStop = true;
			this.recentLink3.Visible = false;
			this.recentLink3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.recentLink_LinkClicked);
			// 
			// recentLink4
			// 
			this.recentLink4.Location = new System.Drawing.Point(8, 86);
			this.recentLink4.Name = "recentLink4";
			this.recentLink4.Size = new System.Drawing.Size(328, 20);
			this.recentLink4.TabIndex = 3;
			this.recentLink4.TabStop = true;
			this.recentLink4.Visible = false;
			this.recentLink4.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.recentLink_LinkClicked);
			// 
			// noRecentLabel
			// 
			this.noRecentLabel.Location = new System.Drawing.Point(8, 20);
			this.noRecentLabel.Name = "noRecentLabel";
			this.noRecentLabel.Size = new System.Drawing.Size(328, 20);
			this.noRecentLabel.TabIndex = 4;
			this.noRecentLabel.Text = "No recent stencils.";
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(16, 200);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(160, 24);
			this.browseButton.TabIndex = 3;
			this.browseButton.Text = "&Open another stencil...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(276, 236);
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 4;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// LaunchPad
			// 
			this.AcceptButton = this.newStencilButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(360, 267);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.newStencilButton);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LaunchPad";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Launch Pad";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// True when the user chose to create a new stencil.
		/// </summary>
		public bool NewStencil
		{
			get { return newStencil; }
		}

		/// <summary>
		/// The recent file chosen; an empty string when the user chose to browse for a stencil.
		/// </summary>
		public string Filename
		{
			get { return filename; }
		}

		private void newStencilButton_Click(object sender, System.EventArgs e)
		{
			this.newStencil = true;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void recentLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			this.filename = (string) ((LinkLabel) sender).Tag;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// The filename stays empty, which tells the caller to show the open dialog.
		/// </summary>
		private void browseButton_Click(object sender, System.EventArgs e)
		{
			this.filename = "";
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
