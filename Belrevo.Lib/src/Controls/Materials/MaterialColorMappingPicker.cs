/*
 * Shows the color links of a color-to-material map beside the list of available materials, and
 * assigns the material clicked in the list to the link currently selected in the link list. The
 * map is handed in through ColorMaterialMap, which passes it straight to the link list control.
 * The material list is filled on the first activation from the global material collection. Add...
 * loads an image file as a new material into that collection and into the current document's
 * library. OK and Turn Off Materials both close with DialogResult.OK, so callers tell them apart
 * by UseFgMaterial.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Belrevo.Lib.Drawing.Materials;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Controls.Materials
{
	/// <summary>
	/// Dialog for assigning materials to color links.
	/// </summary>
	public class MaterialColorMappingPicker : System.Windows.Forms.Form
	{
		#region Controls and fields

		private System.Windows.Forms.Button turnOffMaterialsButton;
		private System.Windows.Forms.ListView materialListView;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.ImageList materialImages;
		private System.ComponentModel.IContainer components;
		private ColorLinkListControl colorLinkListControl1;

		/// <summary>
		/// Read once when the form is built; LoadMaterialsList reads the global collection again,
		/// and list view positions index into this field.
		/// </summary>
		private MaterialCollection materials = GlobalApplicationSettings.Materials;
		private MaterialItem currentSelMaterial = null;
		private ColorMaterialMapCollection colorMaterialMap = null;
		/// <summary>
		/// True after OK and false after Turn Off Materials; both end with DialogResult.OK, so this
		/// flag is what tells the caller whether materials stay on.
		/// </summary>
		private bool useFgMaterial = true;
		#endregion

		public MaterialColorMappingPicker()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			// Each click in the list pushes that material onto the selected color link at once,
			// without waiting for OK.
			this.materialListView.SelectedIndexChanged += new EventHandler( OnMaterialSelectedIndexChanged );
			ResetControl();
			this.colorLinkListControl1.SelectedIndex = -1;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.turnOffMaterialsButton = new System.Windows.Forms.Button();
			this.materialListView = new System.Windows.Forms.ListView();
			this.materialImages = new System.Windows.Forms.ImageList(this.components);
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.colorLinkListControl1 = new Belrevo.Lib.Controls.Materials.ColorLinkListControl();
			this.SuspendLayout();
			// 
			// turnOffMaterialsButton
			// 
			this.turnOffMaterialsButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.turnOffMaterialsButton.Location = new System.Drawing.Point(265, 532);
			this.turnOffMaterialsButton.Name = "turnOffMaterialsButton";
			this.turnOffMaterialsButton.Size = new System.Drawing.Size(112, 23);
			this.turnOffMaterialsButton.TabIndex = 34;
			this.turnOffMaterialsButton.Text = "Turn &Off Materials";
			this.turnOffMaterialsButton.Click += new System.EventHandler(this.turnOffMaterialsButton_Click);
			// 
			// materialListView
			// 
			this.materialListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.materialListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.materialListView.LargeImageList = this.materialImages;
			this.materialListView.Location = new System.Drawing.Point(344, 28);
			this.materialListView.MultiSelect = false;
			this.materialListView.Name = "materialListView";
			this.materialListView.Size = new System.Drawing.Size(432, 492);
			this.materialListView.TabIndex = 33;
			// 
			// materialImages
			// 
			this.materialImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.materialImages.ImageSize = new System.Drawing.Size(128, 128);
			this.materialImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(556, 532);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 32;
			this.cancelButton.Text = "C&ancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(468, 532);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 31;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(161, 532);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(96, 23);
			this.addButton.TabIndex = 30;
			this.addButton.Text = "Add...";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(344, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 29;
			this.label1.Text = "Available Materials:";
			// 
			// colorLinkListControl1
			// 
			this.colorLinkListControl1.Location = new System.Drawing.Point(16, 12);
			this.colorLinkListControl1.MaterialColorMap = null;
			this.colorLinkListControl1.Name = "colorLinkListControl1";
			this.colorLinkListControl1.Size = new System.Drawing.Size(312, 508);
			this.colorLinkListControl1.TabIndex = 35;
			// 
			// MaterialColorMappingPicker
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(794, 566);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.colorLinkListControl1);
			this.Controls.Add(this.turnOffMaterialsButton);
			this.Controls.Add(this.materialListView);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MaterialColorMappingPicker";
			this.Text = "Material Color Mapping Picker";
			this.Load += new System.EventHandler(this.MaterialColorMappingPicker_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void MaterialColorMappingPicker_Load(object sender, System.EventArgs e)
		{
		}

		#region Properties

		public bool UseFgMaterial
		{
			get
			{
				return( useFgMaterial );
			}
			set
			{
				useFgMaterial = value;
			}
		}

		#endregion

		protected override void OnActivated( System.EventArgs e )
		{
			base.OnActivated( e );

			// Load materials from the material database
			if ( this.materialListView.Items.Count == 0 )
				this.LoadMaterialsList();

			ResetControl();
		}

		public ColorMaterialMapCollection ColorMaterialMap
		{
			get
			{
				return colorMaterialMap;
			}
			set
			{
				this.colorMaterialMap = value;
				// The link list control receives the same map object, so it shows the links of
				// whatever map the caller assigns.
				this.colorLinkListControl1.MaterialColorMap = value;
			}
		}

		private void ResetControl()
		{
		}

		public void LoadMaterialsList()
		{
			materials = GlobalApplicationSettings.Materials;
			materialImages.Images.Clear();
			materialListView.Items.Clear();
			// Image i and item i are added together, so item i shows image i and matches
			// materials[i]; the selection handler relies on that order.
			for( int i=0;i<materials.Count;i++ ) 
			{
				materialImages.Images.Add( materials[i].Img );
				materialListView.Items.Add( materials[i].Name, i );
			}
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Reset to true so a form reused after Turn Off Materials does not keep reporting
			// materials as off.
			useFgMaterial = true;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void turnOffMaterialsButton_Click(object sender, System.EventArgs e)
		{
			this.useFgMaterial = false;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Image Files (*.bmp; *.jpg; *.gif; *.png)|*.bmp;*.jpg;*.gif;*.png";

			// Cancel returns early; the file dialog is disposed on both paths.
			if ( dlg.ShowDialog( this ) == DialogResult.Cancel ) 
			{
				dlg.Dispose();
				return;
			}
			try 
			{
				MaterialItem newItem = new MaterialItem( dlg.FileName );
				materials.Add( newItem );

				materialImages.Images.Add( newItem.Img );
				// The new image is last in the image list, so its index is Count - 1; with 5
				// images before the add, Count becomes 6 and the item uses image 5.
				materialListView.Items.Add( newItem.Name, materialImages.Images.Count - 1 );

				GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Add( newItem );
			}
			catch (Exception) 
			{
				// Any exception from loading the file or adding the material is reported here, and
				// the picker stays open.
				MessageBox.Show( dlg.FileName + " does not point to valid image file.  Please select a different file and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			dlg.Dispose();
		}

		private void OnMaterialSelectedIndexChanged( object sender, EventArgs e )
		{
			if ( this.materialListView.SelectedItems.Count == 0 )
				return;

			// The item's list position doubles as the index into materials, which holds because
			// both are filled in the same order.
			this.currentSelMaterial = materials[ this.materialListView.SelectedItems[0].Index  ];

			this.colorLinkListControl1.SelectedLinkControl.SetMaterial( this.currentSelMaterial );
			this.colorLinkListControl1.RefreshChildren();
		}
	}
}
