using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;

namespace Belrevo.Lib.DialogBoxes
{
	/// <summary>
	/// Dialog to scale the current selection to a new width and height, keeping its top-left
	/// corner. The canvas shows the scaled selection while the dialog is open; OK keeps the change
	/// (with undo), Cancel drops it.
	/// </summary>
	public class ModifyResizeDlg : ResizeDlg
	{
		/// <summary>
		/// True from the start of the canvas preview until it ends.
		/// </summary>
		private bool previewing = false;

		public ModifyResizeDlg()
		{
			this.Text = "Resize Selection";
			this.Load += new System.EventHandler(this.ModifyResizeDlg_Load);
			this.Closed += new System.EventHandler(this.ModifyResizeDlg_Closed);
		}

		/// <summary>
		/// Starts the preview on the canvas.
		/// </summary>
		private void ModifyResizeDlg_Load(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.StartPreviewModify();
			previewing = true;
			RenderPreview();
		}

		/// <summary>
		/// Ends the preview, which puts the layer back as it was; on OK the scaling is then added
		/// to the layer and to the history, and the selection outline is scaled with it.
		/// </summary>
		private void ModifyResizeDlg_Closed(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.EndPreviewModify();
			previewing = false;

			if(this.DialogResult != DialogResult.OK) return;

			RasterResizeRegionCommand cmd = new RasterResizeRegionCommand((Region)GlobalApplicationSettings.CurrentView.SelectionRegion.Clone(), Width, Height);
			GlobalApplicationSettings.CurrentView.CurrentLayer.AddRenderingCommand(cmd);
			GlobalApplicationSettings.CurrentDocument.History.Add(cmd);

			// The outline is scaled about the top-left corner of its bounds, as the pixels are.
			RectangleF bounds = GlobalApplicationSettings.CurrentView.SelectionPath.GetBounds();
			Matrix m = new Matrix();
			m.Translate(bounds.X, bounds.Y);
			m.Scale(Width / bounds.Width, Height / bounds.Height);
			m.Translate(-bounds.X, -bounds.Y);
			GlobalApplicationSettings.CurrentView.ApplyMatrixToSeletion(m);
			m.Dispose();
		}

		/// <summary>
		/// A box can lose the focus while the dialog closes, after the preview has ended.
		/// </summary>
		protected override void OnNewSize()
		{
			if(previewing) RenderPreview();
		}

		/// <summary>
		/// Shows the selection at the new size. Each preview starts again from the layer as it was
		/// when the dialog opened.
		/// </summary>
		private void RenderPreview()
		{
			RasterResizeRegionCommand cmd = new RasterResizeRegionCommand((Region)GlobalApplicationSettings.CurrentView.SelectionRegion.Clone(), Width, Height);
			GlobalApplicationSettings.CurrentView.RenderPreviewModifyCommand(cmd);
			cmd.Dispose();
		}
	}
}
