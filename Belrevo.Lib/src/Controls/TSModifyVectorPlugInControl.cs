namespace Belrevo.Lib.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Belrevo.Lib.DataObjects;
	using Belrevo.Lib.Drawing.Layers;

	/// <summary>
	/// Settings of the modify tool on a vector layer: the outline width of the shape, and whether
	/// it is filled and closed. Each change is an undoable edit of the current layer.
	/// </summary>
	public class TSModifyVectorPlugInControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown lineWidthUpDown;
		private System.Windows.Forms.CheckBox filledCheckBox;
		private System.Windows.Forms.CheckBox closedCheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set while the layer's values are loaded into the controls, so that loading them does
		/// not edit the layer.
		/// </summary>
		private bool loading;

		public TSModifyVectorPlugInControl()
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
			this.lineWidthUpDown = new System.Windows.Forms.NumericUpDown();
			this.filledCheckBox = new System.Windows.Forms.CheckBox();
			this.closedCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.lineWidthUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Width:";
			// 
			// lineWidthUpDown
			// 
			this.lineWidthUpDown.Location = new System.Drawing.Point(48, 0);
			this.lineWidthUpDown.Minimum = new System.Decimal(new int[] {
																			1,
																			0,
																			0,
																			0});
			this.lineWidthUpDown.Name = "lineWidthUpDown";
			this.lineWidthUpDown.Size = new System.Drawing.Size(48, 20);
			this.lineWidthUpDown.TabIndex = 1;
			this.lineWidthUpDown.Value = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			this.lineWidthUpDown.ValueChanged += new System.EventHandler(this.lineWidthUpDown_ValueChanged);
			// 
			// filledCheckBox
			// 
			this.filledCheckBox.Location = new System.Drawing.Point(0, 28);
			this.filledCheckBox.Name = "filledCheckBox";
			this.filledCheckBox.Size = new System.Drawing.Size(104, 24);
			this.filledCheckBox.TabIndex = 2;
			this.filledCheckBox.Text = "Filled";
			this.filledCheckBox.CheckedChanged += new System.EventHandler(this.filledCheckBox_CheckedChanged);
			// 
			// closedCheckBox
			// 
			this.closedCheckBox.Location = new System.Drawing.Point(0, 56);
			this.closedCheckBox.Name = "closedCheckBox";
			this.closedCheckBox.Size = new System.Drawing.Size(104, 24);
			this.closedCheckBox.TabIndex = 3;
			this.closedCheckBox.Text = "Closed";
			this.closedCheckBox.CheckedChanged += new System.EventHandler(this.closedCheckBox_CheckedChanged);
			// 
			// TSModifyVectorPlugInControl
			// 
			this.Controls.Add(this.closedCheckBox);
			this.Controls.Add(this.filledCheckBox);
			this.Controls.Add(this.lineWidthUpDown);
			this.Controls.Add(this.label1);
			this.Name = "TSModifyVectorPlugInControl";
			this.Size = new System.Drawing.Size(104, 152);
			this.VisibleChanged += new System.EventHandler(this.TSModifyVectorPlugInControl_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.lineWidthUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// The panel is shown when the modify tool meets a vector layer, and then shows that
		/// layer's values.
		/// </summary>
		private void TSModifyVectorPlugInControl_VisibleChanged(object sender, System.EventArgs e)
		{
			if(Visible) RefreshModifyVector();
		}

		private void lineWidthUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if(loading) return;

			GlobalApplicationSettings.VectorModifyValue = (int)lineWidthUpDown.Value;
			GlobalApplicationSettings.CurrentView.ChangeVectorLineWidth((int)lineWidthUpDown.Value);
			GlobalApplicationSettings.CurrentView.Focus();
		}

		private void filledCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(loading) return;

			GlobalApplicationSettings.CurrentView.FillVector(filledCheckBox.Checked);
			GlobalApplicationSettings.CurrentView.Focus();
		}

		/// <summary>
		/// Opening a shape also takes its fill away, so the panel is loaded again afterwards.
		/// </summary>
		private void closedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(loading) return;

			GlobalApplicationSettings.CurrentView.CloseVector(closedCheckBox.Checked);
			RefreshModifyVector();
			GlobalApplicationSettings.CurrentView.Focus();
		}
		#endregion

		/// <summary>
		/// Loads the line width, fill and closed state of the current layer when it is a vector
		/// layer. A width outside 1 to 100 throws.
		/// </summary>
		public void RefreshModifyVector()
		{
			if(GlobalApplicationSettings.CurrentView == null) return;

			VectorLayer layer = GlobalApplicationSettings.CurrentView.CurrentLayer as VectorLayer;
			if(layer == null) return;

			loading = true;
			lineWidthUpDown.Value = (decimal)layer.Pen.Width;
			filledCheckBox.Checked = layer.Filled;
			closedCheckBox.Checked = layer.Closed;
			loading = false;
		}
	}
}
