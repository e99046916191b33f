/*
 * Shows a fixed-size evaluation prompt centred on screen, with no title-bar buttons and no taskbar
 * entry. Begin simply closes it, while Start Order opens the order page through the system and
 * then closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Belrevo.UI
{
	/// <summary>
	/// Summary description for EvalDlg.
	/// </summary>
	public class EvalDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.ComponentModel.Container components = null;

		public EvalDlg()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(432, 48);
			this.label1.TabIndex = 0;
			this.label1.Text = "We thank you for your interest in Belrevo Stencil Shop!  When you\'re ready to begin the" +
				" evaluation, just click the \'Begin\' button below.  If you are ready to purchase " +
				"Belrevo, connect to the internet, and click the \'Start Order\' button.  Thanks aga" +
				"in!";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(60, 88);
			this.button1.Name = "button1";
			this.button1.TabIndex = 1;
			this.button1.Text = "Begin";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(148, 88);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(240, 23);
			this.button2.TabIndex = 2;
			this.button2.Text = "Start Order (Internet Connection Required)";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// EvalDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(448, 117);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EvalDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Belrevo Stencil Shop Evaluation";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// No DialogResult is set, so a modal ShowDialog returns Cancel here, just as it does after
		/// Start Order, and callers can't tell the two apart.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			// ShowHelp hands the order page address to the system, parented to the active form;
			// the dialog then closes just as Begin does.
			System.Windows.Forms.Help.ShowHelp(Form.ActiveForm,
				"http://www.stencilstore.example/buynow.aspx");
			Close();
		}

	}
}
