using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// The layer list of the current stencil, top layer first. Choosing a row makes that layer
	/// the current one of the view and of the layer settings panel; dragging a row onto another
	/// moves the layer to that place.
	/// </summary>
	public class LayerViewControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox layerList;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set while the rows are changed from code, so the selection event does not choose a
		/// layer.
		/// </summary>
		private bool updating;

		/// <summary>
		/// The row pressed with the left button and where, until a drag starts or the button is
		/// released.
		/// </summary>
		private int pressedRow = -1;
		private Point pressedPoint;

		/// <summary>
		/// The drag data format of a dragged layer.
		/// </summary>
		private static readonly string LAYER_FORMAT = typeof(AbstractLayer).FullName;

		public LayerViewControl()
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
					components.Dispose();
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
			this.label1 = new System.Windows.Forms.Label();
			this.layerList = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(190)), ((System.Byte)(181)));
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(148, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = " Layers";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// layerList
			// 
			this.layerList.AllowDrop = true;
			this.layerList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layerList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.layerList.IntegralHeight = false;
			this.layerList.ItemHeight = 18;
			this.layerList.Location = new System.Drawing.Point(0, 16);
			this.layerList.Name = "layerList";
			this.layerList.Size = new System.Drawing.Size(148, 437);
			this.layerList.TabIndex = 1;
			this.layerList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.layerList_DrawItem);
			this.layerList.SelectedIndexChanged += new System.EventHandler(this.layerList_SelectedIndexChanged);
			this.layerList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.layerList_MouseDown);
			this.layerList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.layerList_MouseMove);
			this.layerList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.layerList_MouseUp);
			this.layerList.DragOver += new System.Windows.Forms.DragEventHandler(this.layerList_DragOver);
			this.layerList.DragDrop += new System.Windows.Forms.DragEventHandler(this.layerList_DragDrop);
			// 
			// LayerViewControl
			// 
			this.Controls.Add(this.layerList);
			this.Controls.Add(this.label1);
			this.Name = "LayerViewControl";
			this.Size = new System.Drawing.Size(148, 453);
			this.ResumeLayout(false);

		}
		#endregion

		#region Methods
		/// <summary>
		/// Rebuilds the rows from the current document's layers, top layer first, and marks the
		/// view's current layer. With no document the list is empty.
		/// </summary>
		public void RefreshList()
		{
			updating = true;
			layerList.BeginUpdate();
			layerList.Items.Clear();

			ProjectDocument doc = GlobalApplicationSettings.CurrentDocument;
			if(doc != null)
			{
				for(int i = doc.Layers.Count - 1; i >= 0; i--)
					layerList.Items.Add(doc.Layers[i]);

				// The view may belong to another document while a new window is being opened.
				MasterViewControl view = GlobalApplicationSettings.CurrentView;
				if(view != null && view.Document == doc)
					layerList.SelectedIndex = layerList.Items.IndexOf(view.CurrentLayer);
			}

			layerList.EndUpdate();
			updating = false;
		}

		/// <summary>
		/// Repaints the rows after a layer was renamed.
		/// </summary>
		public void RefreshNames()
		{
			layerList.Invalidate();
		}

		/// <summary>
		/// Selects the layer's row and makes it the current layer of the view and of the layer
		/// settings panel.
		/// </summary>
		public void SetCurrentLayer(AbstractLayer layer)
		{
			updating = true;
			layerList.SelectedIndex = layerList.Items.IndexOf(layer);
			updating = false;

			ChooseLayer(layer);
		}

		/// <summary>
		/// No stencil is open: the list is emptied.
		/// </summary>
		public void Reset()
		{
			updating = true;
			layerList.Items.Clear();
			updating = false;
		}

		/// <summary>
		/// Adds an empty raster layer above the current layer and makes it current; Undo removes
		/// it again.
		/// </summary>
		public void NewLayer()
		{
			ProjectDocument doc = GlobalApplicationSettings.CurrentDocument;
			MasterViewControl view = GlobalApplicationSettings.CurrentView;

			RasterLayer layer = new RasterLayer(doc.Width, doc.Height, "Layer " + doc.GetLayerNumber());
			doc.History.Add(new AddLayerDocCommand(layer, view.CurrentLayer));
			doc.Layers.InsertAbove(layer, view.CurrentLayer);

			RefreshList();
			SetCurrentLayer(layer);
			view.Refresh(true);
			view.Focus();
		}

		/// <summary>
		/// The view works on the layer from now on, the layer settings panel shows it, and the
		/// Modify settings follow its kind (raster or vector).
		/// </summary>
		private void ChooseLayer(AbstractLayer layer)
		{
			// The view moves a vector layer to the Modify tool only while the Modify button is
			// on; its next paint sets the button for the new layer again.
			GlobalApplicationSettings.ToolControl.EnableModify(true);
			GlobalApplicationSettings.CurrentView.CurrentLayer = layer;
			GlobalApplicationSettings.LayerInfo.LoadData(layer);
			GlobalApplicationSettings.ToolSettings.CurrentTool = GlobalApplicationSettings.ToolControl.CurrentTool;
			GlobalApplicationSettings.ToolSettings.RefreshVectorModifyTool();
		}

		/// <summary>
		/// Puts the layer at the place of the layer shown in the given row (the layers between
		/// move by one) and makes it current.
		/// </summary>
		private void MoveLayer(AbstractLayer layer, int row)
		{
			ProjectDocument doc = GlobalApplicationSettings.CurrentDocument;

			doc.Layers.Remove(layer);
			doc.Layers.InsertAt(doc.Layers.Count - row, layer);

			GlobalApplicationSettings.CurrentView.Refresh(true);
			RefreshList();
			SetCurrentLayer(layer);
		}
		#endregion

		#region Event Handlers
		private void layerList_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if(e.Index >= 0)
			{
				AbstractLayer layer = (AbstractLayer)layerList.Items[e.Index];
				using(SolidBrush brush = new SolidBrush(e.ForeColor))
				{
					StringFormat format = new StringFormat();
					format.LineAlignment = StringAlignment.Center;
					format.Trimming = StringTrimming.EllipsisCharacter;
					format.FormatFlags = StringFormatFlags.NoWrap;
					Rectangle text = new Rectangle(e.Bounds.X + 4, e.Bounds.Y, e.Bounds.Width - 4, e.Bounds.Height);
					e.Graphics.DrawString(layer.Name, e.Font, brush, text, format);
					format.Dispose();
				}
			}
			e.DrawFocusRectangle();
		}

		private void layerList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(updating || layerList.SelectedIndex < 0)
				return;
			ChooseLayer((AbstractLayer)layerList.SelectedItem);
		}

		private void layerList_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Left)
				return;
			pressedRow = layerList.IndexFromPoint(e.X, e.Y);
			pressedPoint = new Point(e.X, e.Y);
		}

		private void layerList_MouseMove(object sender, MouseEventArgs e)
		{
			if(pressedRow < 0 || e.Button != MouseButtons.Left)
				return;

			// The drag starts once the pointer leaves the system's drag rectangle around the
			// press.
			Size dragSize = SystemInformation.DragSize;
			Rectangle still = new Rectangle(pressedPoint.X - dragSize.Width / 2, pressedPoint.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);
			if(still.Contains(e.X, e.Y))
				return;

			AbstractLayer layer = (AbstractLayer)layerList.Items[pressedRow];
			pressedRow = -1;
			layerList.DoDragDrop(new DataObject(LAYER_FORMAT, layer), DragDropEffects.Move);

			// The pressed layer is chosen also when the drag ends without a drop.
			SetCurrentLayer(layer);
		}

		private void layerList_MouseUp(object sender, MouseEventArgs e)
		{
			pressedRow = -1;
		}

		private void layerList_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = e.Data.GetDataPresent(LAYER_FORMAT) ? DragDropEffects.Move : DragDropEffects.None;
		}

		private void layerList_DragDrop(object sender, DragEventArgs e)
		{
			if(!e.Data.GetDataPresent(LAYER_FORMAT))
				return;

			// Below the last row counts as the last row, the bottom layer.
			Point p = layerList.PointToClient(new Point(e.X, e.Y));
			int row = layerList.IndexFromPoint(p);
			if(row < 0)
				row = layerList.Items.Count - 1;

			MoveLayer((AbstractLayer)e.Data.GetData(LAYER_FORMAT), row);
		}
		#endregion
	}
}
