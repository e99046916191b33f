/*
 * A user control with two swatches. The top one opens a dialog that maps colors to materials, and
 * the bottom one opens a material picker. Each click handler shows its dialog for the global
 * current document and then updates the label and state flags. It writes the choice to the global
 * preview settings, redraws the swatch backgrounds through LoadImagesToPanels, and refreshes the
 * current view. The constructor pre-renders two shared bitmaps: a crossed-out "nothing selected"
 * image and an "M" image for an active color map. Dispose releases both bitmaps.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Materials;
using Belrevo.Lib.Controls.Materials;

namespace Belrevo.Lib.Controls
{
	public class MaterialsControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel fgPanel;
		private System.Windows.Forms.Label fgMaterial;
		private System.Windows.Forms.Label bgMaterial;
		private System.Windows.Forms.Panel bgPanel;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The material shown in the bottom swatch. It is set by the picker or by
		/// RefreshBgMaterialImg, and it is null when nothing is selected.
		/// </summary>
		private MaterialItem			bgMaterialItem = null;
		
		// -----------------------------------------------------
		// Variables for storing state info

		bool fgEnabled = false;
		bool bgEnabled = false;
		/// <summary>
		/// The Null flags decide what each dialog is seeded with on the next click. The Enabled
		/// flags decide which image LoadImagesToPanels shows.
		/// </summary>
		bool fgNull = true;
		bool bgNull = true;

		// -----------------------------------------------------
		// Variables for storing Bitmaps

		Bitmap colorMapImage = null;
		Bitmap nullImage = null;

		// -----------------------------------------------------
		// Material Dialog for mapping from material to color

		MaterialPicker				materialDlg = new MaterialPicker();
		MaterialColorMappingPicker	materialColorMapDlg = new MaterialColorMappingPicker();

		// -----------------------------------------------------
		// Constructors / Initialization

		public MaterialsControl()
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			
			// Both bitmaps take the top panel's size (24x24). The bottom panel has the same size,
			// so one image fits either swatch.
			nullImage = new Bitmap(fgPanel.Width, fgPanel.Height);

			Graphics g = Graphics.FromImage(nullImage);
			
			g.Clear(Color.White);
			
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			
			Pen p = new Pen(Color.FromArgb(128, 64, 64, 64), 4);
			// The lines start at -2 and the pen is 4 wide, so each stroke runs past the corners
			// with no gap at the edges. The 128 alpha gives a half-transparent gray cross.
			g.DrawLine(p, -2, -2, fgPanel.Width,	fgPanel.Height);
			g.DrawLine(p, -2, fgPanel.Height,	fgPanel.Width, -2);

			g.Dispose();
			p.Dispose();

			colorMapImage = new Bitmap(fgPanel.Width, fgPanel.Height);

			g = Graphics.FromImage(colorMapImage);
			
			g.Clear(Color.White);
			
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			StringFormat centerFormat = new StringFormat();
			centerFormat.Alignment = StringAlignment.Center;
			centerFormat.LineAlignment = StringAlignment.Center;

			Font font = new Font("Microsoft Sans Serif", 12);
			// The letter is centered both ways in a rectangle the size of the panel.
			g.DrawString("M", font, Brushes.Black, new RectangleF(0, 0, fgPanel.Width, fgPanel.Height), centerFormat);

			g.Dispose();
			font.Dispose();
			centerFormat.Dispose();

			fgPanel.Click += new EventHandler(fgPanel_Click);
			bgPanel.Click += new EventHandler(bgPanel_Click);


			// Both Enabled flags start false, so both swatches first show the crossed-out image.
			LoadImagesToPanels();			
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			
			// The bitmaps are released whether or not disposing is true.
			nullImage.Dispose();
			colorMapImage.Dispose();

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.fgPanel = new System.Windows.Forms.Panel();
			this.fgMaterial = new System.Windows.Forms.Label();
			this.bgMaterial = new System.Windows.Forms.Label();
			this.bgPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// fgPanel
			// 
			this.fgPanel.BackColor = System.Drawing.Color.White;
			this.fgPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.fgPanel.Location = new System.Drawing.Point(8, 8);
			this.fgPanel.Name = "fgPanel";
			this.fgPanel.Size = new System.Drawing.Size(24, 24);
			this.fgPanel.TabIndex = 9;
			this.fgPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.fgPanel_Paint);
			// 
			// fgMaterial
			// 
			this.fgMaterial.Location = new System.Drawing.Point(40, 8);
			this.fgMaterial.Name = "fgMaterial";
			this.fgMaterial.Size = new System.Drawing.Size(76, 24);
			this.fgMaterial.TabIndex = 10;
			this.fgMaterial.Text = "(Not Selected)";
			this.fgMaterial.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bgMaterial
			// 
			this.bgMaterial.Location = new System.Drawing.Point(40, 40);
			this.bgMaterial.Name = "bgMaterial";
			this.bgMaterial.Size = new System.Drawing.Size(76, 24);
			this.bgMaterial.TabIndex = 12;
			this.bgMaterial.Text = "(Not Selected)";
			this.bgMaterial.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bgPanel
			// 
			this.bgPanel.BackColor = System.Drawing.Color.White;
			this.bgPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.bgPanel.Location = new System.Drawing.Point(8, 40);
			this.bgPanel.Name = "bgPanel";
			this.bgPanel.Size = new System.Drawing.Size(24, 24);
			this.bgPanel.TabIndex = 11;
			this.bgPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.bgPanel_Paint);
			// 
			// MaterialsControl
			// 
			this.Controls.Add(this.bgMaterial);
			this.Controls.Add(this.bgPanel);
			this.Controls.Add(this.fgMaterial);
			this.Controls.Add(this.fgPanel);
			this.Name = "MaterialsControl";
			this.Size = new System.Drawing.Size(120, 96);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Both dialogs are created once with the control and reused, so this fills the lists they
		/// keep across clicks.
		/// </summary>
		public void LoadMaterialList()
		{
			materialDlg.LoadMaterialsList();
			materialColorMapDlg.LoadMaterialsList();
		}


		private void fgPanel_Paint(object sender, PaintEventArgs e)
		{
		}

		private void bgPanel_Paint(object sender, PaintEventArgs e)
		{
		}

		// ---------------------------------
		// Host Control Events

		private void LoadImagesToPanels()
		{
			// The foreground swatch always shows the fixed "M" image when enabled, never a
			// material's own picture.
			if(!fgEnabled)
				fgPanel.BackgroundImage = nullImage;
			else
				fgPanel.BackgroundImage = colorMapImage;
			
			// The background swatch shows the selected material's own Img.
			if(bgMaterialItem == null || !bgEnabled)
				bgPanel.BackgroundImage = nullImage;
			else
				bgPanel.BackgroundImage = bgMaterialItem.Img;
		}

		private void fgPanel_Click(object sender, EventArgs e)
		{
			// Exit if current doc is null!
			if(GlobalApplicationSettings.CurrentDocument == null)
				return;

			// Seeds the dialog's on/off choice from the current state.
			if(fgNull)
				materialColorMapDlg.UseFgMaterial = false;
			else
				materialColorMapDlg.UseFgMaterial = true;

			// Rebuilds the map from the document before handing it to the dialog, so the dialog
			// starts from the latest map.
			GlobalApplicationSettings.CurrentDocument.UpdateColorMaterialMap();
			materialColorMapDlg.ColorMaterialMap = GlobalApplicationSettings.CurrentDocument.MaterialColorMap;

			DialogResult result = materialColorMapDlg.ShowDialog(this);
			// Cancelling returns before any state, label or global setting changes.
			if(result != DialogResult.OK)
				return;

			if(materialColorMapDlg.UseFgMaterial)
			{
				fgMaterial.Text = "Color Map";
				fgEnabled = true;
				fgNull = false;
			}
			else
			{
				fgMaterial.Text = "(Not Selected)";
				fgEnabled = false;
				fgNull = true;
				// Only the clearing branch writes FgPreviewMat. Enabling the color map leaves it
				// as it was.
				GlobalApplicationSettings.FgPreviewMat = null;
			}

			LoadImagesToPanels();

			// Update View!
			if(GlobalApplicationSettings.CurrentView != null)
				GlobalApplicationSettings.CurrentView.Refresh(true);
		}

		private void bgPanel_Click(object sender, EventArgs e)
		{
			// Exit if current doc is null!
			if(GlobalApplicationSettings.CurrentDocument == null)
				return;

			// Hands the picker the current material, or null when none is selected, as its
			// starting point.
			if(!bgNull)
				materialDlg.PreviousMaterial = bgMaterialItem;
			else
				materialDlg.PreviousMaterial = null;

			DialogResult result = materialDlg.ShowDialog(this);
			if(result != DialogResult.OK)
				return;

			if(materialDlg.CurrentMaterial != null)
			{
				bgMaterial.Text = materialDlg.CurrentMaterial.Name;
				bgEnabled = true;

				bgMaterialItem = materialDlg.CurrentMaterial;

				bgNull = false;

				// The same item is kept on the control and published as the global BgPreviewMat
				// before the view refresh.
				GlobalApplicationSettings.BgPreviewMat = materialDlg.CurrentMaterial;
			}
			else
			{
				bgMaterial.Text = "(Not Selected)";
				bgEnabled = false;

				bgMaterialItem = null;

				bgNull = true;

				GlobalApplicationSettings.BgPreviewMat = null;
			}

			LoadImagesToPanels();

			// Update View!
			if(GlobalApplicationSettings.CurrentView != null)
				GlobalApplicationSettings.CurrentView.Refresh(true);
		}

		/// <summary>
		/// Reloads the bottom swatch from the current document's BgMaterialBrush instead of from
		/// the dialog. It expects a current document, unlike the click handlers, which check for
		/// one. It changes only bgMaterialItem, the label and bgEnabled, and leaves bgNull and
		/// BgPreviewMat untouched.
		/// </summary>
		public void RefreshBgMaterialImg()
		{

			bgMaterialItem = GlobalApplicationSettings.CurrentDocument.BgMaterialBrush;
			
			if(bgMaterialItem == null)
			{
				bgMaterial.Text = "(Not Selected)";
				bgEnabled = false;
			}
			else
			{
				bgMaterial.Text = bgMaterialItem.Name;
				bgEnabled = true;
			}

			LoadImagesToPanels();
		}

		private void label1_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
