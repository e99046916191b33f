/*
 * Shows the image from the data object as a stencil preview that sliders and a button can tune.
 * Setting DataObject fits Step1Image to the picture box, builds a SingleColorImage from it with
 * the sliders' current values and shows its output. That one shared instance then takes every
 * change: each handler alters one setting, refreshes the output, displays it and stores it in
 * Step3Image.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Utilities;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// IIWStep3 is the user control that allows generation of stencil.
	/// </summary>
	public class IIWStep3 : UserControl
	{
		#region User Controls
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel imageWorkPanel;
		private System.Windows.Forms.PictureBox pictureBox1;

		private System.Windows.Forms.Button reverseColorsButton;

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TrackBar colorTrackBar;
		private System.Windows.Forms.TrackBar detailTrackBar;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TrackBar edgesTrackBar;
		private System.Windows.Forms.Label label4;
		#endregion

		#region Private Members
		/// <summary>
		/// Only disposed when non-null, and nothing in this control assigns it.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The associated StencilObject
		/// </summary>
		private StencilObject so = null;
		/// <summary>
		/// Reference to SingleColorImage, which is the underlying
		/// algorithm that transforms the original image into 
		/// a stencil image.
		/// </summary>
		private SingleColorImage sci = null;
		#endregion

		#region Constructors

		/// <summary>
		/// Builds only the controls; no stencil exists until DataObject is set.
		/// </summary>
		public IIWStep3()
		{
			InitializeComponent();
		}

		#endregion

		#region Dtors
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}
		#endregion


		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.edgesTrackBar = new System.Windows.Forms.TrackBar();
			this.label4 = new System.Windows.Forms.Label();
			this.detailTrackBar = new System.Windows.Forms.TrackBar();
			this.label3 = new System.Windows.Forms.Label();
			this.colorTrackBar = new System.Windows.Forms.TrackBar();
			this.label2 = new System.Windows.Forms.Label();
			this.reverseColorsButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.imageWorkPanel = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edgesTrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.detailTrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorTrackBar)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.imageWorkPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.edgesTrackBar);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.detailTrackBar);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.colorTrackBar);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.reverseColorsButton);
			this.groupBox1.Location = new System.Drawing.Point(8, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(136, 148);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Tools";
			// 
			// edgesTrackBar
			// 
			this.edgesTrackBar.AutoSize = false;
			this.edgesTrackBar.LargeChange = 1;
			this.edgesTrackBar.Location = new System.Drawing.Point(48, 84);
			this.edgesTrackBar.Maximum = 50;
			this.edgesTrackBar.Name = "edgesTrackBar";
			this.edgesTrackBar.Size = new System.Drawing.Size(80, 25);
			this.edgesTrackBar.TabIndex = 24;
			this.edgesTrackBar.TabStop = false;
			this.edgesTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.edgesTrackBar.Value = 25;
			this.edgesTrackBar.Scroll += new System.EventHandler(this.edgesTrackBar_Scroll);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(39, 16);
			this.label4.TabIndex = 23;
			this.label4.Text = "Edges:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// detailTrackBar
			// 
			this.detailTrackBar.AutoSize = false;
			this.detailTrackBar.LargeChange = 1;
			this.detailTrackBar.Location = new System.Drawing.Point(48, 52);
			this.detailTrackBar.Name = "detailTrackBar";
			this.detailTrackBar.Size = new System.Drawing.Size(80, 25);
			this.detailTrackBar.TabIndex = 22;
			this.detailTrackBar.TabStop = false;
			this.detailTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.detailTrackBar.Value = 5;
			this.detailTrackBar.Scroll += new System.EventHandler(this.detailTrackBar_Scroll);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(38, 16);
			this.label3.TabIndex = 21;
			this.label3.Text = "Detail:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// colorTrackBar
			// 
			this.colorTrackBar.AutoSize = false;
			this.colorTrackBar.LargeChange = 10;
			this.colorTrackBar.Location = new System.Drawing.Point(48, 20);
			this.colorTrackBar.Maximum = 100;
			this.colorTrackBar.Name = "colorTrackBar";
			this.colorTrackBar.Size = new System.Drawing.Size(80, 25);
			this.colorTrackBar.TabIndex = 20;
			this.colorTrackBar.TabStop = false;
			this.colorTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.colorTrackBar.Value = 50;
			this.colorTrackBar.Scroll += new System.EventHandler(this.colorTrackBar_Scroll);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(35, 16);
			this.label2.TabIndex = 19;
			this.label2.Text = "Color:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// reverseColorsButton
			// 
			this.reverseColorsButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.reverseColorsButton.Location = new System.Drawing.Point(8, 120);
			this.reverseColorsButton.Name = "reverseColorsButton";
			this.reverseColorsButton.Size = new System.Drawing.Size(120, 22);
			this.reverseColorsButton.TabIndex = 18;
			this.reverseColorsButton.TabStop = false;
			this.reverseColorsButton.Text = "Reverse Colors";
			this.reverseColorsButton.Click += new System.EventHandler(this.reverseColorsButton_Click);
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
			this.label1.TabIndex = 5;
			this.label1.Text = " Step 3 - Stencilize Image";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.imageWorkPanel);
			this.groupBox2.Location = new System.Drawing.Point(152, 48);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(624, 480);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Image Work Area";
			// 
			// imageWorkPanel
			// 
			this.imageWorkPanel.Controls.Add(this.pictureBox1);
			this.imageWorkPanel.Location = new System.Drawing.Point(8, 24);
			this.imageWorkPanel.Name = "imageWorkPanel";
			this.imageWorkPanel.Size = new System.Drawing.Size(608, 448);
			this.imageWorkPanel.TabIndex = 0;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(608, 448);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// IIWStep3
			// 
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox2);
			this.Name = "IIWStep3";
			this.Size = new System.Drawing.Size(784, 536);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edgesTrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.detailTrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorTrackBar)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.imageWorkPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties

		public StencilObject DataObject
		{
			// Null until a non-null object has been assigned.
			get { return so;}
			set
			{
				// A null value is ignored, so the earlier object and its stencil stay in place.
				if (value == null)
					return;

				// Any new object replaces the previous stencil instance entirely, discarding
				// earlier blur, edge and negative settings.
				so = value;

				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

				// The stencil is built from the image fitted to the box, using the sliders'
				// current values.
				sci = new SingleColorImage(ResizeUtility.FitImage(so.Step1Image, pictureBox1.Width, pictureBox1.Height), 
					Color.White, Color.DarkGray, false, colorTrackBar.Value, detailTrackBar.Value, edgesTrackBar.Value);

				pictureBox1.Image = sci.OutputImage;
				// Every change copies the output into Step3Image, so the data object matches the
				// preview.
				so.Step3Image = sci.OutputImage;

				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}
		#endregion
		#region EventHandlers

		/// <summary>
		/// The handlers rely on DataObject having been set first, because sci is null until then.
		/// </summary>
		private void colorTrackBar_Scroll(object sender, System.EventArgs e)
		{
			// The threshold runs from 0 to 100 and starts at 50.
			sci.Threshold = colorTrackBar.Value;
			// The setting is changed before the refresh, so the refreshed output uses the new
			// threshold.
			sci.RefreshOutputImage();
			pictureBox1.Image = sci.OutputImage;
			so.Step3Image = sci.OutputImage;
		}

		private void detailTrackBar_Scroll(object sender, System.EventArgs e)
		{
			// Unlike the threshold handler, this one shows a wait cursor while the blur is applied
			// and the output refreshed.
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			// Detail runs from 0 to 10, the TrackBar default maximum, and starts at 5.
			sci.ApplyBlur(detailTrackBar.Value);
			sci.RefreshOutputImage();
			pictureBox1.Image = sci.OutputImage;
			so.Step3Image = sci.OutputImage;
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		private void edgesTrackBar_Scroll(object sender, System.EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			// Edge strength runs from 0 to 50 and starts at 25.
			sci.ApplyEdgeFilter(edgesTrackBar.Value);
			// The value comes straight from the slider, so 0 is passed through as is.
			sci.RefreshOutputImage();
			pictureBox1.Image = sci.OutputImage;
			so.Step3Image = sci.OutputImage;
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		private void reverseColorsButton_Click(object sender, System.EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			// Each click toggles, so two clicks restore the original colours.
			sci.Negative = !sci.Negative;
			// The output is refreshed after the toggle, so the preview and Step3Image show the new
			// colour state.
			sci.RefreshOutputImage();
			pictureBox1.Image = sci.OutputImage;
			so.Step3Image = sci.OutputImage;
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}
		#endregion
	}
}
