using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Belrevo.Lib.Drawing;

namespace Belrevo.Lib.Controls.Materials
{
	/// <summary>
	/// Summary description for ColorLinkListControl.
	/// </summary>
	public partial class ColorLinkListControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel defaultPanel;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel listPanel;
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.Label label2;
		private ColorLinkControl colorLinkControl1;	// The Default link control


		// Private member variables
		private ColorMaterialMapCollection materialColorMap;
		private System.ComponentModel.Container components;
		private Point panelOffset = new Point(0,0);
		private Size listSize = new Size(0,0);
		/// <summary>
		/// -1 means the default mapping row (colorLinkControl1) is selected, not that nothing is
		/// selected.
		/// </summary>
		private int selectedIndex = -1;
		private ColorLinkControl selectedLinkControl=null;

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
			this.defaultPanel = new System.Windows.Forms.Panel();
			this.colorLinkControl1 = new Belrevo.Lib.Controls.Materials.ColorLinkControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.listPanel = new System.Windows.Forms.Panel();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.defaultPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.listPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Default Mapping";
			// 
			// defaultPanel
			// 
			this.defaultPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.defaultPanel.Controls.Add(this.colorLinkControl1);
			this.defaultPanel.Location = new System.Drawing.Point(0, 16);
			this.defaultPanel.Name = "defaultPanel";
			this.defaultPanel.Size = new System.Drawing.Size(312, 64);
			this.defaultPanel.TabIndex = 1;
			// 
			// colorLinkControl1
			// 
			this.colorLinkControl1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.colorLinkControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.colorLinkControl1.Location = new System.Drawing.Point(0, 0);
			this.colorLinkControl1.Name = "colorLinkControl1";
			this.colorLinkControl1.Size = new System.Drawing.Size(310, 62);
			this.colorLinkControl1.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.defaultPanel);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(325, 104);
			this.panel1.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 88);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Color Mappings";
			// 
			// listPanel
			// 
			this.listPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.listPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listPanel.Controls.Add(this.vScrollBar1);
			this.listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listPanel.Location = new System.Drawing.Point(0, 104);
			this.listPanel.Name = "listPanel";
			this.listPanel.Size = new System.Drawing.Size(325, 112);
			this.listPanel.TabIndex = 3;
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScrollBar1.Location = new System.Drawing.Point(306, 0);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.Size = new System.Drawing.Size(17, 110);
			this.vScrollBar1.TabIndex = 0;
			this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
			// 
			// ColorLinkListControl
			// 
			this.Controls.Add(this.listPanel);
			this.Controls.Add(this.panel1);
			this.Name = "ColorLinkListControl";
			this.Size = new System.Drawing.Size(325, 216);
			this.defaultPanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.listPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		#region Properties
		/// <summary>
		/// Gets or sets the Material Color Map that 
		/// this control is linked to. Setting it links the 
		/// control to the map and updates all the controls.
		/// </summary>
		public ColorMaterialMapCollection MaterialColorMap
		{
			get{return materialColorMap;}
			set
			{
				this.materialColorMap = value;	// Link to it
				this.UpdateControls();	// Ok, do the bindings, 
										// and update all the controls
			}
		}
		public ColorLinkControl SelectedLinkControl
		{
			get{return selectedLinkControl;}
		}
		/// <summary>
		/// SelectedIndex. Get or set the index of the linking controls. 
		/// If a -1 is set, it refers to the default linking control
		/// </summary>
		public int SelectedIndex
		{
			get{return selectedIndex;}
			set
			{
				selectedIndex = value;	// Set current item to selected
				// The default row is highlighted only when value is -1.
				this.colorLinkControl1.Select((value==-1)); // Hilite this one

				// A value that matches no row leaves selectedLinkControl pointing at the previous
				// control, while every row is shown as unselected.
				if(value==-1)	// Set default item
					selectedLinkControl = this.colorLinkControl1;

				// j counts only ColorLinkControl children. listPanel also holds the scrollbar, so
				// j, not i, is the selection index.
				int j = 0;
				for(int i=0;i<this.listPanel.Controls.Count;i++) // Process linking controls
				{
					if(!(this.listPanel.Controls[i] is ColorLinkControl))
						continue;
					
					ColorLinkControl clc = (ColorLinkControl)this.listPanel.Controls[i];
					clc.Select((j==value));	// Hilite only this one if its selected

					// Set this control as the selected control 
					// if this is the one
					if(value==j)
						selectedLinkControl = clc;
					j++; // Increment the controls processed variable
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// This method is called by a parent class
		/// to refresh the children, after a new material has been 
		/// set (via calling SelectedLinkControl.SetMaterial(mat);)
		/// </summary>
		public void RefreshChildren()
		{
			// This stays null until SelectedIndex has been set at least once.
			if(this.SelectedLinkControl==null)
				return;

			// If nothing was selected, its assumed the default
			// material was selected
			if(this.selectedIndex==-1)	
			{
				// A change to the default mapping affects every row that falls back to it, so all
				// rows are redrawn, not just the selected one.
				this.colorLinkControl1.UpdateControls();

				// Now process linking controls	
				for(int i=0;i<this.listPanel.Controls.Count;i++) 
				{
					if(!(this.listPanel.Controls[i] is ColorLinkControl))
						continue;
					ColorLinkControl clc = (ColorLinkControl)this.listPanel.Controls[i];
					clc.UpdateControls();
				}
			}
			else // update only the selected child
				this.SelectedLinkControl.UpdateControls();
		}
		#endregion

		#region Events and Delegates

		/// <summary>Method Click_ColorLinkHandler. This method
		/// is a callback specified in each ColorLinkControl's
		/// creation, that allows the selected index to be changed</summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Click_ColorLinkHandler(object sender, System.EventArgs e)
		{
			// First check if this is the default linkcontrol
			// control that sent the signal
			if(this.colorLinkControl1 == sender)
			{
				// Only the default row needs RefreshChildren here. A list row is redrawn by
				// SetMaterial itself.
				SelectedIndex = -1;	// Set default item
				RefreshChildren();
				return;
			}

			int j = 0;
			for(int i=0;i<this.listPanel.Controls.Count;i++) // Process linking controls
			{
				if(!(this.listPanel.Controls[i] is ColorLinkControl))
					continue;
					
				ColorLinkControl clc = (ColorLinkControl)this.listPanel.Controls[i];
				if(clc==sender)	
				{
					// The index is the row's position among ColorLinkControl children, the same
					// count that SelectedIndex uses.
					SelectedIndex = j; // Set selected
					break;
				}
				j++;
			}
		}
		#endregion // end of Events and Delegates

	}
}
