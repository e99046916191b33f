using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Materials;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Controls.Materials
{
	/// <summary>
	/// Summary description for ColorLinkControl.
	/// This is the base control for the ColorLinkListControl
	/// </summary>
	public class ColorLinkControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel colorPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel materialPanel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox stretchedCheckBox;
		private System.Windows.Forms.CheckBox rotate90CheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// The following three variables are backing members for 
		// various member properties
		private ColorMaterialMapItem defaultItem=null;
		private ColorMaterialMapItem mapItem = null;
		private Bitmap nullImage = null;

		/// <summary>
		/// Default constructor. This is the required constructor
		/// in order to use the designer IDE.
		/// </summary>
		public ColorLinkControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Wire up the needed event handlers
			colorPanel.Click += new EventHandler(this.colorPanel_Click);
			materialPanel.Click += new EventHandler(this.materialPanel_Click);
			stretchedCheckBox.Click += new EventHandler(this.stretchedCheckBox_Click);
			rotate90CheckBox.Click += new EventHandler(this.rotate90CheckBox_Click);
			
			// Create the "Empty" image thats used when a material is 
			// undefined.
			nullImage = new Bitmap(materialPanel.Width, materialPanel.Height);
			Graphics g = Graphics.FromImage(nullImage);
			g.Clear(Color.White);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			Pen pen = new Pen(Color.FromArgb(128,128,128), 4);
			// The lines start at -2 so that the 4-pixel anti-aliased pen fully covers the corners
			// of the X.
			g.DrawLine(pen, -2, -2, materialPanel.Width, materialPanel.Height);
			g.DrawLine(pen, -2, materialPanel.Height, materialPanel.Width, -2);
			g.Dispose();
			pen.Dispose();

		}
		public ColorLinkControl(ColorMaterialMapItem mapItem, ColorMaterialMapItem defaultItem )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Wire up the needed event handlers
			colorPanel.Click += new EventHandler(this.colorPanel_Click);
			materialPanel.Click += new EventHandler(this.materialPanel_Click);
			stretchedCheckBox.Click += new EventHandler(this.stretchedCheckBox_Click);
			rotate90CheckBox.Click += new EventHandler(this.rotate90CheckBox_Click);
			
			// Save off the provided objects
			this.mapItem = mapItem;
			this.defaultItem = defaultItem;

			// Create the "Empty" (null) image thats used when a material is 
			// undefined.
			nullImage = new Bitmap(materialPanel.Width, materialPanel.Height);

			// Build a "NULL" image, which is just an X over a background 
			// of the parent window color (white) 
			Graphics g = Graphics.FromImage(nullImage);
			g.Clear(Color.White);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			Pen pen = new Pen(Color.FromArgb(128,128,128), 4);
			g.DrawLine(pen, -2, -2, materialPanel.Width, materialPanel.Height);
			g.DrawLine(pen, -2, materialPanel.Height, materialPanel.Width, -2);
			g.Dispose();
			pen.Dispose();

			// This constructor reads mapItem.Material straight away, so mapItem must not be null.
			if(mapItem.Material!=null)
			{
				// Setting Checked raises CheckedChanged, but the handlers return early because
				// these flags already match the material, so no new variant is built here.
				this.rotate90CheckBox.Checked = mapItem.Material.Rotated;
				this.stretchedCheckBox.Checked = mapItem.Material.Stretched;
			}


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
			// Disposed whatever the value of disposing, because both panels can be showing this
			// one bitmap and nothing else owns it.
			nullImage.Dispose();
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.colorPanel = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.materialPanel = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.stretchedCheckBox = new System.Windows.Forms.CheckBox();
			this.rotate90CheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// colorPanel
			// 
			this.colorPanel.BackColor = System.Drawing.Color.White;
			this.colorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorPanel.Location = new System.Drawing.Point(8, 8);
			this.colorPanel.Name = "colorPanel";
			this.colorPanel.Size = new System.Drawing.Size(44, 16);
			this.colorPanel.TabIndex = 11;
			this.colorPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.colorPanel_Paint);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(56, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 12;
			this.label1.Text = "Maps To ->";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.label1.Click += new System.EventHandler(this.label1_Click);
			// 
			// materialPanel
			// 
			this.materialPanel.BackColor = System.Drawing.Color.White;
			this.materialPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.materialPanel.Location = new System.Drawing.Point(128, 8);
			this.materialPanel.Name = "materialPanel";
			this.materialPanel.Size = new System.Drawing.Size(44, 16);
			this.materialPanel.TabIndex = 13;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(184, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 40);
			this.label2.TabIndex = 14;
			this.label2.Text = "(Default)";
			this.label2.Click += new System.EventHandler(this.label2_Click);
			// 
			// stretchedCheckBox
			// 
			this.stretchedCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.stretchedCheckBox.Location = new System.Drawing.Point(8, 32);
			this.stretchedCheckBox.Name = "stretchedCheckBox";
			this.stretchedCheckBox.Size = new System.Drawing.Size(72, 24);
			this.stretchedCheckBox.TabIndex = 15;
			this.stretchedCheckBox.Text = "Stretched";
			this.stretchedCheckBox.CheckedChanged += new System.EventHandler(this.stretchedCheckBox_CheckedChanged);
			// 
			// rotate90CheckBox
			// 
			this.rotate90CheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.rotate90CheckBox.Location = new System.Drawing.Point(104, 32);
			this.rotate90CheckBox.Name = "rotate90CheckBox";
			this.rotate90CheckBox.Size = new System.Drawing.Size(72, 24);
			this.rotate90CheckBox.TabIndex = 16;
			this.rotate90CheckBox.Text = "Rotate 90";
			this.rotate90CheckBox.CheckedChanged += new System.EventHandler(this.rotate90CheckBox_CheckedChanged);
			// 
			// ColorLinkControl
			// 
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.rotate90CheckBox);
			this.Controls.Add(this.stretchedCheckBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.materialPanel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.colorPanel);
			this.Name = "ColorLinkControl";
			this.Size = new System.Drawing.Size(296, 64);
			this.Load += new System.EventHandler(this.ColorLinkControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Methods
		/// <summary>
		/// This method will update the current material and will 
		/// also update the document to include the updated material. 
		/// This occurs when a user changes the Rotate90 or Stretched 
		/// flag.
		/// </summary>
		public void UpdateMaterial()
		{
			if(mapItem.Material!=null)
			{

				// The id combines the material name with the current checkbox states. An existing
				// variant in the document library is reused, so every color that uses the same
				// name and flags shares a single MaterialItem.
				string matId = MaterialItem.BuildTestId(mapItem.Material.Name, this.rotate90CheckBox.Checked, 
					this.stretchedCheckBox.Checked);		

				// Now check if this material exists, if so use the
				// existing one, otherwise make a new one
				if(GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Contains(matId))
				{
					// Set the map item to the current document one
					mapItem.Material = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[matId];

				}
				else
				{
					// The material does not exist, so we need to create 
					// it and add it to the document library

					string baseMatId = MaterialItem.BuildTestId(mapItem.Material.Name, false, false);		
					// The new variant is always copied from the plain (unrotated, unstretched)
					// entry, even when the current material is itself a variant, so the flags
					// never stack.
					MaterialItem baseMat = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[baseMatId];

					// Stretch or not
					if(this.stretchedCheckBox.Checked)
						mapItem.Material = baseMat.Copy(rotate90CheckBox.Checked, 
							GlobalApplicationSettings.CurrentDocument.Width,
							GlobalApplicationSettings.CurrentDocument.Height);
					else
						mapItem.Material = baseMat.Copy(this.rotate90CheckBox.Checked);

					// Now add the material to the library
					GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Add(mapItem.Material);
				}

			}
			// Update the controls to reflect the new mat
			UpdateControls();
		}


		/// <summary>
		/// Method SetMaterials. This method is used to change 
		/// the material in the selected color link control.
		/// </summary>
		/// <param name="material"></param>
		public void SetMaterial(MaterialItem material)
		{
			if(material != null)
			{
				// The newly picked material takes on the rotate and stretch flags that are
				// currently checked on this row, rather than its own.
				string matId = MaterialItem.BuildTestId(material.Name, rotate90CheckBox.Checked, 
					stretchedCheckBox.Checked);		

				// Now check if this material exists, if so use the
				// existing one, otherwise make a new one
				if(GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Contains(matId))
				{
					// Set the map item to the current document one
					mapItem.Material = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[matId];

				}
				else
				{
					// The material does not exist, so we need to create 
					// it and add it to the document library

					string baseMatId = MaterialItem.BuildTestId(material.Name, false, false);		
					MaterialItem baseMat = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[baseMatId];

					// Stretched or not
					if(this.stretchedCheckBox.Checked)
						mapItem.Material = baseMat.Copy(rotate90CheckBox.Checked, 
							GlobalApplicationSettings.CurrentDocument.Width,
							GlobalApplicationSettings.CurrentDocument.Height);
					else
						mapItem.Material = baseMat.Copy(this.rotate90CheckBox.Checked);

					// Now add the material to the library
					GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Add(mapItem.Material);
				}

			}
			UpdateControls();	// Make sure the controls are updated
		}
		/// <summary>
		/// Method SetMapItem. Call this method to load a map item, thus
		/// providing the link with a starting state.
		/// </summary>
		/// <param name="mapItem">A ColorMaterialMapItem object to load control with</param>
		public void SetMapItem(ColorMaterialMapItem mapItem)
		{
			// No null check is done before mapItem.Material is read, so a null mapItem cannot be
			// passed here. UpdateControls only guards against a null mapItem that was never set.
			this.mapItem = mapItem;   // Set the current map item

			// Update according to the material
			if(this.mapItem.Material!=null)
			{
				
				string matId = MaterialItem.BuildTestId(this.mapItem.Material.Name, 
					this.mapItem.Material.Rotated, this.mapItem.Material.Stretched);

				// If this material exists in the document library,
				// use the existing one
				if(GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Contains(matId))
				{
					// Set the map item to the current document one
					this.mapItem.Material = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[matId];
				}
				else
				{
					// The material is not in the document library, so
					// just reflect its flags in the checkboxes

					this.stretchedCheckBox.Checked = this.mapItem.Material.Stretched;
					// Setting Checked raises CheckedChanged. The handlers compare against these
					// same flags and return early, so no library entry is created.
					this.rotate90CheckBox.Checked = this.mapItem.Material.Rotated;

				}
			}
			UpdateControls(); // Update the controls according to the values
							  // in the param
		}
		#endregion // end of Public Methods

		#region Events & Delegates

		/// <summary>
		/// An interesting Windows Event captured in this 
		/// case. The Load event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ColorLinkControl_Load(object sender, System.EventArgs e)
		{
			UpdateControls();
		}
		/// <summary>
		/// Method UpdateControls. Call this method when 
		/// the controls need to be updated to match the mapitem
		/// </summary>
		public void UpdateControls()
		{
			if(mapItem==null) // Handles a null map item
			{
				this.colorPanel.BackgroundImage = this.nullImage;
				this.materialPanel.BackgroundImage = this.nullImage;
				// Clearing the boxes still raises CheckedChanged, but those handlers return at the
				// null mapItem test.
				this.rotate90CheckBox.Checked = false;
				this.stretchedCheckBox.Checked = false;
				this.rotate90CheckBox.Enabled = false;
				this.stretchedCheckBox.Enabled = false;
				return;
			}

			// Simple enough, just set the color panel and set the other controls
			// to reflect the color map values
			colorPanel.BackgroundImage = null;
			colorPanel.BackColor = mapItem.Color;

			if(mapItem.Material!=null)  // Update according to the material
			{
				this.materialPanel.BackgroundImage = mapItem.Material.ThumbImg;
				this.label2.Text = mapItem.Material.Name;
				// These writes raise CheckedChanged, but the flags equal the material's, so the
				// handlers do nothing.
				this.rotate90CheckBox.Checked = mapItem.Material.Rotated;
				this.stretchedCheckBox.Checked = mapItem.Material.Stretched;
				this.rotate90CheckBox.Enabled = true;
				this.stretchedCheckBox.Enabled = true;
			}
			else   // Material is empty (use the default material)
			{
				// With no material of its own, the row shows the default mapping's thumbnail. If
				// there is no default material either, it shows the X placeholder.
				if(defaultItem==null || defaultItem.Material==null)
					this.materialPanel.BackgroundImage = this.nullImage;
				else
					this.materialPanel.BackgroundImage = defaultItem.Material.ThumbImg;
				// The flags are disabled because there is no material of this row's own to make a
				// variant from.
				this.rotate90CheckBox.Enabled = false;
				this.stretchedCheckBox.Enabled = false;
			}
		}
		
		/// <summary>
		/// Method Select. Call this method to
		/// hilite the selected color link control
		/// </summary>
		/// <param name="select"></param>
		public void Select(bool select)
		{
			if(select)
			{
				// Run through all the controls and set their properties
				// to be in a hilighted like MS Office
				foreach(Control c in Controls)
				{
					// Panels are skipped so that the color swatch and the thumbnail keep their own
					// backgrounds while the row is highlighted.
					if(c is Panel) continue; // Dont do the panels
					c.ForeColor = SystemColors.HighlightText;
					c.BackColor = SystemColors.Highlight;
				}
				this.BackColor = SystemColors.Highlight;

			}
			else
			{
				// Run through all the controls and set their properties
				// to be back to what they were initially
				foreach(Control c in Controls)
				{
					if(c is Panel) continue; // Dont do the panels
					c.ForeColor = SystemColors.ControlText;
					c.BackColor = SystemColors.ControlLightLight;
				}
				this.BackColor = SystemColors.ControlLightLight;
			}
			this.Refresh();
		}
		private void colorPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
			// Clicks on any child are raised as this control's Click, so the parent's selection
			// handler sees the whole row as clicked.
			this.OnClick(new EventArgs());	// Trigger a click event for this class
											// which the parent will catch
		}

		private void label2_Click(object sender, System.EventArgs e)
		{
			this.OnClick(new EventArgs());	// Trigger a click event for this class
											// which the parent will catch
		}

	
		/// <summary>
		/// This event checks if the stretched checkbox 
		/// corresponds to the current material, and if not 
		/// it updates the material
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void stretchedCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The guard matters: UpdateMaterial calls UpdateControls, which writes the material's
			// flags back into the checkboxes and raises this event again. Once the flags match,
			// the event stops here instead of recursing.
			if(mapItem==null || mapItem.Material==null || 
				mapItem.Material.Stretched == this.stretchedCheckBox.Checked) return;
			this.UpdateMaterial();
		}
		/// <summary>
		/// This method checks if the rotate90 checkbox 
		/// corresponds to the current material, and if not 
		/// it updates the material
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void rotate90CheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(mapItem==null || mapItem.Material==null || 
				mapItem.Material.Rotated==this.rotate90CheckBox.Checked) return;
			this.UpdateMaterial();
		}
	
		private void colorPanel_Click(object sender, System.EventArgs e)
		{
			this.OnClick(new EventArgs());	// Trigger a click event for this class
											// which the parent will catch
		}

		private void materialPanel_Click(object sender, System.EventArgs e)
		{
			this.OnClick(new EventArgs());	// Trigger a click event for this class
											// which the parent will catch
		}

		/// <summary>
		/// Clicking a checkbox also selects the row, in addition to toggling its flag.
		/// </summary>
		private void stretchedCheckBox_Click(object sender, System.EventArgs e)
		{
			this.OnClick(new EventArgs());	// Trigger a click event for this class
											// which the parent will catch
		}

		private void rotate90CheckBox_Click(object sender, System.EventArgs e)
		{
			this.OnClick(new EventArgs());	// Trigger a click event for this class
											// which the parent will catch
		}
		#endregion //end of Events & Delegates
	}
}
