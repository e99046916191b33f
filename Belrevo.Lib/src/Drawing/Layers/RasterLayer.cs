using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Security;

using System.Xml.Serialization;

using Belrevo.Lib.Drawing.Commands;

namespace Belrevo.Lib.Drawing.Layers
{
     public class RasterLayer : AbstractLayer
     {
		private Bitmap pushedCanvas = null;
		public RasterLayer(int width, int height, string name) : base(width, height, name){}
		public RasterLayer(int width, int height, string name, int order) : base(width, height, name, order){}
		public RasterLayer(int width, int height, string name, int order, bool visible) : base(width, height, name, order, visible){}
		public RasterLayer(int width, int height, string name, int order, bool visible, Point startingCanvasLocation, Bitmap startingCanvas) : base(width, height, name, order, visible, startingCanvasLocation, startingCanvas){}
		/// <summary>
		/// Cloning gives this layer its own bitmap, apart from the vector layer's canvas.
		/// </summary>
		public RasterLayer(VectorLayer layer, int width, int height) : base(width, height, layer.Name, layer.Order, layer.Visible, new Point(0, 0), (Bitmap)layer.Canvas.Clone()){}

		public override void Dispose()
		{
			 base.Dispose();
			 if (pushedCanvas != null) pushedCanvas.Dispose();
		}

		public override string ToXmlSubString(string imageStoreName)
		{
			 return "\r\n<Layer layerType='raster'>\r\n\t<LayerName>" + SecurityElement.Escape(name) + "</LayerName>\r\n\t<Order>" + order.ToString() + "</Order>\r\n\t<ImageStoreName>" + imageStoreName + "</ImageStoreName>\r\n\t<Visible>" + visible.ToString() + "</Visible>\r\n</Layer>\r\n\t\t\t";
		}

		public void StartPreviewModify()
		{
			 // Frees the previous snapshot so repeated preview sessions don't leak bitmaps.
			 if (pushedCanvas != null) pushedCanvas.Dispose();
			 // The snapshot is a separate copy, so changes to canvas during a preview leave it
			 // untouched.
			 pushedCanvas = (Bitmap)canvas.Clone();
		}

		public void RenderPreviewModifyCommand(AbstractRenderingCommand cmd)
		{
			 if (canvas != null)
			 {
				  canvas.Dispose();
				  canvas = null;
			 }

			 if (localBuffer != null)
			 {
				  localBuffer.Dispose();
				  localBuffer = null;
			 }

			 // Each preview starts again from the snapshot taken in StartPreviewModify, so
			 // successive previews never stack. That method must have run first, or pushedCanvas
			 // is null here.
			 canvas = (Bitmap)pushedCanvas.Clone();
			 localBuffer = Graphics.FromImage(canvas);
			 // Nearest-neighbour, no smoothing and no pixel offset keep drawn pixels hard-edged,
			 // matching the setup used elsewhere on the raster canvas.
			 localBuffer.PixelOffsetMode = PixelOffsetMode.None;
			 localBuffer.SmoothingMode = SmoothingMode.None;
			 localBuffer.InterpolationMode = InterpolationMode.NearestNeighbor;

			 // Rotate, resize-region and recolour commands receive the bitmap itself rather than
			 // the Graphics, so they can read and replace pixels; every other command draws
			 // through localBuffer.
			 if (cmd is RasterRotateRegionCommand || cmd is RasterResizeRegionCommand || cmd is RasterRecolorCommand) cmd.Render(canvas);
			 else cmd.Render(localBuffer);
		}

		public void EndPreviewModify()
		{
			 if (canvas != null)
			 {
				  canvas.Dispose();
				  canvas = null;
			 }

			 if (localBuffer != null)
			 {
				  localBuffer.Dispose();
				  localBuffer = null;
			 }

			 // Restores the snapshot and throws the preview away; a change is kept only when it
			 // goes through AddRenderingCommand.
			 canvas = (Bitmap)pushedCanvas.Clone();
			 localBuffer = Graphics.FromImage(canvas);
			 localBuffer.PixelOffsetMode = PixelOffsetMode.None;
			 localBuffer.SmoothingMode = SmoothingMode.None;
			 localBuffer.InterpolationMode = InterpolationMode.NearestNeighbor;

		}

		public override void AddRenderingCommand(AbstractRenderingCommand cmd)
		{
			 // The command is recorded before it is applied, so RebuildFromCommands replays it in
			 // the same order.
			 base.AddRenderingCommand(cmd);
			 if (cmd is PathRenderingCommand || cmd is TextRenderingCommand || cmd is DeleteRegionRenderingCommand || cmd is ImageRenderingCommand) cmd.Render(localBuffer);
			 else if (cmd is ChangeCanvasSizeCommand)
			 {
				  this.width = ((ChangeCanvasSizeCommand)cmd).NewWidth;
				  this.height = ((ChangeCanvasSizeCommand)cmd).NewHeight;

				  //save animation-canvas to a new image from canvas...
				  Bitmap tCanvas = (Bitmap)this.canvas.Clone();
				  //apply the clip, and if any changes occuured, finalize
				  ClipCanvas(((ChangeCanvasSizeCommand)cmd).Offset, tCanvas);
			 }
			 else if (cmd is ResizeCanvasCommand)
			 {
				  this.width = ((ResizeCanvasCommand)cmd).NewWidth;
				  this.height = ((ResizeCanvasCommand)cmd).NewHeight;
				  //save animation-canvas to a new image from canvas...
				  Bitmap tCanvas = new Bitmap(canvas, width, height);
				  //apply the clip, and if any changes occuured, finalize
				  ClipCanvas(new Point(0, 0), tCanvas);
			 }
			 else if (cmd is ResizeLayerCommand)
			 {
				  int layerWidth = ((ResizeLayerCommand)cmd).NewWidth;
				  int layerHeight = ((ResizeLayerCommand)cmd).NewHeight;

				  //save animation-canvas to a new image from canvas...
				  Bitmap tCanvas = new Bitmap(canvas, layerWidth, layerHeight);
				  // Rebuilds canvas and localBuffer at the layer size before the scaled image is
				  // drawn back.
				  SetupBuffersAndDevices();
				  // Centres the scaled image: a layer 200 wide resized to 100 is drawn at x = (200
				  // - 100) / 2 = 50. A new size larger than the layer gives a negative offset and
				  // crops both edges.
				  localBuffer.DrawImage(tCanvas, new Point((width - layerWidth) / 2, (height - layerHeight) / 2));
				  tCanvas.Dispose();
			 }
			 else if (cmd is FillRasterRenderingCommand || cmd is MoveCanvasRenderingCommand || cmd is FlipMirrorRasterRenderingCommand || cmd is RecolorRasterCommand || cmd is MoveRasterSelectionCommand || cmd is RasterRotateRegionCommand || cmd is RasterResizeRegionCommand || cmd is RasterRecolorCommand)
			 {
				  //we use the canvas as the drawing device
				  cmd.Render(canvas);
			 }
		}

		public override void RebuildFromCommands(int newWidth, int newHeight)
		{
			 // Width and height must be set before SetupBuffersAndDevices, which builds the
			 // buffers at that size. The replay starts at the size the first command met, so the
			 // size commands among them end at newWidth x newHeight and a stencil resize scales
			 // again what was drawn before it.
			 width = commands.Count > 0 ? startSize.Width : newWidth;
			 height = commands.Count > 0 ? startSize.Height : newHeight;
			 //Calling setup buffers will force a re-draw of all commmands TO the buffer... 
			 SetupBuffersAndDevices();

			 //ok, buffers have been set, now, re-do the base drawings...
			 for (int i = 0; i < commands.Count; i++)
			 {
				  AbstractRenderingCommand cmd = commands[i];

				  if (cmd is PathRenderingCommand || cmd is TextRenderingCommand || cmd is DeleteRegionRenderingCommand || cmd is ImageRenderingCommand) cmd.Render(localBuffer);
				  else if (cmd is ChangeCanvasSizeCommand)
				  {
						this.width = ((ChangeCanvasSizeCommand)cmd).NewWidth;
						this.height = ((ChangeCanvasSizeCommand)cmd).NewHeight;

						//save animation-canvas to a new image from canvas...
						Bitmap tCanvas = (Bitmap)this.canvas.Clone();
						//apply the clip, and if any changes occuured, finalize
						ClipCanvas(((ChangeCanvasSizeCommand)cmd).Offset, tCanvas);
				  }
				  else if (cmd is ResizeCanvasCommand)
				  {
						this.width = ((ResizeCanvasCommand)cmd).NewWidth;
						this.height = ((ResizeCanvasCommand)cmd).NewHeight;
						//save animation-canvas to a new image from canvas...
						Bitmap tCanvas = new Bitmap(canvas, width, height);
						//apply the clip, and if any changes occuured, finalize
						ClipCanvas(new Point(0, 0), tCanvas);
				  }
				  else if (cmd is ResizeLayerCommand)
				  {
						int layerWidth = ((ResizeLayerCommand)cmd).NewWidth;
						int layerHeight = ((ResizeLayerCommand)cmd).NewHeight;

						//save animation-canvas to a new image from canvas...
						Bitmap tCanvas = new Bitmap(canvas, layerWidth, layerHeight);
						SetupBuffersAndDevices();
						localBuffer.DrawImage(tCanvas, new Point((width - layerWidth) / 2, (height - layerHeight) / 2));
						tCanvas.Dispose();
				  }
				  else if (cmd is FillRasterRenderingCommand || cmd is MoveCanvasRenderingCommand || cmd is FlipMirrorRasterRenderingCommand || cmd is RecolorRasterCommand || cmd is MoveRasterSelectionCommand || cmd is RasterRotateRegionCommand || cmd is RasterResizeRegionCommand || cmd is RasterRecolorCommand)
				  {
						//we use the canvas as the drawing device...;
						cmd.Render(canvas);
				  }
			 }
		}

		public override void RebuildFromCommands()
		{
			 RebuildFromCommands(this.width, this.height);
		}

		public Bitmap CutData(DeleteRegionRenderingCommand cmd)
		{
			 // The image is copied before the delete command is applied below, so it still holds
			 // the pixels being removed.
			 Region rgn = cmd.GenerateClip();
			 RectangleF bounds = rgn.GetBounds(localBuffer);
			 // Size is the rounded region bounds; a region smaller than half a pixel rounds to 0,
			 // which Bitmap rejects.
			 Bitmap retVal = new Bitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
			 Graphics gr = Graphics.FromImage(retVal);
			 gr.Clear(Color.Transparent);
			 Region lclip = rgn.Clone();
			 // Shifts the clip so the bounds' top-left lands at (0,0); bounds at (30,40) move the
			 // region by (-30,-40).
			 lclip.Translate(-bounds.X, -bounds.Y);
			 gr.SetClip(lclip, CombineMode.Intersect);
			 // Copies the source rectangle matching the bounds onto the origin of the new bitmap,
			 // inside the shifted clip.
			 gr.DrawImage(canvas, 0f, 0f, bounds, GraphicsUnit.Pixel);
			 gr.Dispose();
			 lclip.Dispose();
			 rgn.Dispose();

			 AddRenderingCommand(cmd);
			 return retVal;
		}

		public Bitmap CanvasCutData(Region rgn)
		{
			 RectangleF bounds = rgn.GetBounds(localBuffer);
			 Bitmap retVal = new Bitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
			 Graphics gr = Graphics.FromImage(retVal);
			 gr.Clear(Color.Transparent);
			 Region lclip = rgn.Clone();
			 lclip.Translate(-bounds.X, -bounds.Y);
			 gr.SetClip(lclip, CombineMode.Intersect);
			 gr.DrawImage(canvas, 0f, 0f, bounds, GraphicsUnit.Pixel);
			 gr.Dispose();
			 lclip.Dispose();

			 // SourceCopy makes the transparent fill replace the pixels; under SourceOver a
			 // transparent brush would leave them unchanged.
			 localBuffer.CompositingMode = CompositingMode.SourceCopy;
			 localBuffer.FillRegion(System.Drawing.Brushes.Transparent, rgn);
			 // Restores normal blending for later drawing on this buffer.
			 localBuffer.CompositingMode = CompositingMode.SourceOver;
			 return retVal;
		}

		public Bitmap CopyData(Region rgn)
		{
			 RectangleF bounds = rgn.GetBounds(localBuffer);
			 Bitmap retVal = new Bitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
			 Graphics gr = Graphics.FromImage(retVal);
			 gr.Clear(Color.Transparent);
			 Region lclip = rgn.Clone();
			 lclip.Translate(-bounds.X, -bounds.Y);
			 gr.SetClip(lclip, CombineMode.Intersect);
			 gr.DrawImage(canvas, 0f, 0f, bounds, GraphicsUnit.Pixel);
			 gr.Dispose();
			 lclip.Dispose();
			 return retVal;
		}
     }
}
