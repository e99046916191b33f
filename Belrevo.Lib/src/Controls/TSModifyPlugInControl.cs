/*
 * Modify options panel of six stacked flat buttons that act on the current view's selection. Flip,
 * Mirror and Promote to Layer call the matching view method straight away. Rotate, Coloring and
 * Resize open a modal dialog owned by this panel, then redraw and focus the view whatever the
 * dialog returns. Resize first fills its dialog with the selection's bounds in the document's
 * measurement unit. Each handler expects GlobalApplicationSettings.CurrentView to be set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belrevo.Lib.DialogBoxes;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// Summary description for TSModifyPlugInControl.
	/// </summary>
	public class TSModifyPlugInControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button mirrorButton;
		private System.Windows.Forms.Button flipButton;
		private System.Windows.Forms.Button promoteToLayerButton;
		private System.Windows.Forms.Button resizeButton;
		private System.Windows.Forms.Button rotateButton;
		private System.Windows.Forms.Button coloringButton;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TSModifyPlugInControl()
		{
			// This call is required by the Windows.Forms Designer.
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
		private void InitializeComponent()
		{
			this.mirrorButton = new System.Windows.Forms.Button ();
			this.flipButton = new System.Windows.Forms.Button ();
			this.promoteToLayerButton = new System.Windows.Forms.Button ();
			this.resizeButton = new System.Windows.Forms.Button ();
			this.rotateButton = new System.Windows.Forms.Button ();
			this.coloringButton = new System.Windows.Forms.Button ();
			this.SuspendLayout();
			// 
			// mirrorButton
			// 
			this.mirrorButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.mirrorButton.Location = new System.Drawing.Point(0, 24);
			this.mirrorButton.Name = "mirrorButton";
			this.mirrorButton.Size = new System.Drawing.Size(104, 22);
			this.mirrorButton.TabIndex = 19;
			this.mirrorButton.TabStop = false;
			this.mirrorButton.Text = "Mirror";
			this.mirrorButton.Click += new System.EventHandler(this.mirrorButton_Click);
			// 
			// flipButton
			// 
			this.flipButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.flipButton.Location = new System.Drawing.Point(0, 0);
			this.flipButton.Name = "flipButton";
			this.flipButton.Size = new System.Drawing.Size(104, 22);
			this.flipButton.TabIndex = 18;
			this.flipButton.TabStop = false;
			this.flipButton.Text = "Flip";
			this.flipButton.Click += new System.EventHandler(this.flipButton_Click);
			// 
			// promoteToLayerButton
			// 
			this.promoteToLayerButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.promoteToLayerButton.Location = new System.Drawing.Point(0, 144);
			this.promoteToLayerButton.Name = "promoteToLayerButton";
			this.promoteToLayerButton.Size = new System.Drawing.Size(104, 22);
			this.promoteToLayerButton.TabIndex = 22;
			this.promoteToLayerButton.TabStop = false;
			this.promoteToLayerButton.Text = "Promote to Layer";
			this.promoteToLayerButton.Click += new System.EventHandler(this.promoteToLayerButton_Click);
			// 
			// resizeButton
			// 
			this.resizeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.resizeButton.Location = new System.Drawing.Point(0, 112);
			this.resizeButton.Name = "resizeButton";
			this.resizeButton.Size = new System.Drawing.Size(104, 22);
			this.resizeButton.TabIndex = 23;
			this.resizeButton.TabStop = false;
			this.resizeButton.Text = "Resize...";
			this.resizeButton.Click += new System.EventHandler(this.resizeButton_Click);
			// 
			// rotateButton
			// 
			this.rotateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.rotateButton.Location = new System.Drawing.Point(0, 48);
			this.rotateButton.Name = "rotateButton";
			this.rotateButton.Size = new System.Drawing.Size(104, 22);
			this.rotateButton.TabIndex = 24;
			this.rotateButton.TabStop = false;
			this.rotateButton.Text = "Rotate...";
			this.rotateButton.Click += new System.EventHandler(this.rotateButton_Click);
			// 
			// coloringButton
			// 
			this.coloringButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.coloringButton.Location = new System.Drawing.Point(0, 80);
			this.coloringButton.Name = "coloringButton";
			this.coloringButton.Size = new System.Drawing.Size(104, 22);
			this.coloringButton.TabIndex = 25;
			this.coloringButton.TabStop = false;
			this.coloringButton.Text = "Coloring...";
			this.coloringButton.Click += new System.EventHandler(this.coloringButton_Click);
			// 
			// TSModifyPlugInControl
			// 
			this.Controls.Add(this.coloringButton);
			this.Controls.Add(this.rotateButton);
			this.Controls.Add(this.resizeButton);
			this.Controls.Add(this.promoteToLayerButton);
			this.Controls.Add(this.mirrorButton);
			this.Controls.Add(this.flipButton);
			this.Name = "TSModifyPlugInControl";
			this.Size = new System.Drawing.Size(104, 168);
			this.ResumeLayout(false);

		}
		#endregion

		private void flipButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.FlipCurrentSelection();
			// Handing focus back to the view keeps keyboard input on the canvas after a panel
			// button is pressed.
			GlobalApplicationSettings.CurrentView.Focus();
		}

		private void mirrorButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.MirrorCurrentSelection();
			GlobalApplicationSettings.CurrentView.Focus();
		}

		private void promoteToLayerButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.PromoteCurrentSelection();
			GlobalApplicationSettings.CurrentView.Focus();
		}

		private void recolorButton_Click(object sender, System.EventArgs e)
		{

		}

		private void rotateButton_Click(object sender, System.EventArgs e)
		{
			// The view takes focus before the modal dialog opens, so focus goes back to it when
			// the dialog closes.
			GlobalApplicationSettings.CurrentView.Focus();
			RotateDlg dlg = new RotateDlg ();
			// Whether OK or Cancel is chosen, the view is redrawn and focused again below.
			if (dlg.ShowDialog (this) == DialogResult.OK) // Returns OK if OK is pressed
			{

			}
			GlobalApplicationSettings.CurrentView.Refresh(true);
			GlobalApplicationSettings.CurrentView.Focus();
		}

		private void coloringButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Focus();
			ModifyColoringDlg dlg = new ModifyColoringDlg ();
			// The result does not change what follows; the refresh below runs in both cases.
			if (dlg.ShowDialog (this) == DialogResult.OK) // Returns OK if OK is pressed
			{

			}
			GlobalApplicationSettings.CurrentView.Refresh(true);
			GlobalApplicationSettings.CurrentView.Focus();
		}

		private void resizeButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Focus();
			ModifyResizeDlg dlg = new ModifyResizeDlg ();
			
			// GetBounds gives float bounds, and Truncate cuts each part toward zero, so a width of
			// 10.7 and a height of 4.2 become 10 and 4.
			System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Truncate(
				GlobalApplicationSettings.CurrentView.SelectionPath.GetBounds());

			// The shown sizes are formatted in the document's unit, while OrigWidth and OrigHeight
			// below keep the raw integer sizes from the same truncated bounds.
			dlg.OriginalWidthText = Drawing.MetricConverter.GetSizeString(
				bounds.Width,
				GlobalApplicationSettings.CurrentDocument.MeasurementUnit);
			dlg.OriginalHeightText = Drawing.MetricConverter.GetSizeString(
				bounds.Height,
				GlobalApplicationSettings.CurrentDocument.MeasurementUnit);
			// The dialog gets the unit too, so it can read and convert sizes in the same unit as
			// the texts above.
			dlg.MeasurementUnit = GlobalApplicationSettings.CurrentDocument.MeasurementUnit;
			dlg.OrigWidth = bounds.Width;
			dlg.OrigHeight = bounds.Height;
			
			if (dlg.ShowDialog (this) == DialogResult.OK) // Returns OK if OK is pressed
			{

			}
			// Runs after the modal dialog closes, with either result, so any change to the
			// selection is drawn.
			GlobalApplicationSettings.CurrentView.Refresh(true);
			GlobalApplicationSettings.CurrentView.Focus();
		}
	}
}
