/*
 * Fill options panel with a single Recolor button that applies a fill to the current layer of the
 * current view. A raster layer gets a RecolorRasterCommand, built from the brush's material if the
 * brush is a material and otherwise from the color wheel's color. Any other layer gets a
 * FillVectorRenderingCommand built from the whole current brush. The command is added to the layer
 * and to the document history, and then the view is redrawn and focused again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belrevo.Lib.DialogBoxes;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// Summary description for TSFillPlugInControl.
	/// </summary>
	public class TSFillPlugInControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Button recolorButton;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TSFillPlugInControl()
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
			this.recolorButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// recolorButton
			// 
			this.recolorButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.recolorButton.Location = new System.Drawing.Point(0, 0);
			this.recolorButton.Name = "recolorButton";
			this.recolorButton.Size = new System.Drawing.Size(104, 22);
			this.recolorButton.TabIndex = 24;
			this.recolorButton.TabStop = false;
			this.recolorButton.Text = "Recolor";
			this.recolorButton.Click += new System.EventHandler(this.recolorButton_Click);
			// 
			// TSFillPlugInControl
			// 
			this.Controls.Add(this.recolorButton);
			this.Name = "TSFillPlugInControl";
			this.Size = new System.Drawing.Size(104, 96);
			this.ResumeLayout(false);

		}
		#endregion

		private void recolorButton_Click(object sender, System.EventArgs e)
		{
			// With no open view there is no layer to fill, so the click does nothing.
			if (GlobalApplicationSettings.CurrentView == null)
				return;

			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			// Only the layer type chooses the command; raster layers get a recolor, all others a
			// vector fill.
			if (GlobalApplicationSettings.CurrentView.CurrentLayer is RasterLayer)
			{
				RecolorRasterCommand rrc = null;
				// A material brush wins over the color wheel; the wheel's color is used only when
				// the brush is not a material.
				if (GlobalApplicationSettings.CurrentBrush.IsMaterial)
					rrc = new RecolorRasterCommand (GlobalApplicationSettings.CurrentBrush.Material);
				else
					rrc = new RecolorRasterCommand (GlobalApplicationSettings.ColorWheelControl.CurrentColor);

				// The layer receives the command to render it, and the same object goes into the
				// history below.
				GlobalApplicationSettings.CurrentView.CurrentLayer.AddRenderingCommand(rrc);

				GlobalApplicationSettings.CurrentDocument.History.Add(rrc);
				
			}
			else
			{
				// The vector fill gets the whole brush, so material and plain colors are handled
				// by the command itself.
				FillVectorRenderingCommand fvrc = new FillVectorRenderingCommand(GlobalApplicationSettings.CurrentBrush);
				GlobalApplicationSettings.CurrentView.CurrentLayer.AddRenderingCommand(fvrc);
			
				GlobalApplicationSettings.CurrentDocument.History.Add(fvrc);

			}

			// Redraws the view so the new command shows before the cursor is restored.
			GlobalApplicationSettings.CurrentView.Refresh(true);

			this.Cursor = System.Windows.Forms.Cursors.Default;

			if (GlobalApplicationSettings.CurrentView != null)
				GlobalApplicationSettings.CurrentView.Focus();

		}
	}
}
