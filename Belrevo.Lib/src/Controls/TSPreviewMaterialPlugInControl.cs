namespace Belrevo.Lib.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Belrevo.Lib.DataObjects;

	/// <summary>
	/// Settings of the Preview tool. Choosing the tool shows the current stencil as it will look
	/// (Normal: merged over the background material, its colours in their mapped materials) or
	/// as a cut sheet whose loose pieces are marked (Fallout). The swatches choose the colour map
	/// and the background material, and "Back to Editing" ends the preview and returns to the
	/// tool used before. Leaving the tool in any other way ends the preview too.
	/// </summary>
	public class TSPreviewMaterialPlugInControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.RadioButton normalRadioButton;
		private System.Windows.Forms.RadioButton falloutRadioButton;
		private MaterialsControl materialsControl1;
		private System.Windows.Forms.Button editButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The view this control put into preview mode, or null when it shows none.
		/// </summary>
		private MasterViewControl previewView = null;

		public TSPreviewMaterialPlugInControl()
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
		private void InitializeComponent() {
			this.normalRadioButton = new System.Windows.Forms.RadioButton();
			this.falloutRadioButton = new System.Windows.Forms.RadioButton();
			this.materialsControl1 = new Belrevo.Lib.Controls.MaterialsControl();
			this.editButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// normalRadioButton
			//
			this.normalRadioButton.Checked = true;
			this.normalRadioButton.Location = new System.Drawing.Point(8, 0);
			this.normalRadioButton.Name = "normalRadioButton";
			this.normalRadioButton.Size = new System.Drawing.Size(104, 18);
			this.normalRadioButton.TabIndex = 0;
			this.normalRadioButton.TabStop = true;
			this.normalRadioButton.Text = "Normal";
			this.normalRadioButton.Click += new System.EventHandler(this.normalRadioButton_Click);
			//
			// falloutRadioButton
			//
			this.falloutRadioButton.Location = new System.Drawing.Point(8, 18);
			this.falloutRadioButton.Name = "falloutRadioButton";
			this.falloutRadioButton.Size = new System.Drawing.Size(104, 18);
			this.falloutRadioButton.TabIndex = 1;
			this.falloutRadioButton.Text = "Fallout";
			this.falloutRadioButton.Click += new System.EventHandler(this.falloutRadioButton_Click);
			//
			// materialsControl1
			//
			this.materialsControl1.Location = new System.Drawing.Point(0, 32);
			this.materialsControl1.Name = "materialsControl1";
			this.materialsControl1.Size = new System.Drawing.Size(120, 68);
			this.materialsControl1.TabIndex = 2;
			this.materialsControl1.TabStop = false;
			//
			// editButton
			//
			this.editButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.editButton.Location = new System.Drawing.Point(8, 102);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(104, 24);
			this.editButton.TabIndex = 3;
			this.editButton.TabStop = false;
			this.editButton.Text = "Back to Editing";
			this.editButton.Click += new System.EventHandler(this.editButton_Click);
			//
			// TSPreviewMaterialPlugInControl
			//
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.materialsControl1);
			this.Controls.Add(this.falloutRadioButton);
			this.Controls.Add(this.normalRadioButton);
			this.Name = "TSPreviewMaterialPlugInControl";
			this.Size = new System.Drawing.Size(120, 128);
			this.VisibleChanged += new System.EventHandler(this.TSPreviewMaterialPlugInControl_VisibleChanged);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// The tool settings panel shows this control exactly while the Preview tool is chosen:
		/// showing it starts the preview, hiding it (whatever changed the tool) ends it.
		/// </summary>
		private void TSPreviewMaterialPlugInControl_VisibleChanged(object sender, System.EventArgs e)
		{
			if(Visible)
			{
				// The material folder is read after the main window builds this control, so the
				// pickers take the list now, with any material added since.
				materialsControl1.LoadMaterialList();
				StartPreview();
			}
			else
				EndPreview();
		}

		private void normalRadioButton_Click(object sender, System.EventArgs e)
		{
			StartPreview();
		}

		private void falloutRadioButton_Click(object sender, System.EventArgs e)
		{
			StartPreview();
		}

		/// <summary>
		/// Ends the preview and returns to the tool chosen before the Preview tool.
		/// </summary>
		private void editButton_Click(object sender, System.EventArgs e)
		{
			if(GlobalApplicationSettings.CurrentDocument == null)
				return;

			// The preview is ended first: it disables the tool buttons, and the tool control
			// ignores a tool whose button is disabled.
			EndPreview();
			GlobalApplicationSettings.ToolControl.CurrentTool = GlobalApplicationSettings.ToolControl.LastTool;
			GlobalApplicationSettings.CurrentView.Focus();
		}
		#endregion

		/// <summary>
		/// Shows the chosen preview in the current view. A preview still shown in another view
		/// (another stencil window was activated meanwhile) is ended first, so one view at most is
		/// in preview mode.
		/// </summary>
		private void StartPreview()
		{
			if(GlobalApplicationSettings.CurrentDocument == null)
				return;

			if(previewView != GlobalApplicationSettings.CurrentView)
				EndPreview();
			previewView = GlobalApplicationSettings.CurrentView;

			// The swatch follows the stencil when it has a background material of its own.
			if(GlobalApplicationSettings.CurrentDocument.BgMaterialBrush != null)
				materialsControl1.RefreshBgMaterialImg();

			if(falloutRadioButton.Checked)
				previewView.FalloutPreview(true);
			else
				previewView.Preview(true);

			previewView.Focus();
		}

		/// <summary>
		/// Turns off the preview this control started, which gives the tool buttons and the layer
		/// panels back. If that view has been closed meanwhile, the current view gives them back.
		/// With no stencil open nothing is changed: the tools stay disabled.
		/// </summary>
		private void EndPreview()
		{
			if(previewView == null)
				return;

			MasterViewControl view = previewView;
			previewView = null;

			if(GlobalApplicationSettings.CurrentDocument == null)
				return;

			if(view.IsDisposed)
				view = GlobalApplicationSettings.CurrentView;
			view.Preview(false);
		}
	}
}
