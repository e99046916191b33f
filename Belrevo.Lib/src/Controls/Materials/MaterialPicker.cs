/*
 * Lets the user pick a base material from the global list, plus a layout (tiled or stretched) and
 * an orientation (as shown or rotated 90), and builds the matching material variant as
 * CurrentMaterial. SetupCurrentMaterial runs whenever the list selection or either radio group
 * changes. It reuses a variant already in the current document's material library, found by a test
 * id, or creates one and adds it there. Setting PreviousMaterial also makes it current and, on the
 * next activation, restores its layout and orientation. OK is enabled only when the current
 * material differs by Id from the previous one, and Turn Off Materials closes with OK and a null
 * CurrentMaterial.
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
	/// Dialog for choosing a material and its layout and orientation.
	/// </summary>
	public class MaterialPicker : System.Windows.Forms.Form
	{
		#region Controls and fields

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListView materialListView;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList materialImages;
		private System.Windows.Forms.Panel currentMaterialPanel;
		private System.Windows.Forms.Panel previousMaterialPanel;
		private System.Windows.Forms.Button turnOffMaterialsButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton tiledRadioButton;
		private System.Windows.Forms.RadioButton stretchedRadioButton;

		private MaterialCollection materials = GlobalApplicationSettings.Materials;

		/// <summary>
		/// The material chosen in the list, or looked up from the previous material's BaseId;
		/// variants are always built from it, never from currentMaterial.
		/// </summary>
		private MaterialItem baseMaterial = null;
		/// <summary>
		/// The result the caller reads back; null means no material, as after Turn Off Materials.
		/// </summary>
		private MaterialItem currentMaterial = null;
		private MaterialItem previousMaterial = null;
		/// <summary>
		/// Placeholder shown in either preview panel when its material is null.
		/// </summary>
		private Bitmap nullImage = null;
		// Set when a previous material is given, so the controls are restored from it once.
		private bool restorePrevious = false;
		private System.Windows.Forms.RadioButton asShownRadioButton;
		private System.Windows.Forms.RadioButton rotate90RadioButton;
		#endregion

		public MaterialPicker()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			// A white bitmap the size of the previous panel with two grey diagonals; the lines
			// start at -2 and run to the far edge so the 4-pixel pen reaches into the corners.
			nullImage = new Bitmap( previousMaterialPanel.Width, previousMaterialPanel.Height );
			Graphics g = Graphics.FromImage( nullImage );
			g.Clear( System.Drawing.Color.White );
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			Pen pen = new Pen( Color.FromArgb( 128,128,128 ), 4f );

			g.DrawLine( pen, -2, -2, this.previousMaterialPanel.Width, this.previousMaterialPanel.Height );
			g.DrawLine( pen, -2, this.previousMaterialPanel.Height, this.previousMaterialPanel.Width, -2 );
			// The bitmap is kept for the form's lifetime and released in Dispose; only the drawing
			// objects are released here.
			g.Dispose();
			pen.Dispose();

			ResetControl();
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
				nullImage.Dispose();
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
			this.label1 = new System.Windows.Forms.Label();
			this.addButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.currentMaterialPanel = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.previousMaterialPanel = new System.Windows.Forms.Panel();
			this.materialListView = new System.Windows.Forms.ListView();
			this.materialImages = new System.Windows.Forms.ImageList(this.components);
			this.turnOffMaterialsButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.stretchedRadioButton = new System.Windows.Forms.RadioButton();
			this.tiledRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.rotate90RadioButton = new System.Windows.Forms.RadioButton();
			this.asShownRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Available Materials:";
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(688, 256);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(96, 23);
			this.addButton.TabIndex = 2;
			this.addButton.Text = "Add...";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(404, 536);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 23;
			this.cancelButton.Text = "C&ancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(316, 536);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 22;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// currentMaterialPanel
			// 
			this.currentMaterialPanel.BackColor = System.Drawing.Color.White;
			this.currentMaterialPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.currentMaterialPanel.Location = new System.Drawing.Point(688, 32);
			this.currentMaterialPanel.Name = "currentMaterialPanel";
			this.currentMaterialPanel.Size = new System.Drawing.Size(96, 88);
			this.currentMaterialPanel.TabIndex = 24;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(688, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 25;
			this.label2.Text = "Current:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(688, 136);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 26;
			this.label3.Text = "Previous:";
			// 
			// previousMaterialPanel
			// 
			this.previousMaterialPanel.BackColor = System.Drawing.Color.White;
			this.previousMaterialPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.previousMaterialPanel.Location = new System.Drawing.Point(688, 152);
			this.previousMaterialPanel.Name = "previousMaterialPanel";
			this.previousMaterialPanel.Size = new System.Drawing.Size(96, 88);
			this.previousMaterialPanel.TabIndex = 25;
			// 
			// materialListView
			// 
			this.materialListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.materialListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.materialListView.LargeImageList = this.materialImages;
			this.materialListView.Location = new System.Drawing.Point(8, 32);
			this.materialListView.MultiSelect = false;
			this.materialListView.Name = "materialListView";
			this.materialListView.Size = new System.Drawing.Size(664, 496);
			this.materialListView.TabIndex = 27;
			this.materialListView.SelectedIndexChanged += new System.EventHandler(this.materialListView_SelectedIndexChanged);
			// 
			// materialImages
			// 
			this.materialImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.materialImages.ImageSize = new System.Drawing.Size(128, 128);
			this.materialImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// turnOffMaterialsButton
			// 
			this.turnOffMaterialsButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.turnOffMaterialsButton.Location = new System.Drawing.Point(688, 504);
			this.turnOffMaterialsButton.Name = "turnOffMaterialsButton";
			this.turnOffMaterialsButton.Size = new System.Drawing.Size(96, 23);
			this.turnOffMaterialsButton.TabIndex = 28;
			this.turnOffMaterialsButton.Text = "Turn &Off Materials";
			this.turnOffMaterialsButton.Click += new System.EventHandler(this.turnOffMaterialsButton_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.stretchedRadioButton);
			this.groupBox1.Controls.Add(this.tiledRadioButton);
			this.groupBox1.Location = new System.Drawing.Point(688, 296);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(96, 80);
			this.groupBox1.TabIndex = 29;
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
			this.tiledRadioButton.CheckedChanged += new System.EventHandler(this.tiledRadioButton_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.rotate90RadioButton);
			this.groupBox2.Controls.Add(this.asShownRadioButton);
			this.groupBox2.Location = new System.Drawing.Point(688, 400);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(96, 80);
			this.groupBox2.TabIndex = 30;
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
			this.asShownRadioButton.CheckedChanged += new System.EventHandler(this.asShownRadioButton_CheckedChanged);
			// 
			// MaterialPicker
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(794, 568);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.turnOffMaterialsButton);
			this.Controls.Add(this.materialListView);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.currentMaterialPanel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.previousMaterialPanel);
			this.Controls.Add(this.groupBox2);
			this.Name = "MaterialPicker";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Material Picker";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnActivated( System.EventArgs e )
		{
			base.OnActivated( e );

			// Load materials from the material database
			if ( this.materialListView.Items.Count == 0 )
				this.LoadMaterialsList();
			
			// OK stays disabled until a current material exists that differs from the previous
			// one. Right after PreviousMaterial is set, both are the same object and share an Id,
			// so OK stays off until the user picks something else.
			if ( currentMaterial == null )
				this.okButton.Enabled = false;
			else if ( previousMaterial == null )
				this.okButton.Enabled = true;
			else if ( currentMaterial.Id != previousMaterial.Id )
				this.okButton.Enabled = true;
			else
				this.okButton.Enabled = false;

			// Only on the first activation after PreviousMaterial is set, so a later one (e.g. when
			// an error box closes) keeps the user's choice.
			if ( previousMaterial != null && restorePrevious )
			{
				restorePrevious = false;
				// baseMaterial must be set before the radio buttons. Checking Stretched or Rotate
				// 90 unchecks Tiled or As Shown, whose handlers rebuild the current material from
				// it. Each partner is set as well, so each group keeps one button checked.
				this.baseMaterial = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[ previousMaterial.BaseId ];
				this.stretchedRadioButton.Checked = previousMaterial.Stretched;
				this.tiledRadioButton.Checked = !previousMaterial.Stretched;
				this.rotate90RadioButton.Checked = previousMaterial.Rotated;
				this.asShownRadioButton.Checked = !previousMaterial.Rotated;
			}

			// Reset the control (show the current and previous material images)
			ResetControl();
		}

		#region Properties

		/// <summary>
		/// The material in use when the dialog opens; setting it also makes it current and arms the
		/// one-time restore in OnActivated.
		/// </summary>
		public MaterialItem PreviousMaterial
		{
			get 
			{

				return( previousMaterial );
			}
			set
			{
				previousMaterial = value;
				currentMaterial = value;
				restorePrevious = true;
			}
		}


		public MaterialItem CurrentMaterial
		{
			get
			{
				return( currentMaterial );
			}
			set
			{
				currentMaterial = value;
			}
		}
		#endregion

		/// <summary>
		/// Only repaints the two previews; a null material shows the crossed placeholder.
		/// </summary>
		private void ResetControl()
		{
			// Load background images for current and previous materials
			if ( this.previousMaterial == null )
				this.previousMaterialPanel.BackgroundImage = nullImage;
			else
				this.previousMaterialPanel.BackgroundImage = this.previousMaterial.Img;

			if ( this.currentMaterial == null )
				this.currentMaterialPanel.BackgroundImage = nullImage;
			else
				this.currentMaterialPanel.BackgroundImage = this.currentMaterial.Img;
		}

		public void LoadMaterialsList()
		{
			materials = GlobalApplicationSettings.Materials;
			materialImages.Images.Clear();
			materialListView.Items.Clear();

			// Image i and item i are added together, so a list position is also an index into
			// materials.
			for( int i=0;i<materials.Count;i++ ) 
			{
				materialImages.Images.Add( materials[i].Img );
				materialListView.Items.Add( materials[i].Name, i );
			}
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Image Files (*.bmp; *.jpg; *.gif; *.png)|*.bmp;*.jpg;*.gif;*.png";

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
				// The new image is last, so its index is Count - 1; with 5 images before the add,
				// the item uses image 5.
				materialListView.Items.Add( newItem.Name, materialImages.Images.Count - 1 );

				GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Add( newItem );
			}
			catch (Exception) 
			{
				// Any exception from loading the file or adding the material lands here, and the
				// picker stays open.
				MessageBox.Show( dlg.FileName + " does not point to valid image file.  Please select a different file and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			dlg.Dispose();
		}

		private void materialListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( this.materialListView.SelectedItems.Count == 0 )
				return;

			// The item's list position is used directly as the materials index, which holds
			// because both are filled in the same order.
			this.baseMaterial = (materials[ this.materialListView.SelectedItems[0].Index  ]);

			SetupCurrentMaterial();
		}

		private void SetupCurrentMaterial()
		{
			// Radio handlers can fire before anything is selected in the list, and then there is
			// nothing to build.
			if ( baseMaterial == null ) return;
			

			// The id combines the base name with the two flags, so each base has up to four
			// variants, each created once per document and then reused. For example, picking
			// Stretched and Rotate 90 a second time finds the copy made the first time.
			string testId = MaterialItem.BuildTestId( this.baseMaterial.Name, this.rotate90RadioButton.Checked, this.stretchedRadioButton.Checked );

			if ( GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Contains( testId ) )
				this.currentMaterial = GlobalApplicationSettings.CurrentDocument.MaterialLibrary[ testId ];
			else 
			{
				// Stretched copies are sized to the document's width and height. Rotated tiled
				// copies are built by Copy with the rotation flag only; tiled as shown is the base
				// material itself.
				if( this.stretchedRadioButton.Checked == true )
					this.currentMaterial = this.baseMaterial.Copy( this.rotate90RadioButton.Checked, GlobalApplicationSettings.CurrentDocument.Width, GlobalApplicationSettings.CurrentDocument.Height );
				else if(this.rotate90RadioButton.Checked == true )
					this.currentMaterial = this.baseMaterial.Copy( this.rotate90RadioButton.Checked );
				else
					this.currentMaterial = this.baseMaterial;

				// The material is added as soon as it is built, so it stays in the document's
				// library even if the dialog is then cancelled.
				GlobalApplicationSettings.CurrentDocument.MaterialLibrary.Add( this.currentMaterial );
			}
			this.currentMaterialPanel.BackgroundImage = this.currentMaterial.Img;

			// currentMaterial is set by now, so only the previous-material check remains.
			if ( previousMaterial == null )
				this.okButton.Enabled = true;
			else if ( currentMaterial.Id != previousMaterial.Id )
				this.okButton.Enabled = true;
			else
				this.okButton.Enabled = false;

		}

		private void turnOffMaterialsButton_Click(object sender, System.EventArgs e)
		{
			this.currentMaterial = null;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void tiledRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// CheckedChanged fires on both check and uncheck, so this one handler sees every
			// change in the layout group; its partner button has no handler.
			SetupCurrentMaterial();
		}

		private void asShownRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Covers the orientation group the same way the Tiled handler covers layout.
			SetupCurrentMaterial();
		}
	}
}
