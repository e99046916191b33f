/*
 * Lets the user assign materials to color mappings: a list view shows the global material
 * collection as 128x128 icons, and a ColorLinkListControl shows the default link and the per-color
 * links. Picking a material in the list view passes it to whichever link control is selected,
 * through SetMaterial, and then asks the link list to refresh its children. The material list is
 * filled the first time visibility changes while the list view is empty. Setting ColorMaterialMap
 * forwards the same collection to the link list, so both refer to one map.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Belrevo.Lib.Drawing.Materials;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;

namespace Belrevo.Lib.Controls.Materials
{
    /// <summary>
    /// Summary description for FgMaterialPicker.
    /// </summary>
    public class FgMaterialPicker : System.Windows.Forms.UserControl
    {
        private Belrevo.Lib.Controls.Materials.ColorLinkListControl colorLinkListControl1;
        private System.Windows.Forms.ListView materialListView;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList materialImages;

        // These properites are backing members for the properties
        private MaterialCollection materials = GlobalApplicationSettings.Materials;
        /// <summary>
        /// Set on each selection in the list view; within this control it is only stored.
        /// </summary>
        private MaterialItem currentSelMaterial = null;
        private Belrevo.Lib.Drawing.ColorMaterialMapCollection colorMaterialMap = null;

        #region Constructor / Destructor
        public FgMaterialPicker()
        {

            InitializeComponent();

            this.materialListView.LargeImageList = materialImages;
            this.materialListView.View = View.LargeIcon;

            // Wire up the event handlers
            materialListView.SelectedIndexChanged += new EventHandler(materialListView_SelectedIndexChanged);

            // Selecting index -1 makes the default link the SelectedLinkControl, so a material
            // picked before any other click goes to the default mapping.
            colorLinkListControl1.SelectedIndex = -1;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.colorLinkListControl1 = new Belrevo.Lib.Controls.Materials.ColorLinkListControl();
            this.materialListView = new System.Windows.Forms.ListView();
            this.materialImages = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // colorLinkListControl1
            // 
            this.colorLinkListControl1.Location = new System.Drawing.Point(8, 8);
            this.colorLinkListControl1.MaterialColorMap = null;
            this.colorLinkListControl1.Name = "colorLinkListControl1";
            this.colorLinkListControl1.SelectedIndex = -1;
            this.colorLinkListControl1.Size = new System.Drawing.Size(312, 480);
            this.colorLinkListControl1.TabIndex = 38;
            // 
            // materialListView
            // 
            this.materialListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.materialListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.materialListView.Location = new System.Drawing.Point(352, 24);
            this.materialListView.MultiSelect = false;
            this.materialListView.Name = "materialListView";
            this.materialListView.Size = new System.Drawing.Size(408, 464);
            this.materialListView.TabIndex = 37;
            // 
            // materialImages
            // 
            this.materialImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.materialImages.ImageSize = new System.Drawing.Size(128, 128);
            this.materialImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(352, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 16);
            this.label1.TabIndex = 36;
            this.label1.Text = "Available Materials:";
            // 
            // FgMaterialPicker
            // 
            this.Controls.Add(this.colorLinkListControl1);
            this.Controls.Add(this.materialListView);
            this.Controls.Add(this.label1);
            this.Name = "FgMaterialPicker";
            this.Size = new System.Drawing.Size(776, 496);
            this.ResumeLayout(false);

        }
        #endregion

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Loading only when the list is empty avoids rebuilding every image on each show,
            // though an empty global collection is retried on every visibility change.
            if(materialListView.Items.Count== 0)
                this.LoadMaterialsList();
        }
		
        #region Accessors/Mutators
        public Belrevo.Lib.Drawing.ColorMaterialMapCollection ColorMaterialMap
        {
            get{return colorMaterialMap;}
            set
            {
                colorMaterialMap = value; // Sets "this" mainwindow's colormat collection
                colorLinkListControl1.MaterialColorMap = value;
            }
        }
        #endregion

        #region Public Methods
        public void LoadMaterialsList()
        {
            // The material collection. Loads the master 
            // list from globals
            materials = GlobalApplicationSettings.Materials;

            this.materialImages.Images.Clear();	// Clear the image list
            this.materialListView.Items.Clear(); // Clear the list view

            // Item i uses image index i and matches materials[i], which the selection handler
            // relies on to map a selected item back to its material.
            for(int i=0;i<materials.Count;++i) // Populate the lists
            {
                materialImages.Images.Add(materials[i].Img);
                materialListView.Items.Add(materials[i].Name, i);
            }
        }
        #endregion

        #region Events & Delegates

        private void materialListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list view also raises this event when the selection is cleared, leaving
            // SelectedItems empty.
            if(this.materialListView.SelectedItems.Count==0)
                return;
					
            // Save a reference to the current MaterialItem
            this.currentSelMaterial = materials[materialListView.SelectedItems[0].Index];
					
			// Set material and update the display
			colorLinkListControl1.SelectedLinkControl.SetMaterial(currentSelMaterial);
			// With the default link selected, every link is refreshed, since links without a
			// material show the default's thumbnail; otherwise only the selected link updates.
			colorLinkListControl1.RefreshChildren();
        }
        #endregion


    }
}
