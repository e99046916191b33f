/*
 * A user control for picking a background material from the global list and deriving a variant of
 * it by layout (tiled or stretched) and orientation (as shown or rotated 90). Selecting a list
 * item sets the base material. The selection and both radio groups all lead to
 * SetupCurrentMaterial, which looks up the variant's id in the current document's material
 * library, builds and adds the variant if it is absent, and shows it. A caller can assign
 * PreviousMaterial; on the next visibility change the control restores the base material and radio
 * states from it. Both preview panels show a placeholder image when no material is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Controls.Materials
{
    public class BgMaterialPicker : UserControl
    {
        /// <summary>
        /// This is reread from the global settings on every LoadMaterialsList, so list indices
        /// always refer to the collection that was last loaded.
        /// </summary>
        private MaterialCollection materials = GlobalApplicationSettings.Materials;
        private MaterialItem baseMaterial = null;
        private MaterialItem currentMaterial = null;
        private MaterialItem previousMaterial = null;
        private Bitmap nullImage = null;
        // Set when a previous material is given, so the controls are restored from it once.
        private bool restorePrevious = false;

        private ListView materialListView;
        private Panel previousMaterialPanel;
        private GroupBox groupBox2;
        private RadioButton rotate90RadioButton;
        private RadioButton asShownRadioButton;
        private GroupBox groupBox1;
        private RadioButton stretchedRadioButton;
        private RadioButton tiledRadioButton;
        private Label label2;
        private Panel currentMaterialPanel;
        private Label label1;
        private ImageList materialImages;
        private Label label3;
        private System.ComponentModel.IContainer components;

        public BgMaterialPicker()
        {
            InitializeComponent();            
            // Wired here by hand, with the layout and orientation radio handlers, which are not
            // attached in InitializeComponent.
            materialListView.SelectedIndexChanged += new EventHandler(materialListView_SelectedIndexChanged);
            tiledRadioButton.CheckedChanged += new EventHandler(tiledRadioButton_CheckedChanged);
            asShownRadioButton.CheckedChanged += new EventHandler(asShownRadioButton_CheckedChanged);

            // setup the null image (used for empty previous and current image boxes)
            nullImage = new Bitmap(previousMaterialPanel.Width, previousMaterialPanel.Height);
            Graphics g = Graphics.FromImage(nullImage);
            g.Clear(Color.White);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            Pen p = new Pen(Color.FromArgb(128, 128, 128), 4);
            // With a 4-pixel pen, starting each diagonal at -2 carries the X past the corners so
            // the ends are not cut short. The image is sized from the previous panel and also used
            // for the current panel; both are 96x88.
            g.DrawLine(p, -2, -2, previousMaterialPanel.Width, previousMaterialPanel.Height);
            g.DrawLine(p, -2, previousMaterialPanel.Height, previousMaterialPanel.Width, -2);
            g.Dispose();
            p.Dispose();

            ResetControl();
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
                // This bitmap is created by the constructor rather than the designer, so it is
                // freed here and not through components.
                nullImage.Dispose();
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
            this.components = new System.ComponentModel.Container();
            this.materialListView = new System.Windows.Forms.ListView();
            this.previousMaterialPanel = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rotate90RadioButton = new System.Windows.Forms.RadioButton();
            this.asShownRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.stretchedRadioButton = new System.Windows.Forms.RadioButton();
            this.tiledRadioButton = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.currentMaterialPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.materialImages = new System.Windows.Forms.ImageList(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // materialListView
            // 
            this.materialListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.materialListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.materialListView.LargeImageList = this.materialImages;
            this.materialListView.Location = new System.Drawing.Point(8, 24);
            this.materialListView.MultiSelect = false;
            this.materialListView.Name = "materialListView";
            this.materialListView.Size = new System.Drawing.Size(640, 464);
            this.materialListView.TabIndex = 36;
            // 
            // previousMaterialPanel
            // 
            this.previousMaterialPanel.BackColor = System.Drawing.Color.White;
            this.previousMaterialPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.previousMaterialPanel.Location = new System.Drawing.Point(664, 144);
            this.previousMaterialPanel.Name = "previousMaterialPanel";
            this.previousMaterialPanel.Size = new System.Drawing.Size(96, 88);
            this.previousMaterialPanel.TabIndex = 35;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rotate90RadioButton);
            this.groupBox2.Controls.Add(this.asShownRadioButton);
            this.groupBox2.Location = new System.Drawing.Point(664, 344);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(96, 80);
            this.groupBox2.TabIndex = 39;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Orientation";
            // 
            // rotate90RadioButton
            // 
            this.rotate90RadioButton.Location = new System.Drawing.Point(8, 48);
            this.rotate90RadioButton.Name = "rotate90RadioButton";
            this.rotate90RadioButton.Size = new System.Drawing.Size(80, 24);
            this.rotate90RadioButton.TabIndex = 2;
            this.rotate90RadioButton.Text = "Rotate 90";
            // 
            // asShownRadioButton
            // 
            this.asShownRadioButton.Checked = true;
            this.asShownRadioButton.Location = new System.Drawing.Point(8, 24);
            this.asShownRadioButton.Name = "asShownRadioButton";
            this.asShownRadioButton.Size = new System.Drawing.Size(80, 24);
            this.asShownRadioButton.TabIndex = 1;
            this.asShownRadioButton.TabStop = true;
            this.asShownRadioButton.Text = "As Shown";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.stretchedRadioButton);
            this.groupBox1.Controls.Add(this.tiledRadioButton);
            this.groupBox1.Location = new System.Drawing.Point(664, 240);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(96, 80);
            this.groupBox1.TabIndex = 38;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Layout";
            // 
            // stretchedRadioButton
            // 
            this.stretchedRadioButton.Location = new System.Drawing.Point(8, 48);
            this.stretchedRadioButton.Name = "stretchedRadioButton";
            this.stretchedRadioButton.Size = new System.Drawing.Size(72, 24);
            this.stretchedRadioButton.TabIndex = 1;
            this.stretchedRadioButton.Text = "Stretched";
            // 
            // tiledRadioButton
            // 
            this.tiledRadioButton.Checked = true;
            this.tiledRadioButton.Location = new System.Drawing.Point(8, 24);
            this.tiledRadioButton.Name = "tiledRadioButton";
            this.tiledRadioButton.Size = new System.Drawing.Size(56, 24);
            this.tiledRadioButton.TabIndex = 0;
            this.tiledRadioButton.TabStop = true;
            this.tiledRadioButton.Text = "Tiled";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(664, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 16);
            this.label2.TabIndex = 34;
            this.label2.Text = "Current:";
            // 
            // currentMaterialPanel
            // 
            this.currentMaterialPanel.BackColor = System.Drawing.Color.White;
            this.currentMaterialPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.currentMaterialPanel.Location = new System.Drawing.Point(664, 24);
            this.currentMaterialPanel.Name = "currentMaterialPanel";
            this.currentMaterialPanel.Size = new System.Drawing.Size(96, 88);
            this.currentMaterialPanel.TabIndex = 33;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 16);
            this.label1.TabIndex = 31;
            this.label1.Text = "Available Materials:";
            // 
            // materialImages
            // 
            this.materialImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.materialImages.ImageSize = new System.Drawing.Size(128, 128);
            this.materialImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(664, 128);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 16);
            this.label3.TabIndex = 40;
            this.label3.Text = "Previous:";
            // 
            // BgMaterialPicker
            // 
            this.Controls.Add(this.label3);
            this.Controls.Add(this.materialListView);
            this.Controls.Add(this.previousMaterialPanel);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.currentMaterialPanel);
            this.Controls.Add(this.label1);
            this.Name = "BgMaterialPicker";
            this.Size = new System.Drawing.Size(776, 496);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged (e);

            // if the list is empty, reload it
            if (materialListView.Items.Count == 0)
                LoadMaterialsList();

            // if the previous image was set since the last restore, lets update the controls
            if (previousMaterial != null && restorePrevious)
            {
                restorePrevious = false;
                // Restores the base material and the radio buttons (each with its partner, so each
                // group keeps one checked) from the stored variant, so a change of layout or
                // orientation rebuilds from the same base.
                baseMaterial = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[previousMaterial.BaseId];
                // Changing Checked fires the CheckedChanged handlers, which call
                // SetupCurrentMaterial. That is why baseMaterial is assigned first. If the states
                // are already equal, no event fires and currentMaterial stays as the
                // PreviousMaterial setter left it.
                stretchedRadioButton.Checked = previousMaterial.Stretched;
                tiledRadioButton.Checked = !previousMaterial.Stretched;
                rotate90RadioButton.Checked = previousMaterial.Rotated;
                asShownRadioButton.Checked = !previousMaterial.Rotated;
            }

            // This runs on every visibility change, including hiding, and resyncs both panels with
            // the fields.
            ResetControl();
        }

        /// <summary>
        /// Returns the previous material
        /// </summary>
        public MaterialItem PreviousMaterial
        {
            get { return previousMaterial; }
            set 
            { 
                // The current material is seeded with the same value, so both panels show it. The
                // controls are restored only at the next visibility change.
                previousMaterial = value;
                currentMaterial = value;
                restorePrevious = true;
            }
        }

        /// <summary>
        /// Returns the current selected material.
        /// </summary>
        public MaterialItem CurrentMaterial
        {
            get { return currentMaterial; }
            set { currentMaterial = value; }
        }
        
        /// <summary>
        /// Used to initialize everything on the control
        /// </summary>
        private void ResetControl()
        {
            // null out the current material image
            if (previousMaterial == null)
                previousMaterialPanel.BackgroundImage = nullImage;
            else
                previousMaterialPanel.BackgroundImage = previousMaterial.Img;
            if (currentMaterial == null)
                currentMaterialPanel.BackgroundImage = nullImage;
            else
                currentMaterialPanel.BackgroundImage = currentMaterial.Img;
        }

        /// <summary>
        /// Loads the library list into the display
        /// </summary>
        public void LoadMaterialsList()
        {
            // Both lists are cleared and filled in one loop, so item i uses image i. For example,
            // the third material gets image index 2.
            materials = GlobalApplicationSettings.Materials;
            materialImages.Images.Clear();
            materialListView.Items.Clear();

            for (int i = 0; i < materials.Count; ++i)
            {
                materialImages.Images.Add(materials[i].Img);
                materialListView.Items.Add(materials[i].Name, i);
            }
        }

        /// <summary>
        /// A material has been selected.... set it up
        /// </summary>
        private void materialListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndexChanged also fires when the selection is cleared. Leaving early keeps
            // the last base and variant in place.
            if (materialListView.SelectedItems.Count == 0)
                return;

            // setup the base id
            baseMaterial = materials[materialListView.SelectedItems[0].Index];

            // setup the current image
            SetupCurrentMaterial();
        }

        /// <summary>
        /// Sets up the current material based on the current control answers
        /// </summary>
        private void SetupCurrentMaterial()
        {
            // Check to see if the material is null
            if (baseMaterial == null)
                return;

            // setup the current material id.
            string currentId = MaterialItem.BuildTestId(baseMaterial.Name, rotate90RadioButton.Checked, stretchedRadioButton.Checked);
            // A variant already in the document is reused rather than copied again. For example,
            // choosing tiled and as shown twice returns the same library entry the second time.
            if (GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Contains(currentId))
                currentMaterial = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[currentId];
            else
            {
                // setup the material based on teh settings
                if( stretchedRadioButton.Checked )
                    currentMaterial = baseMaterial.Copy(rotate90RadioButton.Checked, GlobalApplicationSettings.CurrentDocument.Width, GlobalApplicationSettings.CurrentDocument.Height);
                else
                    if( rotate90RadioButton.Checked )
                        currentMaterial = baseMaterial.Copy(rotate90RadioButton.Checked);
                    else
                        currentMaterial = baseMaterial;

                // add the current material to the collection (used for saving, etc.)
                GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Add(currentMaterial);
            }

            // set the image
            currentMaterialPanel.BackgroundImage = currentMaterial.Img;
        }

        /// <summary>
        /// Each handler is on one button of its group, whose Checked changes whichever button of
        /// the pair is picked, so the material is rebuilt once per switch.
        /// </summary>
        private void tiledRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetupCurrentMaterial();
        }

        /// <summary>
        /// While OnVisibleChanged is restoring the controls, both this handler and the layout
        /// handler can fire, so the material may be rebuilt twice; the later call sets the final
        /// result.
        /// </summary>
        private void asShownRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetupCurrentMaterial();
        }
    }
}
