namespace Belrevo.Lib.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Belrevo.Lib.DataObjects;

	/// <summary>
	/// Settings of the shape tool: which shape, the width of its outline, whether it is filled,
	/// and whether each shape becomes a vector layer of its own.
	/// </summary>
	public class TSShapePlugInControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ComboBox shapeComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown penSizeUpDown;
		private System.Windows.Forms.CheckBox fillCheckBox;
		private System.Windows.Forms.CheckBox layerCheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TSShapePlugInControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The panel starts out showing the global shape settings.
			UpdateToolSettings();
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
			this.shapeComboBox = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.penSizeUpDown = new System.Windows.Forms.NumericUpDown();
			this.fillCheckBox = new System.Windows.Forms.CheckBox();
			this.layerCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.penSizeUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// shapeComboBox
			// 
			this.shapeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.shapeComboBox.DropDownWidth = 120;
			this.shapeComboBox.Items.AddRange(new object[] {
															   "Line",
															   "Square",
															   "Rounded Square",
															   "Rectangle",
															   "Rounded Rectangle",
															   "Circle",
															   "Ellipse"});
			this.shapeComboBox.Location = new System.Drawing.Point(0, 0);
			this.shapeComboBox.Name = "shapeComboBox";
			this.shapeComboBox.Size = new System.Drawing.Size(104, 21);
			this.shapeComboBox.TabIndex = 0;
			this.shapeComboBox.SelectedIndexChanged += new System.EventHandler(this.shapeComboBox_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 34);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(36, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Size:";
			// 
			// penSizeUpDown
			// 
			this.penSizeUpDown.Location = new System.Drawing.Point(36, 32);
			this.penSizeUpDown.Minimum = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			this.penSizeUpDown.Name = "penSizeUpDown";
			this.penSizeUpDown.Size = new System.Drawing.Size(48, 20);
			this.penSizeUpDown.TabIndex = 2;
			this.penSizeUpDown.Value = new System.Decimal(new int[] {
																		1,
																		0,
																		0,
																		0});
			this.penSizeUpDown.ValueChanged += new System.EventHandler(this.penSizeUpDown_ValueChanged);
			// 
			// fillCheckBox
			// 
			this.fillCheckBox.Location = new System.Drawing.Point(0, 60);
			this.fillCheckBox.Name = "fillCheckBox";
			this.fillCheckBox.Size = new System.Drawing.Size(104, 24);
			this.fillCheckBox.TabIndex = 3;
			this.fillCheckBox.Text = "Filled";
			this.fillCheckBox.CheckedChanged += new System.EventHandler(this.fillCheckBox_CheckedChanged);
			// 
			// layerCheckBox
			// 
			this.layerCheckBox.Location = new System.Drawing.Point(0, 88);
			this.layerCheckBox.Name = "layerCheckBox";
			this.layerCheckBox.Size = new System.Drawing.Size(104, 24);
			this.layerCheckBox.TabIndex = 4;
			this.layerCheckBox.Text = "New layer";
			this.layerCheckBox.CheckedChanged += new System.EventHandler(this.layerCheckBox_CheckedChanged);
			// 
			// TSShapePlugInControl
			// 
			this.Controls.Add(this.layerCheckBox);
			this.Controls.Add(this.fillCheckBox);
			this.Controls.Add(this.penSizeUpDown);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.shapeComboBox);
			this.Name = "TSShapePlugInControl";
			this.Size = new System.Drawing.Size(104, 120);
			((System.ComponentModel.ISupportInitialize)(this.penSizeUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		private void shapeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateMe();
		}
		private void penSizeUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateMe();
		}
		private void fillCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateMe();
		}
		private void layerCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateMe();
		}
		#endregion

		/// <summary>
		/// Writes the panel's values to the global shape settings. The list holds the shapes in
		/// the order of DrawingShapeType.
		/// </summary>
		private void UpdateMe()
		{
			if(shapeComboBox.SelectedIndex >= 0)
				GlobalApplicationSettings.DrawingShape = (DrawingShapeType)shapeComboBox.SelectedIndex;
			GlobalApplicationSettings.DrawingShapePenSize = (int)penSizeUpDown.Value;
			GlobalApplicationSettings.DrawingShapeFill = fillCheckBox.Checked;
			GlobalApplicationSettings.DrawingShapeCreateAsLayer = layerCheckBox.Checked;

			// CurrentView is null while the panel is being built.
			if (GlobalApplicationSettings.CurrentView != null)
				GlobalApplicationSettings.CurrentView.Focus();
		}

		/// <summary>
		/// Loads the global shape settings into the panel. A pen size outside 1 to 100 throws.
		/// </summary>
		public void UpdateToolSettings()
		{
			// Each assignment raises its changed event, which writes all four settings back, so
			// every one is read before the first is set.
			DrawingShapeType shape = GlobalApplicationSettings.DrawingShape;
			int penSize = GlobalApplicationSettings.DrawingShapePenSize;
			bool fill = GlobalApplicationSettings.DrawingShapeFill;
			bool asLayer = GlobalApplicationSettings.DrawingShapeCreateAsLayer;

			shapeComboBox.SelectedIndex = (int)shape;
			penSizeUpDown.Value = penSize;
			fillCheckBox.Checked = fill;
			layerCheckBox.Checked = asLayer;
		}
	}
}
