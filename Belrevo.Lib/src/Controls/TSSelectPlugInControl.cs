namespace Belrevo.Lib.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Belrevo.Lib.DataObjects;

	/// <summary>
	/// Settings of the select tool: the shape of the selection.
	/// </summary>
	public class TSSelectPlugInControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ComboBox shapeComboBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TSSelectPlugInControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The panel starts out showing the global select shape.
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
			this.SuspendLayout();
			// 
			// shapeComboBox
			// 
			this.shapeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.shapeComboBox.Items.AddRange(new object[] {
															   "Square",
															   "Rectangle",
															   "Circle",
															   "Ellipse",
															   "Freehand",
															   "Automatic"});
			this.shapeComboBox.Location = new System.Drawing.Point(0, 8);
			this.shapeComboBox.Name = "shapeComboBox";
			this.shapeComboBox.Size = new System.Drawing.Size(104, 21);
			this.shapeComboBox.TabIndex = 0;
			this.shapeComboBox.SelectedIndexChanged += new System.EventHandler(this.shapeComboBox_SelectedIndexChanged);
			// 
			// TSSelectPlugInControl
			// 
			this.Controls.Add(this.shapeComboBox);
			this.Name = "TSSelectPlugInControl";
			this.Size = new System.Drawing.Size(104, 40);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Writes the chosen shape to the global setting; the list holds the shapes in the order
		/// of SelectShapeType. The view's status hint depends on it, so it is shown again.
		/// </summary>
		private void shapeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(shapeComboBox.SelectedIndex < 0) return;

			GlobalApplicationSettings.SelectShape = (SelectShapeType)shapeComboBox.SelectedIndex;

			// CurrentView is null while the panel is being built.
			if (GlobalApplicationSettings.CurrentView != null)
			{
				GlobalApplicationSettings.CurrentView.SetCursor();
				GlobalApplicationSettings.CurrentView.Focus();
			}
		}

		/// <summary>
		/// Loads the global select shape into the panel.
		/// </summary>
		public void UpdateToolSettings()
		{
			shapeComboBox.SelectedIndex = (int)GlobalApplicationSettings.SelectShape;
		}
	}
}
