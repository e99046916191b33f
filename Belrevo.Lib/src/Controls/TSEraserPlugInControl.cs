/*
 * Eraser options panel: a pair of radio buttons picks a circle or square head and a numeric box
 * sets the size, which starts at 8 and cannot go below 1. Any change to these controls, or leaving
 * the size box, writes both values to GlobalApplicationSettings.EraserHeadType and EraserHeadSize
 * and gives focus back to the current view. UpdateToolSettings works the other way, loading the
 * stored values into the controls.
 */
namespace Belrevo.Lib.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Belrevo.Lib.DataObjects;
	using Belrevo.Lib.Drawing;
	using Belrevo.Lib.Drawing.Layers;
	using Belrevo.Lib.DialogBoxes;
	
	///<summary>
	/// Summary description for TSEraserPlugInControl.
	/// </summary>
	public class TSEraserPlugInControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.RadioButton circleRadioButton;
		private System.Windows.Forms.RadioButton squareRadioButton;
		private System.Windows.Forms.NumericUpDown toolSizeUpDown;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TSEraserPlugInControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs once the controls exist, so the designer defaults (circle, size 8) are stored
			// globally as soon as the panel is built, replacing whatever was stored before.
			UpdateMe();
			// Leaving the size box also stores the settings, so the size is saved when focus moves
			// away, not only when ValueChanged fires.
			toolSizeUpDown.Leave += new EventHandler(toolSizeUpDown_Leave);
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
		private void InitializeComponent() {
		    this.circleRadioButton = new System.Windows.Forms.RadioButton();
		    this.squareRadioButton = new System.Windows.Forms.RadioButton();
		    this.toolSizeUpDown = new System.Windows.Forms.NumericUpDown();
		    this.label2 = new System.Windows.Forms.Label();
		    ((System.ComponentModel.ISupportInitialize)(this.toolSizeUpDown)).BeginInit();
		    this.SuspendLayout();
		    //
		    // circleRadioButton
		    //
		    this.circleRadioButton.Checked = true;
		    this.circleRadioButton.Location = new System.Drawing.Point(8, 8);
		    this.circleRadioButton.Name = "circleRadioButton";
		    this.circleRadioButton.TabIndex = 0;
		    this.circleRadioButton.TabStop = true;
		    this.circleRadioButton.Text = "Circle";
		    this.circleRadioButton.CheckedChanged += new System.EventHandler(this.circleRadioButton_CheckedChanged);
		    //
		    // squareRadioButton
		    //
		    this.squareRadioButton.Location = new System.Drawing.Point(8, 32);
		    this.squareRadioButton.Name = "squareRadioButton";
		    this.squareRadioButton.TabIndex = 1;
		    this.squareRadioButton.Text = "Square";
		    this.squareRadioButton.CheckedChanged += new System.EventHandler(this.squareRadioButton_CheckedChanged);
		    //
		    // toolSizeUpDown
		    //
		    this.toolSizeUpDown.Location = new System.Drawing.Point(40, 64);
		    this.toolSizeUpDown.Minimum = new System.Decimal(new int[] {
		                                                               1,
		                                                               0,
		                                                               0,
		                                                               0});
		    this.toolSizeUpDown.Name = "toolSizeUpDown";
		    this.toolSizeUpDown.Size = new System.Drawing.Size(40, 20);
		    this.toolSizeUpDown.TabIndex = 13;
		    this.toolSizeUpDown.Value = new System.Decimal(new int[] {
		                                                              8,
		                                                              0,
		                                                              0,
		                                                              0});
		    this.toolSizeUpDown.ValueChanged += new System.EventHandler(this.toolSizeUpDown_ValueChanged);
		    //
		    // label2
		    //
		    this.label2.Location = new System.Drawing.Point(8, 66);
		    this.label2.Name = "label2";
		    this.label2.Size = new System.Drawing.Size(32, 16);
		    this.label2.TabIndex = 12;
		    this.label2.Text = "Size:";
		    //
		    // TSEraserPlugInControl
		    //
		    this.Controls.Add(this.toolSizeUpDown);
		    this.Controls.Add(this.label2);
		    this.Controls.Add(this.squareRadioButton);
		    this.Controls.Add(this.circleRadioButton);
		    this.Name = "TSEraserPlugInControl";
		    this.Size = new System.Drawing.Size(88, 184);
		    ((System.ComponentModel.ISupportInitialize)(this.toolSizeUpDown)).EndInit();
		    this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 0 means circle and 1 means square. The getter returns 1 whenever circle is unchecked. A
		/// set value other than 0 or 1 unchecks both buttons, so setting 2 reads back as 1. Each
		/// Checked change raises CheckedChanged, which calls UpdateMe.
		/// </summary>
		public int HeadType
		{
			get
			{return circleRadioButton.Checked ? 0 : 1;}
			set
			{circleRadioButton.Checked = value == 0;
			 squareRadioButton.Checked = value == 1;}
		}

		/// <summary>
		/// The getter casts the decimal to int. The setter throws ArgumentOutOfRangeException
		/// outside Minimum 1 and the NumericUpDown default Maximum of 100, so a stored size of 0 or
		/// 150 throws.
		/// </summary>
		public int ToolSize
		{
			get {return (int)toolSizeUpDown.Value;}
			set {toolSizeUpDown.Value = value;}
		}

		#region Event Handlers
		private void circleRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateMe();
		}
		private void squareRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateMe();
		}
		private void toolSizeUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateMe();
		}
		#endregion



		/// <summary>
		/// Stores both values on every call, so a change to one control also stores the other
		/// control's current value again. The view then takes focus back so keyboard input returns
		/// to the canvas.
		/// </summary>
		private void UpdateMe()
		{

			GlobalApplicationSettings.EraserHeadType = HeadType;
			GlobalApplicationSettings.EraserHeadSize = ToolSize;

			if (GlobalApplicationSettings.CurrentView != null)
				GlobalApplicationSettings.CurrentView.Focus();
		}

		private void toolSizeUpDown_Leave(object sender, EventArgs e)
		{
			UpdateMe();
		}

		public void UpdateToolSettings()
		{
			// Both are read first: setting either control stores both controls' values again.
			int headType = GlobalApplicationSettings.EraserHeadType;
			int headSize = GlobalApplicationSettings.EraserHeadSize;
			HeadType = headType;
			// This raises ValueChanged, and so UpdateMe, only if the size differs from what the
			// box already shows.
			ToolSize = headSize;
		}
	}
}
