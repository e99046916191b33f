/*
 * Wraps one MasterViewControl that fills the window, passing the document and tool changes
 * straight to it. On activation it makes its own view the global current document and view, takes
 * over the shared tool, refreshes the layer panel and rebuilds the view.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;

namespace Belrevo.UI
{
	/// <summary>
	/// The window of one open stencil, an MDI child of the main window. Whichever stencil window
	/// is active holds the current document and view.
	/// </summary>
	public class ProjectDocumentView : System.Windows.Forms.Form
	{
		private MasterViewControl masterViewControl1;
		private System.ComponentModel.Container components = null;

		public ProjectDocumentView()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.masterViewControl1 = new Belrevo.Lib.Controls.MasterViewControl();
			this.SuspendLayout();
			// 
			// masterViewControl1
			// 
			this.masterViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.masterViewControl1.Location = new System.Drawing.Point(0, 0);
			this.masterViewControl1.Name = "masterViewControl1";
			this.masterViewControl1.Size = new System.Drawing.Size(592, 446);
			this.masterViewControl1.TabIndex = 0;
			// 
			// ProjectDocumentView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 446);
			this.Controls.Add(this.masterViewControl1);
			this.Name = "ProjectDocumentView";
			this.Text = "ProjectDocumentView";
			this.ResumeLayout(false);

		}
		#endregion

		public ProjectDocument Document
		{
			// The property has only a setter, so code reads the document back through the view, as
			// OnActivated does.
			set { masterViewControl1.Document = value; }
		}

		public void ProjectDocumentView_ToolTypeChanged(object sender, ToolType tool)
		{
			masterViewControl1.CurrentTool = tool;
		}

		/// <summary>
		/// The active window's stencil becomes the current one, and the layer panels show it.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			GlobalApplicationSettings.CurrentDocument = masterViewControl1.Document;
			GlobalApplicationSettings.CurrentView = masterViewControl1;
			// A tool chosen while another window was active carries over, since the shared tool
			// control is read here.
			masterViewControl1.CurrentTool = GlobalApplicationSettings.ToolControl.CurrentTool;

			GlobalApplicationSettings.LayerControl.RefreshList();
			// This runs after RefreshList, so the current layer is selected in the freshly listed
			// layers.
			GlobalApplicationSettings.LayerControl.SetCurrentLayer(masterViewControl1.CurrentLayer);
			masterViewControl1.Rebuild();
		}
	}
}
