/*
 * Runs a four-page wizard that turns a chosen image file into a Bitmap, which the caller reads
 * through ImportImage after the dialog closes with OK. One panel stacks four step controls,
 * stepIndex (1 to 4) records which one is shown, and Next and Back set every page's visibility and
 * the button states for the new step. When a page is left, its DataObject is handed to the page
 * being shown, so work carries forward and back. Step 1 can finish at once when its ImportAsIs
 * option is set, skipping the other pages; otherwise Finish is enabled only on step 4.
 */
namespace Belrevo.Lib.Controls {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Wizard dialog that imports an image file.
	/// </summary>
	public class ImportImageDlg : System.Windows.Forms.Form {
		private System.Windows.Forms.Button backbutton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button finishButton;
		private System.Windows.Forms.Panel panel1;
		private Belrevo.Lib.Controls.IIWStep1 iiwStep11;
		private Belrevo.Lib.Controls.IIWStep2 iiwStep21;
		private Belrevo.Lib.Controls.IIWStep3 iiwStep31;
		private Belrevo.Lib.Controls.IIWStep4 iiwStep41;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Bitmap held by the dialog; each path that replaces it disposes the previous one first.
		/// </summary>
		private Bitmap importImage = null;
		/// <summary>
		/// One-based page number, starting at 1 because iiwStep11 is the only page visible after
		/// InitializeComponent.
		/// </summary>
		private int stepIndex = 1;

		public ImportImageDlg() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Only step 1 reports state changes here, so Next and Finish stay disabled until that
			// page reports a valid file.
			iiwStep11.StateChanged += new EventHandler(this.control_StateChanged);
			// Reset the stuffs
			this.backbutton.Enabled = false;
			this.nextButton.Enabled = false;
			this.finishButton.Enabled = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if ( disposing ) {
				if (components != null) {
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
			this.backbutton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.finishButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.iiwStep31 = new Belrevo.Lib.Controls.IIWStep3();
			this.iiwStep21 = new Belrevo.Lib.Controls.IIWStep2();
			this.iiwStep11 = new Belrevo.Lib.Controls.IIWStep1();
			this.iiwStep41 = new Belrevo.Lib.Controls.IIWStep4();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// backbutton
			// 
			this.backbutton.Location = new System.Drawing.Point(448, 544);
			this.backbutton.Name = "backbutton";
			this.backbutton.TabIndex = 0;
			this.backbutton.Text = "<< &Back";
			this.backbutton.Click += new System.EventHandler(this.backbutton_Click);
			// 
			// nextButton
			// 
			this.nextButton.Location = new System.Drawing.Point(528, 544);
			this.nextButton.Name = "nextButton";
			this.nextButton.TabIndex = 1;
			this.nextButton.Text = "&Next >>";
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(704, 544);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// finishButton
			// 
			this.finishButton.Location = new System.Drawing.Point(624, 544);
			this.finishButton.Name = "finishButton";
			this.finishButton.TabIndex = 3;
			this.finishButton.Text = "&Finish";
			this.finishButton.Click += new System.EventHandler(this.finishButton_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.iiwStep41);
			this.panel1.Controls.Add(this.iiwStep31);
			this.panel1.Controls.Add(this.iiwStep21);
			this.panel1.Controls.Add(this.iiwStep11);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(792, 544);
			this.panel1.TabIndex = 4;
			// 
			// iiwStep31
			// 
			this.iiwStep31.Dock = System.Windows.Forms.DockStyle.Fill;
			this.iiwStep31.Location = new System.Drawing.Point(5, 5);
			this.iiwStep31.Name = "iiwStep31";
			this.iiwStep31.Size = new System.Drawing.Size(782, 534);
			this.iiwStep31.TabIndex = 2;
			this.iiwStep31.Visible = false;
			// 
			// iiwStep21
			// 
			this.iiwStep21.DataObject = null;
			this.iiwStep21.Dock = System.Windows.Forms.DockStyle.Fill;
			this.iiwStep21.Location = new System.Drawing.Point(5, 5);
			this.iiwStep21.Name = "iiwStep21";
			this.iiwStep21.Size = new System.Drawing.Size(782, 534);
			this.iiwStep21.TabIndex = 1;
			this.iiwStep21.Visible = false;
			// 
			// iiwStep11
			// 
			this.iiwStep11.Dock = System.Windows.Forms.DockStyle.Fill;
			this.iiwStep11.Location = new System.Drawing.Point(5, 5);
			this.iiwStep11.Name = "iiwStep12";
			this.iiwStep11.Size = new System.Drawing.Size(782, 534);
			this.iiwStep11.TabIndex = 0;
			// 
			// iiwStep41
			// 
			this.iiwStep41.DataObject = null;
			this.iiwStep41.Dock = System.Windows.Forms.DockStyle.Fill;
			this.iiwStep41.Location = new System.Drawing.Point(5, 5);
			this.iiwStep41.Name = "iiwStep41";
			this.iiwStep41.Size = new System.Drawing.Size(782, 534);
			this.iiwStep41.TabIndex = 3;
			this.iiwStep41.Visible = false;
			// 
			// ImportImageDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.finishButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.backbutton);
			this.Name = "ImportImageDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import Image Wizard";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Null until Next on step 1 or Finish has read a file; after Cancel it may still hold the
		/// bitmap read when step 1 was left.
		/// </summary>
		public Bitmap ImportImage {
			get {
				return importImage;
			}
		}

		private void cancelButton_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void control_StateChanged(object sender, System.EventArgs e) {
			// Compares the exact runtime type, so a subclass of IIWStep1 raising StateChanged
			// would be ignored.
			if (sender.GetType() == typeof (IIWStep1)) {
				if (iiwStep11.IsValidImageFile == true) {
					// ImportAsIs picks exactly one route: true enables Finish to import directly,
					// false enables Next to go through the later pages.
					this.nextButton.Enabled = !this.iiwStep11.ImportAsIs;
					this.finishButton.Enabled = (this.iiwStep11.ImportAsIs);
				}
				else {
					this.nextButton.Enabled = false;
					this.finishButton.Enabled = false;
				}
			}
		}

		private void backbutton_Click(object sender, System.EventArgs e) {
			
			// Step 1
			if (stepIndex == 2) {
				stepIndex--;
				this.iiwStep21.Visible = false;
				this.iiwStep11.Visible = true;
				this.iiwStep31.Visible = false;
				this.iiwStep41.Visible = false;
				this.backbutton.Enabled = false;
				// Next is enabled directly, since step 1 could only have been left with a valid
				// file.
				this.nextButton.Enabled = true;
				this.finishButton.Enabled = false;
			}
			else if (stepIndex == 3) {
				Cursor = System.Windows.Forms.Cursors.WaitCursor;
				stepIndex--;
				this.iiwStep11.Visible = false;
				this.iiwStep21.Visible = true;
				this.iiwStep31.Visible = false;
				this.iiwStep41.Visible = false;
				this.backbutton.Enabled = true;
				this.nextButton.Enabled = true;
				// Step 2 receives the object as step 3 left it, so edits made on step 3 are kept
				// when going back.
				this.iiwStep21.DataObject = this.iiwStep31.DataObject;
				this.finishButton.Enabled = false;
				Cursor = System.Windows.Forms.Cursors.Default;
			}
			else if (stepIndex == 4) {
				stepIndex--;
				this.iiwStep31.DataObject = this.iiwStep41.DataObject;
				this.iiwStep11.Visible = false;
				this.iiwStep21.Visible = false;
				this.iiwStep31.Visible = true;
				this.iiwStep41.Visible = false;
				this.backbutton.Enabled = true;
				this.nextButton.Enabled = true;
				this.finishButton.Enabled = false;
			}
		}

		private void nextButton_Click(object sender, System.EventArgs e) {
			if (stepIndex == 1) {
				// just reset the visibility and bump the step
				stepIndex++;
				this.iiwStep11.Visible = false;
				this.iiwStep21.Visible = true;
				this.iiwStep31.Visible = false;
				this.iiwStep41.Visible = false;
				this.backbutton.Enabled = true;
				this.nextButton.Enabled = true;
				// The file is read again each time this page is left, so returning to step 1 and
				// choosing another file starts over. The bitmap read the last time is released.
				if (this.importImage != null)
					this.importImage.Dispose();
				// Image.FromFile throws if the file is missing or not a readable image, which
				// leaves stepIndex already advanced.
				this.importImage = (Bitmap)Image.FromFile(iiwStep11.ImageFileName);
			
				// Create a StencilObject out of this image
				DataObjects.StencilObject stencilObject = new DataObjects.StencilObject(importImage);
			
				// Send this object to iiwStep21.DataObject
				iiwStep21.DataObject = stencilObject;
				this.finishButton.Enabled = false;
			} 
			else if (stepIndex == 2) {
				Cursor = System.Windows.Forms.Cursors.WaitCursor;
				stepIndex++;
				// Step 3 starts from the object as step 2 left it.
				iiwStep31.DataObject = iiwStep21.DataObject;
				this.iiwStep11.Visible = false;
				this.iiwStep21.Visible = false;
				this.iiwStep31.Visible = true;
				this.iiwStep41.Visible = false;
				this.backbutton.Enabled = true;
				this.nextButton.Enabled = true;
				this.finishButton.Enabled = false;
				Cursor = System.Windows.Forms.Cursors.Default;
			}
			else if (stepIndex == 3) {
				stepIndex++;
				this.iiwStep11.Visible = false;
				this.iiwStep21.Visible = false;
				this.iiwStep31.Visible = false;
				this.iiwStep41.Visible = true;
				this.backbutton.Enabled = true;
				// Step 4 is the last page, so only Back and Finish remain available.
				this.nextButton.Enabled = false;
				this.iiwStep41.DataObject = this.iiwStep31.DataObject;
				this.finishButton.Enabled = true;
			}
		}

		private void finishButton_Click(object sender, System.EventArgs e) {
			// Last step;
			// A bitmap read by an earlier Next on step 1 is released before the result replaces it.
			if (this.importImage != null)
				this.importImage.Dispose();
			if (stepIndex == 1) {
				// On the ImportAsIs route Next was never pressed, so the file is read here.
				this.importImage = (Bitmap)Image.FromFile(iiwStep11.ImageFileName);
				
				// Check to make sure that the image size is within bounds
				Bitmap resized = Belrevo.Lib.Utilities.ResizeUtility.FitImage(this.importImage, 
					Math.Min(Belrevo.Lib.DataObjects.GlobalApplicationSettings.CurrentDocument.Width, importImage.Width), 
					Math.Min(Belrevo.Lib.DataObjects.GlobalApplicationSettings.CurrentDocument.Height, importImage.Height));
				// FitImage is asked for at most the document size: a 2000x1000 image in an 800x600
				// document gets 800x600, while a 400x300 image keeps 400x300. The unresized
				// original is then released.
				importImage.Dispose();
				importImage = resized;
			} else if (stepIndex == 4) {
				Bitmap image = iiwStep41.FinalImage;
				// White is made transparent across the whole final image, from (0,0) over its full
				// width and height.
				this.importImage = Utilities.ImageFilters.MakeTransparent(image, Color.White, new Point(0,0), image.Width, image.Height);
			}
			// OK tells the caller to read ImportImage and LayerName.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		public string LayerName {
			get {
				// Steps 1 and 3 get a name built from the current document's layer number, step 4
				// uses the name from its page, and step 2 gets an empty string.
				if (stepIndex == 1 || stepIndex == 3)
					return "Layer " + Belrevo.Lib.DataObjects.GlobalApplicationSettings.CurrentDocument.GetLayerNumber();
				else if (stepIndex == 4)
					return iiwStep41.LayerName;
				return "";
			}
		}
	}
}
