namespace Belrevo.Lib.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Belrevo.Lib.DataObjects;

	/// <summary>
	/// Settings of the pen tool: the width of its stroke.
	/// </summary>
	public class TSPenPlugInControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown penSizeUpDown;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TSPenPlugInControl()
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
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.penSizeUpDown = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.penSizeUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(36, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Size:";
			// 
			// penSizeUpDown
			// 
			this.penSizeUpDown.Location = new System.Drawing.Point(36, 8);
			this.penSizeUpDown.Minimum = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			this.penSizeUpDown.Name = "penSizeUpDown";
			this.penSizeUpDown.Size = new System.Drawing.Size(48, 20);
			this.penSizeUpDown.TabIndex = 1;
			this.penSizeUpDown.Value = new System.Decimal(new int[] {
																		1,
																		0,
																		0,
																		0});
			this.penSizeUpDown.ValueChanged += new System.EventHandler(this.penSizeUpDown_ValueChanged);
			// 
			// TSPenPlugInControl
			// 
			this.Controls.Add(this.penSizeUpDown);
			this.Controls.Add(this.label1);
			this.Name = "TSPenPlugInControl";
			this.Size = new System.Drawing.Size(88, 32);
			((System.ComponentModel.ISupportInitialize)(this.penSizeUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Width of the pen stroke in pixels, 1 to 100; a value outside that range throws.
		/// </summary>
		public int PenSize
		{
			get { return (int)penSizeUpDown.Value; }
			set { penSizeUpDown.Value = value; }
		}

		private void penSizeUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.PenSize = PenSize;

			// CurrentView is null while the panel is being built.
			if (GlobalApplicationSettings.CurrentView != null)
				GlobalApplicationSettings.CurrentView.Focus();
		}
	}
}
