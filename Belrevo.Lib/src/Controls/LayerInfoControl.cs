/*
 * Shows one drawing layer at a time and edits it: its name, its visibility, flip, mirror and
 * rotate, and merging or converting the layer. LoadData stores the layer in currentLayer and
 * enables the controls; Reset disables them and clears it. Every handler reads currentLayer, so
 * the handlers depend on LoadData having run first. Each action changes the layer and adds an
 * entry to the current document's History for undo. It then redraws the shared current view and
 * layer list through GlobalApplicationSettings and gives focus back to the view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Controls
{
	// ------------------------------------------------------------------
	/// <summary>
	/// Summary description for LayerInfoControl.
	/// </summary>
	public class LayerInfoControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button hideLayerButton;
		/// <summary>
		/// Has two roles: on a raster layer it merges into the previous layer in the list, and on
		/// any other layer it converts to raster; EnableControl sets its label to match.
		/// </summary>
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TextBox layerName;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button mirrorButton;
		private System.Windows.Forms.Button flipButton;
		private System.Windows.Forms.Button rotateButton;
		private System.Windows.Forms.NumericUpDown rotateUpDown;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// Layer being shown; null before LoadData and after Reset.
		/// </summary>
		private AbstractLayer currentLayer = null;
		// ------------------------------------------------------------------
		public LayerInfoControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The name is committed only when the box loses focus, not per keystroke, so one
			// rename makes one history entry.
			layerName.Leave += new EventHandler(layerName_Leave);
		}
		// ------------------------------------------------------------------
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		// ------------------------------------------------------------------
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LayerInfoControl));
			this.label1 = new System.Windows.Forms.Label();
			this.hideLayerButton = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.button1 = new System.Windows.Forms.Button();
			this.layerName = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.mirrorButton = new System.Windows.Forms.Button();
			this.flipButton = new System.Windows.Forms.Button();
			this.rotateButton = new System.Windows.Forms.Button();
			this.rotateUpDown = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.rotateUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(190)), ((System.Byte)(181)));
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(150, 16);
			this.label1.TabIndex = 8;
			this.label1.Text = " Layer Tools and Settings";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// hideLayerButton
			// 
			this.hideLayerButton.Enabled = false;
			this.hideLayerButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.hideLayerButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.hideLayerButton.ImageIndex = 0;
			this.hideLayerButton.ImageList = this.imageList1;
			this.hideLayerButton.Location = new System.Drawing.Point(8, 56);
			this.hideLayerButton.Name = "hideLayerButton";
			this.hideLayerButton.Size = new System.Drawing.Size(136, 22);
			this.hideLayerButton.TabIndex = 23;
			this.hideLayerButton.TabStop = false;
			this.hideLayerButton.Text = "Hide Layer";
			this.hideLayerButton.Click += new System.EventHandler(this.hideLayerButton_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Red;
			// 
			// button1
			// 
			this.button1.Enabled = false;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button1.ImageIndex = 1;
			this.button1.ImageList = this.imageList1;
			this.button1.Location = new System.Drawing.Point(8, 80);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(136, 22);
			this.button1.TabIndex = 24;
			this.button1.TabStop = false;
			this.button1.Text = "Merge Layer";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// layerName
			// 
			this.layerName.Enabled = false;
			this.layerName.Location = new System.Drawing.Point(48, 24);
			this.layerName.Name = "layerName";
			this.layerName.Size = new System.Drawing.Size(96, 20);
			this.layerName.TabIndex = 26;
			this.layerName.Text = "";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 26);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(48, 16);
			this.label7.TabIndex = 32;
			this.label7.Text = "Name:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mirrorButton
			// 
			this.mirrorButton.Enabled = false;
			this.mirrorButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.mirrorButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.mirrorButton.ImageIndex = 3;
			this.mirrorButton.ImageList = this.imageList1;
			this.mirrorButton.Location = new System.Drawing.Point(8, 136);
			this.mirrorButton.Name = "mirrorButton";
			this.mirrorButton.Size = new System.Drawing.Size(136, 22);
			this.mirrorButton.TabIndex = 34;
			this.mirrorButton.TabStop = false;
			this.mirrorButton.Text = "Mirror";
			this.mirrorButton.Click += new System.EventHandler(this.mirrorButton_Click);
			// 
			// flipButton
			// 
			this.flipButton.Enabled = false;
			this.flipButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.flipButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.flipButton.ImageIndex = 2;
			this.flipButton.ImageList = this.imageList1;
			this.flipButton.Location = new System.Drawing.Point(8, 112);
			this.flipButton.Name = "flipButton";
			this.flipButton.Size = new System.Drawing.Size(136, 22);
			this.flipButton.TabIndex = 33;
			this.flipButton.TabStop = false;
			this.flipButton.Text = "Flip";
			this.flipButton.Click += new System.EventHandler(this.flipButton_Click);
			// 
			// rotateButton
			// 
			this.rotateButton.Enabled = false;
			this.rotateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.rotateButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.rotateButton.ImageIndex = 4;
			this.rotateButton.ImageList = this.imageList1;
			this.rotateButton.Location = new System.Drawing.Point(8, 160);
			this.rotateButton.Name = "rotateButton";
			this.rotateButton.Size = new System.Drawing.Size(80, 22);
			this.rotateButton.TabIndex = 36;
			this.rotateButton.TabStop = false;
			this.rotateButton.Text = "  Rotate";
			this.rotateButton.Click += new System.EventHandler(this.rotateButton_Click);
			// 
			// rotateUpDown
			// 
			this.rotateUpDown.Enabled = false;
			this.rotateUpDown.Location = new System.Drawing.Point(96, 160);
			this.rotateUpDown.Maximum = new System.Decimal(new int[] {
																		 360,
																		 0,
																		 0,
																		 0});
			this.rotateUpDown.Minimum = new System.Decimal(new int[] {
																		 360,
																		 0,
																		 0,
																		 -2147483648});
			this.rotateUpDown.Name = "rotateUpDown";
			this.rotateUpDown.Size = new System.Drawing.Size(48, 20);
			this.rotateUpDown.TabIndex = 35;
			this.rotateUpDown.TabStop = false;
			this.rotateUpDown.Value = new System.Decimal(new int[] {
																	   180,
																	   0,
																	   0,
																	   0});
			// 
			// LayerInfoControl
			// 
			this.Controls.Add(this.rotateButton);
			this.Controls.Add(this.rotateUpDown);
			this.Controls.Add(this.mirrorButton);
			this.Controls.Add(this.flipButton);
			this.Controls.Add(this.layerName);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.hideLayerButton);
			this.Controls.Add(this.label1);
			this.Name = "LayerInfoControl";
			this.Size = new System.Drawing.Size(150, 192);
			((System.ComponentModel.ISupportInitialize)(this.rotateUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		// ------------------------------------------------------------------
		#region Local Methods
		// ------------------------------------------------------------------
		public void EnableControl( bool enable )
		{
			layerName.Enabled = enable;
			flipButton.Enabled = enable;
			mirrorButton.Enabled = enable;
			rotateButton.Enabled = enable;
			rotateUpDown.Enabled = enable;
			hideLayerButton.Enabled = enable;
			button1.Enabled = enable;
			// Without a layer the button keeps whatever label it last had.
			if(currentLayer != null)
			{
				// Any layer that is not raster is offered conversion, matching the else branch of
				// button1_Click.
				if(currentLayer is RasterLayer)
					button1.Text = "Merge Layer";
				else
					button1.Text = "Convert To Raster";
				button1.Enabled = enable;
			}
				
		}
		// ------------------------------------------------------------------
		public void RefreshData()
		{
			// Needs a layer loaded. The hide button's text must reflect Visible, because
			// hideLayerButton_Click decides the toggle direction from that text.
			layerName.Text = currentLayer.Name;
			if( currentLayer.Visible )
				hideLayerButton.Text = "Hide Layer";
			else
				hideLayerButton.Text = "Make Visible";

			EnableControl(true);

			this.Refresh();
		}
		// ------------------------------------------------------------------
		public void LoadData( Belrevo.Lib.Drawing.Layers.AbstractLayer layer )
		{
			currentLayer = layer;
			// Enabling before RefreshData sets button1's label for the new layer's type;
			// RefreshData enables again.
			EnableControl(true);

			RefreshData();
		}
		// ------------------------------------------------------------------
		private void hideLayerButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Focus();
			// The direction comes from the button text, not from currentLayer.Visible, so the text
			// and the layer state must stay in step.
			if( hideLayerButton.Text.IndexOf("Hide") >= 0 )
			{
				hideLayerButton.Text = "Make Visible";
				currentLayer.Visible = false;
			}
			else
			{
				hideLayerButton.Text = "Hide Layer";
				currentLayer.Visible = true;
			}
			GlobalApplicationSettings.CurrentView.Refresh(true);
			GlobalApplicationSettings.CurrentView.Focus();
		}
		// ------------------------------------------------------------------
		private void button1_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Focus();
			if(currentLayer is RasterLayer)
			{
				int index =GlobalApplicationSettings.CurrentDocument.Layers.IndexOf(currentLayer);
				// Does nothing for the first layer in the list or for a single-layer document.
				// Example: with layers [A, B, C] and C current at index 2, C's canvas is drawn
				// onto B at (0,0), C is removed and B becomes current.
				if(GlobalApplicationSettings.CurrentDocument.Layers.Count <= 1 || index == 0)
					return;
				AbstractLayer previousLayer = GlobalApplicationSettings.CurrentDocument.Layers[index-1];
				// The command gets its own copy of the bitmap, so it still holds the pixels after
				// the layer is removed.
				ImageRenderingCommand cmd = new ImageRenderingCommand( (Bitmap)currentLayer.Canvas.Clone(), new Point(0,0) );
				previousLayer.AddRenderingCommand(cmd);
				GlobalApplicationSettings.CurrentDocument.RemoveLayer( currentLayer );
				DeleteLayerDocCmd deleteCmd = new DeleteLayerDocCmd( currentLayer );
				// The deletion and the drawing go into one history entry, so a single undo
				// reverses both.
				GlobalApplicationSettings.CurrentDocument.History.Add( new MergeRasterDocCmd(deleteCmd, cmd ));

				GlobalApplicationSettings.CurrentView.CurrentLayer = previousLayer;
				GlobalApplicationSettings.CurrentView.Refresh(true);
				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(previousLayer);
			}
			else
			{
				// The layer is rasterised at the document's width and height and put at the same
				// index, which keeps the layer order.
				RasterLayer newLayer = new RasterLayer( currentLayer as VectorLayer, GlobalApplicationSettings.CurrentDocument.Width, GlobalApplicationSettings.CurrentDocument.Height);
				int index =GlobalApplicationSettings.CurrentDocument.Layers.IndexOf(currentLayer);
				GlobalApplicationSettings.CurrentDocument.Layers[index] = newLayer;
				GlobalApplicationSettings.CurrentDocument.History.Add( new ConvertToRasterDocCmd( newLayer, currentLayer as VectorLayer));
				// Updated before RefreshData so the panel shows the new raster layer and button1
				// reads "Merge Layer".
				currentLayer = newLayer;
				GlobalApplicationSettings.CurrentView.CurrentLayer = newLayer;
				GlobalApplicationSettings.CurrentView.Refresh(true);
				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(newLayer);
				RefreshData();
			}
			GlobalApplicationSettings.CurrentView.Focus();
		}
		// ------------------------------------------------------------------
		private void flipButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Focus();

			// Source and target regions are both the full canvas, so the whole layer is flipped.
			// The same command object is applied to the layer and stored in history.
			FlipMirrorRasterRenderingCommand cmd = new FlipMirrorRasterRenderingCommand( new Region(  new Rectangle(0,0,currentLayer.Canvas.Width, currentLayer.Canvas.Height) ),
																						 new Region(  new Rectangle(0,0,currentLayer.Canvas.Width, currentLayer.Canvas.Height) ), ModifyActionType.FLIP );
			currentLayer.AddRenderingCommand(cmd);
			GlobalApplicationSettings.CurrentDocument.History.Add( cmd );
			GlobalApplicationSettings.CurrentView.Refresh(true);

			GlobalApplicationSettings.CurrentView.Focus();
		}
		// ------------------------------------------------------------------
		private void mirrorButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Focus();

			// Same full-canvas regions as the flip, with MIRROR as the action.
			FlipMirrorRasterRenderingCommand cmd = new FlipMirrorRasterRenderingCommand( new Region(  new Rectangle(0,0,currentLayer.Canvas.Width, currentLayer.Canvas.Height) ), 
																						 new Region(  new Rectangle(0,0,currentLayer.Canvas.Width, currentLayer.Canvas.Height) ), ModifyActionType.MIRROR);
			currentLayer.AddRenderingCommand(cmd);
			GlobalApplicationSettings.CurrentDocument.History.Add( cmd );
			GlobalApplicationSettings.CurrentView.Refresh(true);
			GlobalApplicationSettings.CurrentView.Focus();
		}
		// ------------------------------------------------------------------
		private void rotateButton_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Focus();

			// The angle comes from the spin box, whose range is -360 to 360 with a default of 180;
			// the decimal is converted to double.
			FlipMirrorRasterRenderingCommand cmd = new FlipMirrorRasterRenderingCommand( (double)rotateUpDown.Value );
			currentLayer.AddRenderingCommand(cmd);
			GlobalApplicationSettings.CurrentDocument.History.Add( cmd );
			GlobalApplicationSettings.CurrentView.Refresh(true);

			GlobalApplicationSettings.CurrentView.Focus();
		}
		// ------------------------------------------------------------------
		private void layerName_Leave(object sender, EventArgs e)
		{
			// An empty name is refused and the field goes back to the current name; nothing is
			// added to history, nor for a name left as it was.
			if(layerName.Text.Length == 0)
				layerName.Text = currentLayer.Name;
			else if(layerName.Text != currentLayer.Name)
			{
				// The undo entry is created while the layer still carries its old name, and the
				// layer list is refreshed after the rename.
				GlobalApplicationSettings.CurrentDocument.History.Add(new UndoRenameDocCmd(currentLayer));
				currentLayer.Name = layerName.Text;
				GlobalApplicationSettings.LayerControl.RefreshNames();
			}
			GlobalApplicationSettings.CurrentView.Focus();
		}
		// ------------------------------------------------------------------
		public void Reset()
		{
			// Disabling runs while currentLayer is still set, so button1 keeps the label for the
			// last layer; the layer is cleared afterwards.
			EnableControl(false);
			currentLayer = null;
			layerName.Text = "";
		}
		// ------------------------------------------------------------------
		#endregion
	}
	// ------------------------------------------------------------------
}
