#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Cursors;

#endregion

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// Summary description for MasterViewControl.
	/// </summary>
	public partial class MasterViewControl : System.Windows.Forms.UserControl
	{
		private const int MARGIN_WIDTH = 0;

		private System.Windows.Forms.VScrollBar vertScroll;
		private System.Windows.Forms.HScrollBar horzScroll;

		private System.ComponentModel.Container components = null;


		private System.Windows.Forms.Panel scrollSep;

		/// <summary>
		/// Holds the composed layers at document resolution, not at view resolution.
		/// RenderToBackBuffer creates it lazily at doc.Width by doc.Height. Rebuild disposes it and
		/// sets it to null so that the next recomposition picks up a changed document size.
		/// </summary>
		private System.Drawing.Bitmap backBuffer;
		
		/// <summary>
		/// Clone of the clipboard bitmap that floats under the mouse while mouseInPasteMove is set.
		/// A left click commits it as an ImageRenderingCommand, and Escape disposes it.
		/// </summary>
		private System.Drawing.Bitmap pendingPasteImg;
		private System.Drawing.Bitmap pendingMoveImg;
		/// <summary>
		/// Merged image cached for preview mode. It is rebuilt only when it is null or when
		/// rebuildBuffer is set, so scrolling and zooming in preview reuse it.
		/// </summary>
		private System.Drawing.Bitmap previewImage;

		private System.Drawing.Color  backColor;
		/// <summary>
		/// Fills the back buffer under the layers. It is either a grid or white brush from
		/// BuildGridBrush, or the document's background material from UpdateBackBrushes.
		/// UpdateBackBrushes disposes it without a null check, so it must have been built before
		/// that is called.
		/// </summary>
		private BelrevoBrush backBrush;
		private System.Drawing.Brush  selectionBrush;
		private System.Drawing.Pen    selectionPen;
		private System.Drawing.Pen	  outlinePen;
		/// <summary>
		/// Selection in document coordinates, kept paired with selectRegion: both are null or both
		/// are set. The region is rebuilt from the path whenever the path changes. Methods that
		/// test selectPath and then use selectRegion rely on this pairing.
		/// </summary>
		private GraphicsPath  selectPath;
		private System.Drawing.Region selectRegion;
		private System.Drawing.Region moveInSelectionHomeRegion;

		/// <summary>
		/// Owned by the control once assigned; Dispose disposes it.
		/// </summary>
		private ProjectDocument doc;
		private AbstractLayer   currentLayer;
		/// <summary>
		/// Copy of the last vector layer that was cut or copied in any stencil. PasteAs clones this
		/// object rather than the clipboard payload, so it has to be non-null whenever the
		/// clipboard holds a VectorLayer.
		/// </summary>
		private static VectorLayer pendingPasteVectorLayer;

		/// <summary>
		/// Splits the layers into the composite below the edited layer (BottomBreadImage), the
		/// edited layer itself (Cheese) and the composite above it (TopBreadImage). This lets
		/// DrawSandwich and MoveTheCheese redraw without walking every layer.
		/// </summary>
		private LayerSandwich sandwich;
		/// <summary>
		/// The in-progress drawing object. When a gesture ends, its generated command is added to
		/// the layer and to the history, and the field is set back to null.
		/// </summary>
		private AbstractDrawingCursor cursor;

		private ToolType currentTool;

		/// <summary>
		/// mouseDown marks a press whose release must finish something. OnMouseUp clears it as its
		/// last step, so every release ends the gesture whatever branch ran.
		/// </summary>
		private bool mouseDown;
		private bool mouseBeginMove;
		private bool mouseInResize;
		private bool mouseInSelectionMove;
		private bool mouseInMove;
		private bool mouseInPasteMove;
		private bool mouseInVector;
		private bool mouseInVectorAdd;
		private bool mouseInVectorGrabber;
		private bool mouseInVectorSizeGrabber;
		
		/// <summary>
		/// Set by the add-point menu: true for Add New Line, false for Add New Curve.
		/// </summary>
		private bool vectorAddLine;

		/// <summary>
		/// 0 shows the merged image against the preview material. 1 shows it built with yellow and
		/// red and passed through BitmapFiller.ShowHoles. Preview and FalloutPreview set it.
		/// </summary>
		private int previewType;
		private bool previewMode;
		/// <summary>
		/// While set, between StartPreviewModify and EndPreviewModify, Draw skips the selection
		/// outline.
		/// </summary>
		private bool previewModifyMode;
		/// <summary>
		/// In control coordinates. It is the centre of the floating paste image in Draw.
		/// </summary>
		private Point lastMousePoint;
		/// <summary>
		/// Document point matched against vectorGrabbers to find the marker under the mouse.
		/// deletePointMenuItem_Click passes it as the point to remove.
		/// </summary>
		private Point vectorGrabberPoint;
		/// <summary>
		/// Document point of the last right click that landed on the vector outline.
		/// ModifyVectorCommand uses it to find the segment to change.
		/// </summary>
		private Point modifyVectorPoint;
		private Point deleteVectorPoint;
		/// <summary>
		/// One 6x6 rectangle in document coordinates per path marker, rebuilt on each Draw of a
		/// vector layer. It is set to null when the current layer is not a vector layer, and
		/// right-click handling reads that null as meaning no vector markers are shown.
		/// </summary>
		private Rectangle[] vectorGrabbers;

		/// <summary>
		/// Eight handles in view coordinates around the padded vector bounds, written by Draw in
		/// ShapeBuilder index order 0 to 7.
		/// </summary>
		private Rectangle[] sizeGrabbers;
		private int mouseInVectorSizeIdx;

		/// <summary>
		/// View pixels per document pixel, where 1 is actual size. Every conversion divides by it,
		/// so it must stay positive.
		/// </summary>
		private double zoomRatio;

		/// <summary>
		/// Set by Refresh(true) and cleared by the next paint after it has recomposed backBuffer or
		/// previewImage from the layers.
		/// </summary>
		private bool rebuildBuffer;

		private System.Windows.Forms.ContextMenu modifyVectorMenu;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem insertNewLineMenuItem;
		private System.Windows.Forms.MenuItem insertNewCurveMenuItem;
		private System.Windows.Forms.MenuItem convertToLineMenuItem;
		private System.Windows.Forms.MenuItem convertToCurveMenuItem;

		private System.Windows.Forms.ContextMenu deletePointMenu;
		private System.Windows.Forms.MenuItem deletePointMenuItem;
		
		private System.Windows.Forms.ContextMenu addNewPointMenu;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem addNewCurveMenuItem;


		/// <summary>
		/// Disposes the designer components and the document; the control owns the document once it
		/// is assigned.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();

				if(doc != null) doc.Dispose();
			}
			base.Dispose( disposing );
		}

		public bool PreviewMode
		{
			get { return previewMode; }
			set { previewMode = value; }
		}

		public double ZoomRatio
		{
			get { return zoomRatio; }
		}

		public AbstractLayer CurrentLayer
		{
			get 
			{
				// With no layer chosen yet, it falls back to the document's first layer.
				if(currentLayer == null && doc != null) currentLayer = doc.Layers[0];
				return currentLayer;  
			}
			set 
			{
				currentLayer = value;
				// Choosing a vector layer forces the MODIFY tool through the global tool control.
				// The exception is when the current tool is fill, modify, move, preview, shape or
				// text, since those also act on vector layers.
				if(currentLayer is VectorLayer && CurrentTool != ToolType.FILL && CurrentTool != ToolType.MODIFY && CurrentTool != ToolType.MOVE && CurrentTool != ToolType.PREVIEW && CurrentTool != ToolType.SHAPE && CurrentTool != ToolType.TEXT) GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.MODIFY;
				Refresh(); 
			}
		}

		public ToolType CurrentTool
		{
			get { return currentTool; }
			set 
			{ 
				// Setting the tool updates the mouse cursor and the status message at once through
				// SetCursor.
				currentTool = value;
				SetCursor();
			}
		}

		public ProjectDocument Document
		{
			get { return doc; }
			set 
			{ 
				// A null document is ignored and the current one is kept. Otherwise the first
				// layer becomes current and this control is registered as the document's parent
				// control.
				if(value == null) return;
				doc = value;
				currentLayer = doc.Layers[0];
				doc.ParentControl = this;

				// Titles the parent window with the project name and the zoom percentage, so a
				// zoomRatio of 0.5 gives "Name (50%)". Parent must be non-null at this point.
				Parent.Text = doc.ProjectName + " (" + ((int)(zoomRatio * 100)).ToString() + "%)";
			}
		}

		public Region SelectionRegion
		{
			get { return selectRegion; }
		}

		public GraphicsPath SelectionPath
		{
			get { return selectPath; }
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			this.vertScroll = new System.Windows.Forms.VScrollBar();
			this.horzScroll = new System.Windows.Forms.HScrollBar();
			this.scrollSep = new System.Windows.Forms.Panel();
			this.modifyVectorMenu = new System.Windows.Forms.ContextMenu();
			this.insertNewLineMenuItem = new System.Windows.Forms.MenuItem();
			this.insertNewCurveMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.convertToLineMenuItem = new System.Windows.Forms.MenuItem();
			this.convertToCurveMenuItem = new System.Windows.Forms.MenuItem();
			this.deletePointMenu = new System.Windows.Forms.ContextMenu();
			this.deletePointMenuItem = new System.Windows.Forms.MenuItem();
			this.addNewPointMenu = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.addNewCurveMenuItem = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// vertScroll
			// 
			this.vertScroll.Location = new System.Drawing.Point(296, 176);
			this.vertScroll.Minimum = -20;
			this.vertScroll.Name = "vertScroll";
			this.vertScroll.TabIndex = 0;
			this.vertScroll.Value = -20;
			this.vertScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vertScroll_Scroll);
			// 
			// horzScroll
			// 
			this.horzScroll.Location = new System.Drawing.Point(224, 280);
			this.horzScroll.Minimum = -20;
			this.horzScroll.Name = "horzScroll";
			this.horzScroll.TabIndex = 1;
			this.horzScroll.Value = -20;
			this.horzScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.horzScroll_Scroll);
			// 
			// scrollSep
			// 
			this.scrollSep.Location = new System.Drawing.Point(296, 256);
			this.scrollSep.Name = "scrollSep";
			this.scrollSep.Size = new System.Drawing.Size(16, 16);
			this.scrollSep.TabIndex = 2;
			// 
			// modifyVectorMenu
			// 
			this.modifyVectorMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.insertNewLineMenuItem,
																							 this.insertNewCurveMenuItem,
																							 this.menuItem3,
																							 this.convertToLineMenuItem,
																							 this.convertToCurveMenuItem});
			// 
			// insertNewLineMenuItem
			// 
			this.insertNewLineMenuItem.Index = 0;
			this.insertNewLineMenuItem.Text = "Insert New Line";
			this.insertNewLineMenuItem.Click += new System.EventHandler(this.insertNewLineMenuItem_Click);
			// 
			// insertNewCurveMenuItem
			// 
			this.insertNewCurveMenuItem.Index = 1;
			this.insertNewCurveMenuItem.Text = "Insert New Curve";
			this.insertNewCurveMenuItem.Click += new System.EventHandler(this.insertNewCurveMenuItem_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// convertToLineMenuItem
			// 
			this.convertToLineMenuItem.Index = 3;
			this.convertToLineMenuItem.Text = "Convert To Line";
			this.convertToLineMenuItem.Click += new System.EventHandler(this.convertToLineMenuItem_Click);
			// 
			// convertToCurveMenuItem
			// 
			this.convertToCurveMenuItem.Index = 4;
			this.convertToCurveMenuItem.Text = "Convert To Curve";
			this.convertToCurveMenuItem.Click += new System.EventHandler(this.convertToCurveMenuItem_Click);
			// 
			// deletePointMenu
			// 
			this.deletePointMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.deletePointMenuItem});
			// 
			// deletePointMenuItem
			// 
			this.deletePointMenuItem.Index = 0;
			this.deletePointMenuItem.Text = "Delete Point";
			this.deletePointMenuItem.Click += new System.EventHandler(this.deletePointMenuItem_Click);
			// 
			// addNewPointMenu
			// 
			this.addNewPointMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuItem1,
																							this.addNewCurveMenuItem});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "Add New Line";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// addNewCurveMenuItem
			// 
			this.addNewCurveMenuItem.Index = 1;
			this.addNewCurveMenuItem.Text = "Add New Curve";
			this.addNewCurveMenuItem.Click += new System.EventHandler(this.addNewCurveMenuItem_Click);
			// 
			// MasterViewControl
			// 
			this.Controls.Add(this.scrollSep);
			this.Controls.Add(this.horzScroll);
			this.Controls.Add(this.vertScroll);
			this.Name = "MasterViewControl";
			this.Size = new System.Drawing.Size(352, 296);
			this.Load += new System.EventHandler(this.MasterViewControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void MasterViewControl_Load(object sender, System.EventArgs e)
		{
			// User-drawn, double-buffered painting without a separate background erase lets every
			// paint clear and redraw the whole surface without flicker.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.POSN].Text = "Position: (--, --)";
		}

		protected override void OnLeave(EventArgs e)
		{
			// Position and tool hints only have meaning while the control has focus, so they are
			// reset to their idle text.
			base.OnLeave(e);
			GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Ready";
			GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.POSN].Text = "Position: (--, --)";
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Same reset when the pointer leaves, so the last position does not stay on the status
			// bar.
			base.OnMouseLeave (e);
			GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Ready";
			GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.POSN].Text = "Position: (--, --)";
		}

		#region Renderer
		/// <summary>
		/// Disposes the back buffer so that RenderToBackBuffer recreates it at the current document
		/// size. RenderScrollBars runs before and after the repaint because CalcViewOffsetPt reads
		/// the bars' Visible state, and the second pass lays the bars out again after the first has
		/// changed it.
		/// </summary>
		public void Rebuild()
		{
			if(backBuffer != null)
			{
				backBuffer.Dispose();
				backBuffer = null;
			}

			RenderScrollBars();
			Refresh(true);
			RenderScrollBars();

			// Shows the size of the global current document, not of doc, in the status bar.
			GlobalApplicationSettings.AppStatusBar.Panels[(int)GlobalApplicationSettings.PANELS.SIZE].Text = GlobalApplicationSettings.CurrentDocument.SizeString;
		}

		/// <summary>
		/// true forces the layers to be composed again on the next paint. false only blits the
		/// cached buffer and redraws the overlays, which is enough for cursor movement and
		/// scrolling.
		/// </summary>
		public void Refresh(bool redraw)
		{
			if(redraw) 
				rebuildBuffer = true;

			Refresh();
		}

		/// <summary>
		/// Left empty so the background is not erased. DrawPreview and Draw both clear with the
		/// workspace colour themselves.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
		
			if(previewMode)
				DrawPreview(e.Graphics);
			else
				Draw(e.Graphics);
		}

		/// <summary>
		/// previewType values other than 0 and 1 leave any existing previewImage as it is.
		/// </summary>
		private void DrawPreview(Graphics g)
		{
			if(this.previewType == 0)
			{
				if(previewImage == null || rebuildBuffer)
				{
					if (rebuildBuffer && previewImage != null)
						previewImage.Dispose();

					previewImage = doc.BuildMergedImage(GlobalApplicationSettings.BgPreviewMat);
				}
			}
			else if(previewType == 1)
			{
				if(previewImage == null || rebuildBuffer)
				{
					if (rebuildBuffer && previewImage != null)
						previewImage.Dispose();

					previewImage = doc.BuildMergedImage(Color.Yellow, Color.Red);
					BitmapFiller.ShowHoles(previewImage, Color.Yellow, Color.Black, Color.Red, Color.White);
				}
			}

			// The image is drawn at GetDocPoint, which is in document units, and the scale
			// transform multiplies that offset too. For example, at zoom 2 with the horizontal bar
			// at 100 the offset is 50, GetDocPoint gives -50, and the image lands at -100 view
			// pixels.
			if(zoomRatio != 1)
			{
				Matrix m = new Matrix();
				m.Scale((float)zoomRatio, (float)zoomRatio);
				g.Transform = m;
			}

			g.Clear(SystemColors.AppWorkspace);
			g.DrawImage(previewImage, GetDocPoint());

			// Resets the transform so that later drawing on this Graphics is unscaled.
			g.Transform = new Matrix();
			rebuildBuffer = false;
		}

		/// <summary>
		/// The order of steps sets the stacking: clear, recompose if flagged, blit, then cursor,
		/// paste image, move image, selection outline and vector handles, each drawn over the
		/// previous ones. It also refreshes the tool control's enabled state on every paint.
		/// </summary>
		private void Draw(Graphics g)
		{
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			
			g.Clear(SystemColors.AppWorkspace);
			
			// With no document, only the workspace colour is shown.
			if(doc == null) return;

			if(rebuildBuffer)
			{
				RenderToBackBuffer();
				rebuildBuffer = false;
			}

            Flip(g);

			Point p = GetDocPoint();

			if(cursor != null )
			{
				Matrix m;				
				
				// Matrix.Translate prepends by default, so a document point (x, y) maps to ((x +
				// p.X) * zoom, (y + p.Y) * zoom). The cursor can therefore render in document
				// coordinates. When zoomed in, the offset is shifted back by half a document
				// pixel.
				m = new Matrix();
				if (zoomRatio != 1) m.Scale((float)zoomRatio, (float)zoomRatio);
				if (zoomRatio > 1) m.Translate(p.X - 0.5f, p.Y - 0.5f);
				else m.Translate(p.X, p.Y);
				g.Transform = m;
				cursor.Render(g);

				g.Transform = new Matrix();
			}

			if( mouseInPasteMove )
			{
				// The paste image is centred on the mouse in view space. A 100x40 image at zoom 2
				// starts 100 and 40 pixels up and left of the pointer and is drawn 200x80. Width/2
				// is integer division, so a width of 101 also gives 50.
				Point pt = lastMousePoint;
				pt.X -= (int)(pendingPasteImg.Width/2*zoomRatio);
				pt.Y -= (int)(pendingPasteImg.Height/2*zoomRatio);

				Rectangle src = new Rectangle(0,0,pendingPasteImg.Width, pendingPasteImg.Height);
				Rectangle dst = new Rectangle(pt.X,pt.Y,(int)(pendingPasteImg.Width*zoomRatio), (int)(pendingPasteImg.Height*zoomRatio));
				g.DrawImage(pendingPasteImg, dst, src, GraphicsUnit.Pixel);
			}

			if( mouseInSelectionMove )
			{
				// The moving selection image is anchored at the top-left of the selection bounds,
				// converted from document to view coordinates.
				Point pt = TranslateBufferPtToViewPt((int)selectPath.GetBounds().X, (int)selectPath.GetBounds().Y);

				Rectangle src = new Rectangle(0,0,pendingMoveImg.Width, pendingMoveImg.Height);
				Rectangle dst = new Rectangle(pt.X,pt.Y,(int)(pendingMoveImg.Width*zoomRatio), (int)(pendingMoveImg.Height*zoomRatio));
				g.DrawImage(pendingMoveImg, dst, src, GraphicsUnit.Pixel);
			}

			if(selectPath != null && previewModifyMode == false)
			{
				// The path is cloned so that the transform to view space leaves selectPath in
				// document coordinates.
				GraphicsPath path = (GraphicsPath)selectPath.Clone();

				Matrix m;				
				m = new Matrix();
				if (zoomRatio != 1) m.Scale((float)zoomRatio, (float)zoomRatio);
				if (zoomRatio > 1) m.Translate(p.X - 0.5f, p.Y - 0.5f);
				else m.Translate(p.X, p.Y);
				
				path.Transform(m);

				g.DrawPath(selectionPen, path);
				path.Dispose();

				// If something is selected, then we can obviously modify the selection
				GlobalApplicationSettings.ToolControl.EnableModify(true);
			}
			else
				GlobalApplicationSettings.ToolControl.EnableModify(currentLayer is VectorLayer);

			#region Render Vector Shapes
			if(currentLayer is VectorLayer)
			{
				// A vector layer is hidden during drag edits, and while hidden its markers, size
				// handles and button updates are skipped.
				if(currentLayer.Visible == false)
					return;

				PointF[] markers = ((VectorLayer)currentLayer).Markers;
				byte[] types = ((VectorLayer)currentLayer).Types;

				if(markers == null || markers.Length == 0) return;

				vectorGrabbers = new Rectangle[markers.Length];
				// Within a Bezier run, two control points are followed by an end point. The
				// counter draws the first two as circles and the third as a square, then resets.
				// For example, types Start, Bezier, Bezier, Bezier draw square, circle, circle,
				// square.
				int linePairCounter = 0;

				if(markers != null)
				{
					for(int i = 0; i < markers.Length; i++)
					{
						// The hit rectangle stays in document coordinates for matching against
						// vectorGrabberPoint, while the marker is drawn at the matching view
						// point.
						Rectangle r = new Rectangle((int)markers[i].X - 3, (int)markers[i].Y - 3, 6, 6);
						Point pt = TranslateBufferPtToViewPt((int)markers[i].X, (int)markers[i].Y);

						if((types[i] & (byte)PathPointType.Bezier) == (byte)PathPointType.Bezier)
						{
							if(linePairCounter < 2)
							{
								g.FillEllipse(Brushes.White, pt.X - 3, pt.Y - 3, 6, 6);
								g.DrawEllipse(Pens.Green, pt.X - 3, pt.Y - 3, 6, 6);
								linePairCounter++;
							}
							else
							{
								g.FillRectangle(Brushes.White, pt.X - 3, pt.Y - 3, 6, 6);
								g.DrawRectangle(Pens.Green, pt.X - 3, pt.Y - 3, 6, 6);
								linePairCounter = 0;
							}
						}
						else
						{
							g.FillRectangle(Brushes.White, pt.X - 3, pt.Y - 3, 6, 6);
							g.DrawRectangle(Pens.Green, pt.X - 3, pt.Y - 3, 6, 6);
						}
			
						vectorGrabbers[i] = r;
					}
				}

				// The size handles sit on the path bounds padded by 15 document units on every
				// side, then converted to view space. Because of that padding they do not overlap
				// the markers on the path's outer edge.
				RectangleF paddedBounds = ((VectorLayer)currentLayer).CurrentPath.GetBounds();
				paddedBounds.Inflate(15, 15);
				Rectangle bounds = TranslateBufferRectToViewRect(Rectangle.Truncate(paddedBounds));
				for(int i = 0; i < 8; i++)
				{					
					Rectangle rect = ShapeBuilder.GetRectFromRectIdx(bounds, i, 6, 6);
					g.FillRectangle(Brushes.White, rect);
					g.DrawRectangle(Pens.Blue, rect);
					sizeGrabbers[i] = rect;
				}

				//othe controls that can be enabled because we're dealing with vectors
				GlobalApplicationSettings.ToolControl.EnableButtonsByType(true, true);
				GlobalApplicationSettings.ToolControl.EnableModify(true);
			}
			else
			{
				GlobalApplicationSettings.ToolControl.EnableButtonsByType(true, false);
				// Raster layers have no markers. The null tells the right-click handling to skip
				// the vector menus.
				vectorGrabbers = null;
			}
			#endregion
		}

		/// <summary>
		/// Uses the same scale-and-offset scheme as DrawPreview, so a backBuffer at document
		/// resolution appears at the current zoom.
		/// </summary>
		private void Flip(Graphics g)
		{
			if(zoomRatio != 1)
			{
				Matrix m = new Matrix();
				m.Scale((float)zoomRatio, (float)zoomRatio);
				g.Transform = m;
			}

			g.DrawImage(backBuffer, GetDocPoint());

			g.Transform = new Matrix();
		}

		/// <summary>
		/// The buffer is filled with backBrush and each visible layer's canvas is drawn at the
		/// origin in list order, so later layers cover earlier ones. Hidden layers are skipped
		/// entirely.
		/// </summary>
		private void RenderToBackBuffer()
		{
			Graphics g = null;

			if(backBuffer == null)
			{
				backBuffer = new Bitmap(doc.Width, doc.Height);
				g = Graphics.FromImage(backBuffer);
				g.Clear(backColor);
			}
			else
				g = Graphics.FromImage(backBuffer);

			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;

			g.FillRectangle(backBrush.Brush, new Rectangle(0,0,doc.Width, doc.Height));

			for(int i = 0; i < doc.Layers.Count; i++)
			{
				if(doc.Layers[i].Visible == false) continue;
				g.DrawImage(doc.Layers[i].Canvas,0,0);
			}

			g.Dispose();
			g = null;
		}

		/// <summary>
		/// Recomposes the back buffer with the edited layer shifted by offset, in document pixels,
		/// between the below and above composites. It then draws straight onto the control through
		/// CreateGraphics instead of waiting for OnPaint. rebuildBuffer is left untouched.
		/// </summary>
		private void MoveTheCheese(Point offset)
		{
			if(sandwich == null) return;

			Graphics g = Graphics.FromImage(backBuffer);
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
						
			g.FillRectangle(backBrush.Brush, 0, 0, backBuffer.Width, backBuffer.Height);
			if(sandwich.BottomBreadImage != null) g.DrawImage(sandwich.BottomBreadImage,0,0);
			g.DrawImage(sandwich.Cheese.Canvas, offset.X, offset.Y);
			if(sandwich.TopBreadImage != null) g.DrawImage(sandwich.TopBreadImage,0,0);
			g.Dispose();

			g = this.CreateGraphics();
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;

			if(zoomRatio != 1)
			{
				Matrix m = new Matrix();
				m.Scale((float)zoomRatio, (float)zoomRatio);
				g.Transform = m;
			}

			Point p = GetDocPoint();

			// TranslateTransform adds to the transform. The later call with (0, 0) has no effect.
			g.TranslateTransform(p.X, p.Y);
			g.DrawImage(backBuffer, 0, 0);
			g.TranslateTransform(0, 0);
			g.Dispose();
		}

		/// <summary>
		/// Renders the cursor's command into the edited layer, then recomposes only the part of the
		/// back buffer the stroke can touch. That part is copied to the screen, clipped to any
		/// selection.
		/// </summary>
		private void DrawSandwich()
		{
			if(cursor == null || sandwich == null) return;

			sandwich.Cheese.Render(cursor.GetGeneratedCommand());			

			Graphics g = Graphics.FromImage(backBuffer);
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;

			RectangleF r = cursor.GetRectangle();
			// Pads the cursor rectangle by the pen size on each side, so (10,10,20,20) with pen
			// size 4 becomes (6,6,28,28) and the pen's outer edge is included.
			r = RectangleF.Inflate(r, GlobalApplicationSettings.PenSize, GlobalApplicationSettings.PenSize);

			g.FillRectangle(backBrush.Brush, r);
			if(sandwich.BottomBreadImage != null) g.DrawImage(sandwich.BottomBreadImage, r, r, GraphicsUnit.Pixel);			
			g.DrawImage(sandwich.Cheese.Canvas, r, r, GraphicsUnit.Pixel);
			if(sandwich.TopBreadImage != null) g.DrawImage(sandwich.TopBreadImage, r, r, GraphicsUnit.Pixel);
			g.Dispose();

			g = this.CreateGraphics();
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.NearestNeighbor;

			Point p = GetDocPoint();

			GraphicsPath path = null;
			
			// The clip path is built in view coordinates with the same matrix Draw uses. The
			// outline below is drawn from the untransformed selectPath under the Graphics
			// transform, so both line up.
			if(selectPath != null)
			{
				path = (GraphicsPath)selectPath.Clone();
				
				Matrix m;
				
				m = new Matrix();
				if (zoomRatio != 1) m.Scale((float)zoomRatio, (float)zoomRatio);
				if (zoomRatio > 1) m.Translate(p.X - 0.5f, p.Y - 0.5f);
				else m.Translate(p.X, p.Y);
				path.Transform(m);
				
				g.SetClip(path);	
			}
			
			if(zoomRatio != 1)
			{
				Matrix m = new Matrix();
				m.Scale((float)zoomRatio, (float)zoomRatio);
				g.Transform = m;
			}
			
			g.TranslateTransform(p.X, p.Y);
			g.DrawImage(backBuffer, r, r, GraphicsUnit.Pixel);
			g.TranslateTransform(0, 0);
				
			if(selectPath != null)
			{
				g.DrawPath(selectionPen, selectPath);
				path.Dispose();
			}
			g.Dispose();
		}

		#endregion

		#region Event Handler Overrides
		protected override void OnResize(EventArgs e)
		{
			// The bars are laid out before and after the repaint, for the same reason as in
			// Rebuild.
			base.OnResize (e);
			
			RenderScrollBars();
			Refresh();
			RenderScrollBars();
		}

		/// <summary>
		/// The move-like states are checked first, so hovering a vector handle, a floating paste or
		/// an active move overrides the tool's own cursor. Within that group the message follows
		/// the order of the flags tested.
		/// </summary>
		public void SetCursor()
		{
			if(currentTool == ToolType.MOVE || mouseInVectorGrabber || mouseInPasteMove || mouseInMove || mouseInVectorAdd || mouseInVectorSizeGrabber)
			{
				this.Cursor = Cursors.BelrevoCursors.MoveCursor;

				if(mouseInVectorGrabber)
				{
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Hold down the left mouse button and drag to move point.";
				}
				else if(mouseInPasteMove)
				{
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Left-click to complete the paste operation.";
				}
				else if(mouseInMove)
				{
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Release the mouse button to complete operation.";
				}
				else if(mouseInVectorAdd)
				{
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Right-click for a menu of options.";
				}
				else if(mouseInVectorSizeGrabber)
				{
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Hold down the left mouse button and drag to resize.";
				}
				else
				{
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Hold down the left mouse button and drag to move layer.";
				}
			}
			else if(currentTool == ToolType.SELECT)
			{
				this.Cursor = Cursors.BelrevoCursors.SelectCursor;

				if(GlobalApplicationSettings.SelectShape == SelectShapeType.AUTOMATIC) 
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Left-click in the area you wish to select.";
				else 
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Hold down the left mouse button and drag to draw the selection marquee.";
			}
			else if(currentTool == ToolType.PEN)
			{
				this.Cursor = Cursors.BelrevoCursors.PenCursor;
				GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Hold down the left mouse button and drag to draw.";
			}
			else if(currentTool == ToolType.ERASER)
			{
				this.Cursor = Cursors.BelrevoCursors.EraserCursor;
				GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Hold down the left mouse button and drag to erase.";
			}
			else if(currentTool == ToolType.FILL)
			{
				this.Cursor = Cursors.BelrevoCursors.FillCursor;
				GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Left-click in the area you wish to fill.";
			}
			else if(currentTool == ToolType.SHAPE || mouseInVector)
			{
				this.Cursor = Cursors.BelrevoCursors.ShapeCursor;
				
				if(mouseInVector)
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Right-click for a list of options.";
				else
					GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Hold down the left mouse button and drag to draw a shape.";
			}
			else if(currentTool == ToolType.TEXT || mouseInVector)
			{
				this.Cursor = Cursors.BelrevoCursors.TextCursor;
				GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Left-click where you want the text to be placed.";
			}
			else if(currentTool == ToolType.DROPPER)
			{
				this.Cursor = Cursors.BelrevoCursors.DropperCursor;
				GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Left-click a color you want to be selected.";
			}
			else
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
				GlobalApplicationSettings.AppStatusBar.Panels[(int)DataObjects.GlobalApplicationSettings.PANELS.MSG].Text = "Ready";
			}
		}
		#endregion

		/// <summary>
		/// Compares the document size with the visible area in document units, meaning the control
		/// size minus the other bar divided by zoom. For example, with an 800-wide document, a
		/// 500-wide control, a 17-wide vertical bar and zoom 1, 483 is less than 800, so the
		/// horizontal bar is shown.
		/// </summary>
		private void RenderScrollBars()
		{
			if(doc == null) return;
			
			if(doc.Width > (int)((this.Width - vertScroll.Width)/zoomRatio) && doc.Height > (int)((this.Height - horzScroll.Height)/zoomRatio) )
			{
				horzScroll.Left = 0;
				horzScroll.Top = Height - horzScroll.Height;
				horzScroll.Width = this.Width - vertScroll.Width;

				vertScroll.Top = 0;
				vertScroll.Left = Width - vertScroll.Width;
				vertScroll.Height = this.Height - horzScroll.Height;

				scrollSep.Left = vertScroll.Left;
				scrollSep.Top = horzScroll.Top;
				
				horzScroll.Minimum = 0;
				// The range is the zoomed document extent plus the other bar's thickness, and
				// LargeChange is the control size less 20, floored at 0. With the numbers above,
				// Maximum is 817 and LargeChange is 480, and a Value above 337 snaps back to 0.
				horzScroll.Maximum = (int)(doc.Width * zoomRatio) + vertScroll.Width;
				horzScroll.SmallChange = 10;

				if(this.Width < horzScroll.Maximum) horzScroll.LargeChange = Math.Max(Width - 20, 0);
				else horzScroll.LargeChange = Math.Max(horzScroll.Maximum - 20, 0);

				vertScroll.Minimum = 0;
				vertScroll.Maximum = (int)(doc.Height * zoomRatio) + horzScroll.Height;
				vertScroll.SmallChange = 10;
				if(Height < vertScroll.Maximum) vertScroll.LargeChange = Math.Max(Height - 20, 0);
				else vertScroll.LargeChange = Math.Max(vertScroll.Maximum - 20, 0);

				if(horzScroll.Value > (horzScroll.Maximum - horzScroll.LargeChange) ) horzScroll.Value = 0;
				if(vertScroll.Value > (vertScroll.Maximum - vertScroll.LargeChange) ) vertScroll.Value = 0;

				horzScroll.Visible =  true;
				vertScroll.Visible = true;
				scrollSep.Visible = true;
			}
			else if(doc.Width > (int)((this.Width - vertScroll.Width)/zoomRatio) )
			{
				horzScroll.Left = 0;
				horzScroll.Top = Height - horzScroll.Height;
				horzScroll.Width = this.Width;

				horzScroll.Minimum = 0;
				horzScroll.Maximum = (int)(doc.Width * zoomRatio) + vertScroll.Width;
				horzScroll.SmallChange = 10;

				if(this.Width < horzScroll.Maximum) horzScroll.LargeChange = Math.Max(Width - 20, 0);
				else horzScroll.LargeChange = Math.Max(horzScroll.Maximum - 20, 0);

				if(horzScroll.Value > (horzScroll.Maximum - horzScroll.LargeChange) ) horzScroll.Value = 0;

				horzScroll.Visible = true;
				vertScroll.Visible = false;
				scrollSep.Visible = false;

			}
			else if(doc.Height > (int)((this.Height - horzScroll.Height)/zoomRatio) )
			{
				vertScroll.Top = 0;
				vertScroll.Left = Width - vertScroll.Width;
				vertScroll.Height = this.Height;

				vertScroll.Minimum = 0;
				vertScroll.Maximum = (int)(doc.Height * zoomRatio) + horzScroll.Height;
				vertScroll.SmallChange = 10;
				if(Height < vertScroll.Maximum) vertScroll.LargeChange = Math.Max(Height - 20, 0);
				else vertScroll.LargeChange = Math.Max(vertScroll.Maximum - 20, 0);

				if(vertScroll.Value > (vertScroll.Maximum - vertScroll.LargeChange) ) vertScroll.Value = 0;

				horzScroll.Visible = false;
				vertScroll.Visible = true;
				scrollSep.Visible = false;
			}
			else
			{
				horzScroll.Visible = false;
				vertScroll.Visible = false;
				scrollSep.Visible = false;
			}
		}

		/// <summary>
		/// CalcViewOffsetPt reads the bar value directly, so storing it and repainting from the
		/// cached buffer is enough.
		/// </summary>
		private void vertScroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			vertScroll.Value = e.NewValue;
			Refresh();
		}

		private void horzScroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			horzScroll.Value = e.NewValue;
			Refresh();
		}

		private void vertScroll_MouseEnter(object sender, System.EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		private void horzScroll_MouseEnter(object sender, System.EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// The zoom keys work even in preview mode; every key after the previewMode check needs
		/// editing to be active.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);

			if(e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Add) ZoomIn();
			if(e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.Subtract) ZoomOut();

			if(previewMode) return;				//ONLY KEYS THAT REQUIRE WRITE TO BE IN EFFECT

			// Single-letter tool shortcuts apply only with no modifier held and no mouse button
			// down, so the tool cannot change in the middle of a gesture.
			if(!e.Control && !e.Alt && !e.Shift && !mouseDown)
			{
				if(e.KeyCode == Keys.P)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.PEN; 
				}
				else if(e.KeyCode == Keys.S)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.SELECT; 
				}
				else if(e.KeyCode == Keys.H)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.SHAPE; 
				}
				else if(e.KeyCode == Keys.V)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.MOVE; 
				}
				else if(e.KeyCode == Keys.M)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.MODIFY;
				}
				else if(e.KeyCode == Keys.E)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.ERASER; 
				}
				else if(e.KeyCode == Keys.F)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.FILL; 
				}
				else if(e.KeyCode == Keys.T)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.TEXT; 
				}
				else if(e.KeyCode == Keys.I)
				{
					GlobalApplicationSettings.ToolControl.ImportImage();
				}
				else if(e.KeyCode == Keys.R)
				{
					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.PREVIEW; 
				}
			}

			if(e.KeyCode == Keys.D && e.Control) 
				Deselect();
			
			if(e.KeyCode == Keys.Z && e.Control) 
				Undo();

			if(e.KeyCode == Keys.A && e.Control) 
				SelectAll();

			// Escape abandons a floating paste and disposes its image without adding anything to
			// the history.
			if(e.KeyCode == Keys.Escape && mouseInPasteMove) 
			{
				pendingPasteImg.Dispose();
				pendingPasteImg = null;
				mouseInPasteMove = false;
				Refresh();
			}
			// Escape in dropper mode drops the tested colour and returns to the tool used before
			// the dropper.
			if(e.KeyCode == Keys.Escape && currentTool == ToolType.DROPPER)
			{
				GlobalApplicationSettings.ColorWheelControl.ResetTestColor();
				GlobalApplicationSettings.ToolControl.CurrentTool = GlobalApplicationSettings.ToolControl.LastTool;
				GlobalApplicationSettings.ToolControl.EnableButtons(true);
			}
		}

		#region Tool Routines

		/// <summary>
		/// Stage 0 takes the colour under a click from the current layer's own canvas, not the
		/// composite, and ignores fully transparent pixels. It then restores the previous tool.
		/// Stage 1 only shows the hovered colour as a test colour.
		/// </summary>
		public void DoDropper(int mouseX, int mouseY, int stage)
		{
			Point p = TranslateViewPointToDocPoint(mouseX, mouseY);

			if(stage == 0)	// Left click
			{
				// A point outside the canvas would make GetPixel throw.
				if(p.X >= doc.Width || p.X < 0 || p.Y >= doc.Height || p.Y < 0) return;
				Color color = currentLayer.Canvas.GetPixel(p.X, p.Y);
				if(color.A == 0) return;
				GlobalApplicationSettings.ColorWheelControl.SetColor(color);
				GlobalApplicationSettings.ToolControl.CurrentTool = GlobalApplicationSettings.ToolControl.LastTool;
				GlobalApplicationSettings.ToolControl.EnableButtons(true);
			}
			else if(stage == 1)	// move with left mouse button over control
			{
				if(p.X >= doc.Width || p.X < 0 || p.Y >= doc.Height || p.Y < 0) return;
				if(currentLayer == null) return;
				Color color = currentLayer.Canvas.GetPixel(p.X, p.Y);
				GlobalApplicationSettings.ColorWheelControl.TestColor(color);
			}
		}

		/// <summary>
		/// Text takes two clicks. The first opens the dialog and creates a TextCursor, and
		/// mouseInMove marks that text is pending. Stage 1 moves it with the mouse, and the second
		/// click fixes the position and commits the command.
		/// </summary>
		private void DoText(int mouseX, int mouseY, int stage)
		{
			if(currentLayer.Visible == false) return;
			Point p = TranslateViewPointToDocPoint(mouseX, mouseY);

			if(stage == 0 && mouseInMove == false)	// Left Click
			{
				// While a selection exists, clicks outside it start nothing.
				if(selectRegion != null && selectRegion.IsVisible(p) == false) return;

				TextToolDlg dlg = new TextToolDlg();
				if(dlg.ShowDialog(this) != DialogResult.OK) return;

				// Text goes into a new raster layer when the dialog asks for one or when the
				// current layer is a vector layer. The layer is recorded in the history before it
				// is inserted, so Undo can remove it.
				if(dlg.CreateInNewLayer || currentLayer is VectorLayer)
				{
					RasterLayer newLayer = new RasterLayer(doc.Width, doc.Height, "Text Layer");

					doc.History.Add(new AddLayerDocCommand(newLayer, currentLayer));
					doc.Layers.InsertAbove(newLayer, currentLayer);

					currentLayer = newLayer;

					GlobalApplicationSettings.LayerControl.RefreshList();
					GlobalApplicationSettings.LayerControl.SetCurrentLayer(newLayer);

					cursor = new TextCursor(new PointF(p.X, p.Y), GlobalApplicationSettings.CurrentBrush.Brush, dlg.TextFont, dlg.TextValue);			
					// Refresh(true) here because a new layer changes the composite. The other
					// branch only needs the cursor overlay.
					Refresh(true);
				}
				else
				{
					cursor = new TextCursor(new PointF(p.X, p.Y), GlobalApplicationSettings.CurrentBrush.Brush, dlg.TextFont, dlg.TextValue);			
					Refresh();
				}

				mouseInMove = true;
			}
			else if(stage == 0 && mouseInMove == true)	// Left Click
			{
				((TextCursor)cursor).Move(p);

				// The same generated command object goes onto the layer and into the history,
				// which is what Undo later removes from the layer.
				currentLayer.AddRenderingCommand(cursor.GetGeneratedCommand());
				doc.History.Add(cursor.GetGeneratedCommand());

				cursor = null;
				
				Refresh(true);
				mouseInMove = false;
			}
			else if(stage == 1 && mouseInMove == true)	// While mouse is in move mode
			{
				((TextCursor)cursor).Move(p);
				Refresh();
			}
		}

		/// <summary>
		/// Vector layers get a fill command built from the current brush. Raster layers get one
		/// seeded at the clicked point, using either the brush material or the current colour. The
		/// selection region is cloned so that the command keeps its own copy after the selection
		/// changes.
		/// </summary>
		private void DoFill(int mouseX, int mouseY, int stage)
		{
			if(currentLayer.Visible == false) return;
			Point p = TranslateViewPointToDocPoint(mouseX, mouseY);

			if(stage == 0)	// Left Click
			{
				if(selectRegion != null && selectRegion.IsVisible(p) == false) return;

				AbstractRenderingCommand cmd = null;

				GraphicsUnit unit = GraphicsUnit.Pixel;
				// Clicks outside the canvas pixel bounds are ignored.
				if(currentLayer.Canvas.GetBounds(ref unit).Contains(p) == false) return;

				if(currentLayer is VectorLayer)		// Shape
				{
					cmd = new FillVectorRenderingCommand(GlobalApplicationSettings.CurrentBrush);
				}
				else					// Raster
				{					
					if(GlobalApplicationSettings.CurrentBrush.IsMaterial)
						cmd = new FillRasterRenderingCommand(GlobalApplicationSettings.CurrentBrush.Material, p, new Rectangle(0,0,doc.Width,doc.Height), (selectRegion == null ? null : selectRegion.Clone()));
					else
						cmd = new FillRasterRenderingCommand(GlobalApplicationSettings.ColorWheelControl.CurrentColor, p, new Rectangle(0,0,doc.Width,doc.Height), (selectRegion == null ? null : selectRegion.Clone()));
				}

				currentLayer.AddRenderingCommand(cmd);
				doc.History.Add(cmd);

				Refresh(true);
			}
		}

		#endregion


		#region Mouse Events
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if (previewMode)
				return;

			if(e.Button == MouseButtons.Right)
			{
				Point p = TranslateViewPointToDocPoint(e.X, e.Y);
				// Right-click menus open only when no drag is in progress. The outline is
				// hit-tested with outlinePen's width as the tolerance, and a miss offers the
				// add-point menu instead.
				if(!mouseDown && currentLayer is VectorLayer && vectorGrabbers != null && mouseInVectorGrabber == false)
				{	
					// hit cordinates on line
					Graphics graph = this.CreateGraphics();
					bool onLine = ((VectorLayer)currentLayer).CurrentPath.IsOutlineVisible(p, outlinePen, graph);
					graph.Dispose();
					if(onLine)
					{
						modifyVectorPoint = p;
						modifyVectorMenu.Show(this, new Point(e.X, e.Y));
					}
					else
					{
						addNewPointMenu.Show(this, new Point(e.X, e.Y));
					}
				}
				else if(currentLayer is VectorLayer && mouseInVectorGrabber == true && !mouseDown)
				{
					for(int i = 0; i < vectorGrabbers.Length; i++)
					{
						if(vectorGrabbers[i].Contains(vectorGrabberPoint))
						{
							// Refuses the delete menu for a Bezier point once the path has fewer
							// than 6 points. For example, 4 points give 4 - 3 = 1, which is below
							// 3.
							if((((VectorLayer)currentLayer).CurrentPath.PathTypes[i] & (byte)PathPointType.Bezier) == (byte)PathPointType.Bezier && ((VectorLayer)currentLayer).CurrentPath.PointCount - 3 < 3) return;
							break;
						}
					}
					deletePointMenu.Show(this, new Point(e.X, e.Y));
				}
			}
			
			if(e.Button == MouseButtons.Left)
			{
				Point p;
				if( mouseInPasteMove == true )
				{		// place the mouse selection
					// The click marks the image centre, so a 200x100 image clicked at document
					// (400,300) is placed with its top-left at (300,250).
					p = TranslateViewPointToDocPoint(e.X, e.Y);
					p.X -= pendingPasteImg.Width/2;
					p.Y -= pendingPasteImg.Height/2;

					ImageRenderingCommand cmd = new ImageRenderingCommand(pendingPasteImg, new Point(p.X, p.Y));

					currentLayer.AddRenderingCommand(cmd);
					doc.History.Add(cmd);

					mouseInPasteMove = false;
					
					SetCursor();

					Refresh(true);
				}
				else if(currentLayer is VectorLayer && mouseInVectorAdd)
				{
					// Commits the point-add gesture started from the add-point menu and shows the
					// real layer again.
					mouseDown = false;
					mouseInVectorAdd = false;
					currentLayer.Visible = true;
					ModifyVectorRenderingCommand cmd = (ModifyVectorRenderingCommand)cursor.GetGeneratedCommand();

					currentLayer.AddRenderingCommand(cmd);
					doc.History.Add(cmd);
					cursor = null;
					Refresh(true);
				}
				else if(currentLayer is VectorLayer && mouseInVectorGrabber)
				{
					mouseDown = true;
					// During a drag the real layer is hidden and a ModifyVectorCursor shows the
					// edited path. Refresh(true) recomposes without the hidden layer so no stale
					// copy stays visible.
					currentLayer.Visible = false;
					cursor = new ModifyVectorCursor(Pens.Black, ((VectorLayer)currentLayer).CurrentPath);
					Refresh(true);
				}
				else if(currentLayer is VectorLayer && mouseInVectorSizeGrabber)
				{
					mouseDown = true;
					currentLayer.Visible = false;
					cursor = new ModifyVectorCursor(Pens.Black, ((VectorLayer)currentLayer).CurrentPath);
					Refresh(true);
				}
				else if(CurrentTool == ToolType.PEN)
				{
					DoPen(e.X, e.Y, 0);
				}
				else if(CurrentTool == ToolType.ERASER)
				{
					DoEraser(e.X, e.Y, 0);
				}
				else if(CurrentTool == ToolType.SHAPE)
				{
					DoShape(e.X, e.Y, 0);
					mouseDown = true;
				}
				else if(CurrentTool == ToolType.TEXT)
				{
					DoText(e.X, e.Y, 0);
				}
				else if(CurrentTool == ToolType.FILL)
				{
					DoFill(e.X, e.Y, 0);
				}
				else if(CurrentTool == ToolType.MOVE)
				{
					DoMove(e.X, e.Y, 0);
					mouseDown = true;
				}
				else if(CurrentTool == ToolType.DROPPER)
				{
					DoDropper(e.X, e.Y, 0);
				}
				else if(CurrentTool == ToolType.SELECT)
				{
					DoSelect(e.X, e.Y, 0);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);

			if(previewMode) return;

			if(CurrentTool == ToolType.PEN && mouseDown == true) 
				DoPen(e.X, e.Y, 2);
			else if(CurrentTool == ToolType.SHAPE && mouseDown == true)
			{
				DoShape(e.X, e.Y, 2);
				// After a shape is drawn on a vector layer, the tool switches to MODIFY so its
				// handles can be used at once.
				if(currentLayer is VectorLayer) GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.MODIFY;
			}
			else if(CurrentTool == ToolType.SELECT && mouseDown == true) 
				DoSelect(e.X, e.Y, 2);
			else if(CurrentTool == ToolType.ERASER && mouseDown == true)
				DoEraser(e.X, e.Y, 2);
			else if(currentLayer is VectorLayer && mouseInVectorGrabber && mouseDown)
			{
				mouseDown = false;
				mouseInVectorGrabber = false;
				SetCursor();
				currentLayer.Visible = true;
				ModifyVectorRenderingCommand cmd = (ModifyVectorRenderingCommand)cursor.GetGeneratedCommand();

				currentLayer.AddRenderingCommand(cmd);
				doc.History.Add(cmd);
				cursor = null;
				Refresh(true);
			}
			else if(currentLayer is VectorLayer && mouseInVectorSizeGrabber && mouseDown)
			{
				mouseDown = false;
				mouseInVectorSizeGrabber = false;
				SetCursor();
				currentLayer.Visible = true;
				// The cast requires the cursor's generated command to be a MatrixVectorCommand
				// after a size-handle drag.
				MatrixVectorCommand cmd = (MatrixVectorCommand)cursor.GetGeneratedCommand();

				currentLayer.AddRenderingCommand(cmd);
				doc.History.Add(cmd);
				cursor = null;
				Refresh(true);
			}
			else if(CurrentTool == ToolType.MOVE) 
				DoMove(e.X, e.Y, 2);

			mouseDown = false;
		}
		#endregion

		#region View/buffer translations
		private Rectangle TranslateRectToZoomRect(Rectangle rect)
		{
			// Scales every component and truncates each one separately.
			return new Rectangle((int)(rect.X * zoomRatio), (int)(rect.Y * zoomRatio), (int)(rect.Width * zoomRatio), (int)(rect.Height * zoomRatio));
		}

		protected Size CalcViewSize()
		{
			return new Size((int)(doc.Width * zoomRatio), (int)(doc.Height * zoomRatio));
		}

		/// <summary>
		/// Returns the document coordinate that appears at the control's top-left. A document
		/// smaller than the view gets a negative offset that centres it. For example, width 500, no
		/// bar, a 100-wide document at zoom 2: s.Width is 200, (500 - 200)/2 = 150, and 150 * -1 /
		/// 2 gives -75. A larger document follows the scroll value divided by zoom.
		/// </summary>
		protected Point CalcViewOffsetPt()
		{
			Size s = this.CalcViewSize();
			Point delta = new Point(0,0);
			int vNeeded = vertScroll.Visible ? vertScroll.Width : 0;
			int hNeeded = horzScroll.Visible ? horzScroll.Height : 0;

			if(s.Width < Width - vNeeded)
				delta.X = (int)(((Width - s.Width - vNeeded)/2) * -1 / zoomRatio);

			if(s.Height < Height - hNeeded)
				delta.Y = (int)(((Height - s.Height - hNeeded)/2) * -1 / zoomRatio);

			if(s.Width > Width - vNeeded)
				delta.X = (int)(horzScroll.Value / zoomRatio);
			
			if(s.Height > Height - vNeeded)
				delta.Y = (int)(vertScroll.Value / zoomRatio);

			return delta;
		}

		protected Point GetDocPoint()
		{
			// Negating the offset gives where the document origin sits, in document units. Under a
			// scale transform this is the draw position for document-sized images.
			Point p = CalcViewOffsetPt();

			p.X = p.X * -1;
			p.Y = p.Y * -1;

			return p;
		}

		protected Rectangle TranslateToControlRect(Rectangle rect)
		{
			Point pt = CalcViewOffsetPt();
			rect.X -= (int)(pt.X * zoomRatio);
			rect.Y -= (int)(pt.Y * zoomRatio);
			rect.Width = (int)(rect.Width * zoomRatio);
			rect.Height = (int)(rect.Height * zoomRatio);

			return rect;
		}

		protected Rectangle ExpandRect(Rectangle rect, int size)
		{
			// Grows the rectangle by size on every side, so (10,10,5,5) with size 2 becomes
			// (8,8,9,9).
			rect.X -= size;
			rect.Y -= size;
			rect.Width += size*2;
			rect.Height += size*2;
			return rect;
		}		
		
		protected Rectangle TranslateRectToLayerRect(Rectangle rect)
		{
			rect.X -= 2;
			rect.Y -= 2;
			rect.Width += 4;
			rect.Height += 4;
			return rect;
		}

		protected Rectangle TranslateViewRectToBufferRect(Rectangle viewRect)
		{
			Rectangle pDoc = viewRect;
			
			pDoc.Width = (int)(viewRect.Width/zoomRatio);
			pDoc.Height = (int)(viewRect.Height/zoomRatio);
			Point padding = CalcViewOffsetPt();

			pDoc.X += padding.X;
			pDoc.Y += padding.Y;

			return pDoc;
		}

		/// <summary>
		/// View position equals document position times zoom minus offset times zoom, each
		/// truncated separately. At zoom 2 with an offset of -75, x = 10 maps to 20 + 150 = 170.
		/// </summary>
		protected Rectangle TranslateBufferRectToViewRect(Rectangle bufferRect)
		{
			Rectangle pView = bufferRect;
			
			pView.Width = (int)(bufferRect.Width*zoomRatio);
			pView.Height = (int)(bufferRect.Height*zoomRatio);
			Point padding = CalcViewOffsetPt();

			pView.X = (int)(pView.X * zoomRatio) - (int)(padding.X * zoomRatio);
			pView.Y = (int)(pView.Y * zoomRatio) - (int)(padding.Y * zoomRatio);

			return pView;
		}

		/// <summary>
		/// Returns the overlap relative to the layer's origin. Layer (100,100,50,50) and buffer
		/// (120,90,100,100) overlap at (120,100,30,50), which becomes (20,0,30,50). An empty
		/// overlap is returned without the shift.
		/// </summary>
		protected Rectangle IntersectBufferRectToLayerRect(Rectangle layerRect, Rectangle bufferRect)
		{
			Rectangle r = bufferRect;
			r.Intersect(layerRect);
			if(r.Width > 0 && r.Height > 0)
			{
				r.X = r.X - layerRect.X;
				r.Y = r.Y - layerRect.Y;
			}
			return r;
		}

		protected Point TranslateViewPointToDocPoint(Point pt)
		{
			return TranslateViewPointToDocPoint(pt.X, pt.Y);
		}


		/// <summary>
		/// Inverse of TranslateBufferPtToViewPt: it truncates x/zoom and then adds the offset. At
		/// zoom 2 with an offset of -75, view x = 170 gives 85 - 75 = 10.
		/// </summary>
		protected Point TranslateViewPointToDocPoint(int x, int y)
		{
			Point pt = this.CalcViewOffsetPt();

			x = (int)(x/zoomRatio) + pt.X;
			y = (int)(y/zoomRatio) + pt.Y;

			return new Point(x, y);
		}

		protected Point TranslateBufferPtToViewPt(Point bufferPt)
		{
			return TranslateBufferPtToViewPt(bufferPt.X, bufferPt.Y);
		}

		protected Point TranslateBufferPtToViewPt(int x, int y)
		{
			Point pView = new Point(x, y);

			Point padding = CalcViewOffsetPt();

			pView.X = (int)(pView.X * zoomRatio) - (int)(padding.X * zoomRatio);
			pView.Y = (int)(pView.Y * zoomRatio) - (int)(padding.Y * zoomRatio);

			return pView;
		}

		protected Rectangle RectFToRect(RectangleF rect)
		{
			// Truncates the position and size and adds one to each size, so (1.5,2.5,3.2,4.7)
			// becomes (1,2,4,5).
			return new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width + 1, (int)rect.Height + 1);
		}

		/// <summary>
		/// Builds a new region from a clone of the selection in document coordinates; the caller
		/// owns it. Returns null with no selection.
		/// </summary>
		protected Region GetTranslatedSelRegion()
		{
			if(selectPath == null)	return null;

			Point p = this.GetDocPoint();
			GraphicsPath path = (GraphicsPath)selectPath.Clone();
			Region region = new Region(path);
			path.Dispose();

			return region;
		}
		#endregion

		#region Actions
		/// <summary>
		/// Turns the normal merged preview on or off and disables the tool, layer and layer-info
		/// panels while it is on. Refresh(true) forces previewImage to be rebuilt.
		/// </summary>
		public void Preview(bool preview)
		{
			previewMode = preview;
			this.previewType = 0;
			GlobalApplicationSettings.ToolControl.EnableButtons(!preview);
			GlobalApplicationSettings.LayerControl.Enabled = !preview;
			GlobalApplicationSettings.LayerInfo.Enabled = !preview;
			Refresh(true);
		}

		public void FalloutPreview(bool preview)
		{
			previewMode = preview;
			this.previewType = 1;
			GlobalApplicationSettings.ToolControl.EnableButtons(!preview);
			GlobalApplicationSettings.LayerControl.Enabled = !preview;
			GlobalApplicationSettings.LayerInfo.Enabled = !preview;
			Refresh(true);
		}

		/// <summary>
		/// Entries that have a Parent are rendering commands attached to a layer; any other entry
		/// is a document-level command matched by its type. The wait cursor set here is replaced by
		/// SetCursor at the end.
		/// </summary>
		public void Undo()
		{
			if(previewMode) return;

			if(doc.History.Count == 0) return;

			IDocCmd docCmd = doc.History.Pop();

			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			if(docCmd.Parent != null)
			{
				AbstractRenderingCommand cmd = (AbstractRenderingCommand)docCmd;
				if(cmd.Parent is VectorLayer)
				{
					// A vector layer that is left with no commands is removed from the document
					// and disposed. Otherwise the command is removed and the layer is rebuilt by
					// replaying the remaining commands.
					if(cmd.Parent.Commands.Count <= 1)
					{
						doc.RemoveLayer(cmd.Parent);
						cmd.Parent.Dispose();
						GlobalApplicationSettings.LayerControl.RefreshList();
						GlobalApplicationSettings.LayerControl.SetCurrentLayer(doc.Layers[0]);
						currentLayer = doc.Layers[0];
					}
					else
					{
						cmd.Parent.Commands.Remove(cmd);
						((VectorLayer)cmd.Parent).RebuildFromCommands();
						cmd.Dispose();
					}
				}
				else
				{
					cmd.Parent.Commands.Remove(cmd);
					((RasterLayer)cmd.Parent).RebuildFromCommands();
					cmd.Dispose();
				}

				Refresh(true);
			}
			else if(docCmd is ChangeCanvasDocCmd)
			{
				ChangeCanvasDocCmd cmd = ((ChangeCanvasDocCmd)docCmd);
				// Restores the old canvas size and re-stretches the material images to it. Rebuild
				// then discards the back buffer so it is recreated at the old size.
				GlobalApplicationSettings.CurrentDocument.Width = cmd.OldWidth;
				GlobalApplicationSettings.CurrentDocument.Height = cmd.OldHeight;

				doc.MaterialLibrary.RestretchImgs(cmd.OldWidth,cmd.OldHeight);
				GlobalApplicationSettings.RefreshCurrentBrush();
				cmd.Kill();
				
				UpdateBackBrushes(true);
				
				Rebuild();
			}
			else if(docCmd is ResizeCanvasDocCmd)
			{
				ResizeCanvasDocCmd cmd = ((ResizeCanvasDocCmd)docCmd);
				GlobalApplicationSettings.CurrentDocument.Width = cmd.OldWidth;
				GlobalApplicationSettings.CurrentDocument.Height = cmd.OldHeight;

				doc.MaterialLibrary.RestretchImgs(cmd.OldWidth,cmd.OldHeight);
				GlobalApplicationSettings.RefreshCurrentBrush();
				cmd.Kill();

				UpdateBackBrushes(true);
				
				Rebuild();
			}
			else if(docCmd is AddLayerDocCommand)
			{
				AddLayerDocCommand cmd = ((AddLayerDocCommand)docCmd);

				GlobalApplicationSettings.CurrentDocument.RemoveLayer(cmd.Layer);
				cmd.Layer.Dispose();

				// Goes through the CurrentLayer property, which may also switch the tool to MODIFY
				// when the previous layer is a vector layer.
				CurrentLayer = cmd.PreviousLayer;				
				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(cmd.PreviousLayer);
				Refresh(true);
			}
			else if(docCmd is DeleteLayerDocCmd)
			{
				DeleteLayerDocCmd cmd = ((DeleteLayerDocCmd)docCmd);

				// Reinserts the deleted layer at its Order minus one, so a layer with Order 3 goes
				// back to index 2. This works only because Delete and Cut do not dispose the layer
				// they remove.
				GlobalApplicationSettings.CurrentDocument.Layers.InsertAt(cmd.Layer.Order-1, cmd.Layer);
				CurrentLayer = cmd.Layer;
				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(cmd.Layer);
				Refresh(true);
			}
			else if(docCmd is ChangeBgMatDocCmd)
			{
				ChangeBgMatDocCmd cmd = (ChangeBgMatDocCmd)docCmd;
				doc.RefreshBgMaterial(cmd.PrevMaterial);
				
				UpdateBackBrushes(doc.BgMaterialBrush != null);
				
				Refresh(true);
			}
			else if(docCmd is UndoRenameDocCmd)
			{
				UndoRenameDocCmd cmd = (UndoRenameDocCmd)docCmd;
				cmd.Layer.Name = cmd.PrevName;
				GlobalApplicationSettings.LayerControl.RefreshNames();
				if(currentLayer == cmd.Layer) GlobalApplicationSettings.LayerInfo.LoadData(currentLayer);
			}
			else if(docCmd is MergeRasterDocCmd)
			{
				MergeRasterDocCmd cmd = (MergeRasterDocCmd)docCmd;
				
				// A merge is undone in two parts: the image command is taken off the target layer
				// and the layer rebuilt, then the deleted source layer is reinserted.
				cmd.ImageCmd.Parent.Commands.Remove(cmd.ImageCmd);
				((RasterLayer)cmd.ImageCmd.Parent).RebuildFromCommands();
				cmd.ImageCmd.Dispose();
					
				GlobalApplicationSettings.CurrentDocument.Layers.InsertAt(cmd.DeleteCmd.Layer.Order-1, cmd.DeleteCmd.Layer);
				CurrentLayer = cmd.DeleteCmd.Layer;
				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(cmd.DeleteCmd.Layer);
				Refresh(true);
			}
			else if(docCmd is ConvertToRasterDocCmd)
			{
				ConvertToRasterDocCmd cmd = (ConvertToRasterDocCmd)docCmd;
				int indx = GlobalApplicationSettings.CurrentDocument.Layers.IndexOf(cmd.RasterLayer);
				// Puts the vector layer back into the raster layer's slot, so the layer order does
				// not change.
				GlobalApplicationSettings.CurrentDocument.Layers[indx] = cmd.VectorLayer;
                
				currentLayer = cmd.VectorLayer;
				cmd.RasterLayer.Dispose();
				Refresh(true);
				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(currentLayer);
			}

			SetCursor();

			if(currentLayer is VectorLayer)
				GlobalApplicationSettings.ToolSettings.RefreshVectorModifyTool();
		}

		public void Delete()
		{
			if(previewMode) return;
			
			// On a visible raster layer with a selection, the selected area is cleared through a
			// command holding a cloned region.
			if(selectRegion != null && currentLayer.Visible && currentLayer is RasterLayer)
			{
				DeleteRegionRenderingCommand cmd = new DeleteRegionRenderingCommand(selectRegion.Clone());
				currentLayer.AddRenderingCommand(cmd);
				doc.History.Add(cmd);
			}
			else if(currentLayer is VectorLayer && currentLayer.Visible && doc.Layers.Count > 1)
			{
				AbstractLayer old = currentLayer;
				if(DialogResult.No == MessageBox.Show(this, "Are you sure you want to delete '" + old.Name + "'?", "Delete Layer Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question)) return;
				doc.RemoveLayer(currentLayer);
				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(doc.Layers[0]);
				currentLayer = doc.Layers[0];
				doc.History.Add(new DeleteLayerDocCmd(old));
			}

			Refresh(true);
		}

		public void Cut()
		{
			if(previewMode) return;
			
			if(currentLayer is RasterLayer)
			{
				Bitmap b = null;
				
				// With no selection, the whole canvas is copied and then cleared by a
				// full-document delete command. With a selection, CutData returns the removed
				// pixels.
				if(selectPath == null) // no region selected.
				{
					b = (Bitmap)currentLayer.Canvas.Clone();
					DeleteRegionRenderingCommand cmdA = new DeleteRegionRenderingCommand(new Region(new Rectangle(0,0, doc.Width, doc.Height)));
					currentLayer.AddRenderingCommand(cmdA);
					doc.History.Add(cmdA);
				}
				else
				{
					DeleteRegionRenderingCommand cmdB = new DeleteRegionRenderingCommand(selectRegion.Clone());
					b = ((RasterLayer)currentLayer).CutData(cmdB);
					doc.History.Add(cmdB);
				}

				Clipboard.SetDataObject(new DataObject(b));
			}
			else if ( currentLayer is VectorLayer )
			{
				// A vector cut copies the layer into the shared static field, disposing the
				// earlier copy, resets its Order to 0, and removes the original from the document.
				// The history entry keeps the original for Undo.
				if( pendingPasteVectorLayer != null )
				{
					pendingPasteVectorLayer.Dispose();
				}

				VectorLayer layer = new VectorLayer((VectorLayer)currentLayer);
				layer.Order = 0;
				// The clipboard marks a vector layer by its format and carries only its name, which
				// Mono can keep; PasteAs pastes pendingPasteVectorLayer.
				Clipboard.SetDataObject( new DataObject(typeof(VectorLayer).FullName, layer.Name) );

				doc.History.Add(new DeleteLayerDocCmd(currentLayer));

				pendingPasteVectorLayer = layer;
				doc.RemoveLayer( currentLayer );

				currentLayer = doc.Layers[0];
				
				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(currentLayer);
			}
			
			Refresh(true);
		}

		/// <summary>
		/// Same as Cut but leaves the document unchanged, so a cached-buffer Refresh is enough.
		/// </summary>
		public void Copy()
		{
			if(previewMode) return;
			
			if (currentLayer is RasterLayer) {
				Bitmap image = null;
				if(selectPath == null) // no region selected.
					image = (Bitmap)currentLayer.Canvas.Clone();
				else
					image = ((RasterLayer)currentLayer).CopyData(selectRegion);
				
				Clipboard.SetDataObject(new DataObject(image));
			}
			else if ( currentLayer is VectorLayer ) 
			{
				if( pendingPasteVectorLayer != null )
				{
					pendingPasteVectorLayer.Dispose();
				}

				VectorLayer layer = new VectorLayer((VectorLayer)currentLayer);
				pendingPasteVectorLayer = layer;
				Clipboard.SetDataObject( new DataObject(typeof(VectorLayer).FullName, layer.Name) );
				GlobalApplicationSettings.LayerControl.RefreshList();
			}
			
			Refresh();
		}

		public void PasteAs(int type)
		{
			if(previewMode) return;
			
			IDataObject data = Clipboard.GetDataObject();

			// A bitmap on the clipboard takes priority over the vector-layer format.
			if( data.GetDataPresent( typeof(Bitmap) ) )
			{
				Bitmap pasteImg = (Bitmap) data.GetData( typeof(Bitmap) );

				if(type == PasteToType.Selection)	// in selection move
				{
					// The image is centred on the document. For an 800x600 document and a 200x100
					// image, x = 300 and y = 250, so its centre is (400,300).
					int x = (doc.Width - pasteImg.Width)/2;
					int y = (doc.Height - pasteImg.Height)/2;

					// Moves the system pointer to that centre on screen and records the same
					// point, so the floating image and the pointer start together.
					Cursor.Position = PointToScreen(TranslateBufferPtToViewPt(new Point(x + pasteImg.Width/2, y + pasteImg.Height/2)));
					lastMousePoint = TranslateBufferPtToViewPt(new Point(x + pasteImg.Width/2, y + pasteImg.Height/2));
					mouseInPasteMove = true;
				
					pendingPasteImg = (Bitmap)pasteImg.Clone();
				}
				else if(type == PasteToType.NewLayer)	// in new layer
				{
					int pX = (doc.Width - pasteImg.Width)/2;
					int pY = (doc.Height - pasteImg.Height)/2;

					// The new layer is appended with the pasted pixels placed at the centred
					// position, then the MOVE tool is selected for repositioning.
					RasterLayer layer = new RasterLayer(doc.Width, doc.Height, "Pasted Layer", 0, true, new Point((GlobalApplicationSettings.CurrentDocument.Width - pasteImg.Width)/2, 
						(GlobalApplicationSettings.CurrentDocument.Height - pasteImg.Height)/2), (Bitmap)pasteImg.Clone());

					doc.Layers.Add(layer);

					doc.History.Add(new AddLayerDocCommand(layer, currentLayer));

					GlobalApplicationSettings.LayerControl.RefreshList();
					GlobalApplicationSettings.LayerControl.SetCurrentLayer(layer);
					currentLayer = layer;

					GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.MOVE;
				}

				Refresh(true);
			}
			else if( data.GetDataPresent( typeof(VectorLayer) ) )
			{
				// The clipboard entry only identifies the content as a vector layer; the pasted
				// shape is cloned from the shared static copy.
				VectorLayer layer = new VectorLayer( pendingPasteVectorLayer );
				doc.Layers.Add(layer);

				doc.History.Add(new AddLayerDocCommand(layer, currentLayer));

				GlobalApplicationSettings.LayerControl.RefreshList();
				GlobalApplicationSettings.LayerControl.SetCurrentLayer(layer);
				currentLayer = layer;

				Refresh(true);
			}
		}

		public void ApplyMatrixToSeletion(Matrix m)
		{
			if(previewMode) return;
			
			if(selectPath == null) return;
			
			// Transforms the selection path in place, then rebuilds the region so the two stay
			// paired. Nothing is repainted here.
			selectPath.Transform(m);
			selectRegion.Dispose();
			selectRegion = new Region(selectPath);
		}

		public void SelectAll()
		{
			if(previewMode) return;
			
			if(selectPath != null)
			{
				selectPath.Dispose();
				selectRegion.Dispose();
			}

			selectPath = new GraphicsPath();
			// The rectangle ends one pixel short of the size, so an 800x600 document gives
			// (0,0,799,599).
			selectPath.AddRectangle(new Rectangle(0, 0, doc.Width-1, doc.Height-1));
			selectRegion = new Region(selectPath);
			Refresh(true);
		}

		public void Deselect()
		{
			if(previewMode) return;
			
			if(selectPath != null) selectPath.Dispose();
			if(selectRegion != null) selectRegion.Dispose();
			selectPath = null;
			selectRegion = null;
			Refresh(true);
		}

		/// <summary>
		/// Needs a selection even on a vector layer. On a raster layer each point is reflected
		/// about the middle of the bounds: with Y 10 and height 20, y = 10 becomes 30 and y = 30
		/// becomes 10. The command gets clones of the old and new regions, and the flipped path
		/// then becomes the selection.
		/// </summary>
		public void FlipCurrentSelection()
		{
			if(previewMode) return;

			if(currentLayer.Visible == false) return;

			if(selectPath == null) return;	//can only work on a selection
			
			if(currentLayer is RasterLayer)
			{
				PointF[] points = selectPath.PathPoints;
				RectangleF bounds = selectPath.GetBounds();
				for(int i = 0; i < points.Length; i++)
					points[i].Y =  bounds.Y + ((bounds.Height + bounds.Y) - points[i].Y);

				GraphicsPath newPath = new GraphicsPath(points, selectPath.PathTypes);
				selectPath.Dispose();
				selectPath = newPath;
				Region newRegion = new Region(selectPath);

				FlipMirrorRasterRenderingCommand cmd = new FlipMirrorRasterRenderingCommand(selectRegion.Clone(), newRegion.Clone(), ModifyActionType.FLIP);

				((RasterLayer)currentLayer).AddRenderingCommand(cmd);
				doc.History.Add(cmd);

				selectRegion.Dispose();
				selectRegion = newRegion;
			}
			else if(currentLayer is VectorLayer)
			{
				// For a vector layer the command is built with null regions.
				FlipMirrorRasterRenderingCommand cmd = new FlipMirrorRasterRenderingCommand((Region)null, (Region)null, ModifyActionType.FLIP);

				((VectorLayer)currentLayer).AddRenderingCommand(cmd);
				doc.History.Add(cmd);
			}

			
			Refresh(true);
		}

		/// <summary>
		/// Same as FlipCurrentSelection, but it reflects X about the middle of the bounds' width
		/// and uses ModifyActionType.MIRROR.
		/// </summary>
		public void MirrorCurrentSelection()
		{
			if(previewMode) return;
			
			if(currentLayer.Visible == false) return;

			if(selectPath == null) return;	//can only work on a selection
			
			if(currentLayer is RasterLayer)
			{
				PointF[] points = selectPath.PathPoints;
				RectangleF bounds = selectPath.GetBounds();
				for(int i = 0; i < points.Length; i++)
					points[i].X =  bounds.X + ((bounds.Width + bounds.X) - points[i].X);

				GraphicsPath newPath = new GraphicsPath(points, selectPath.PathTypes);
				selectPath.Dispose();
				selectPath = newPath;
				Region newRegion = new Region(selectPath);

				FlipMirrorRasterRenderingCommand cmd = new FlipMirrorRasterRenderingCommand(selectRegion.Clone(), newRegion.Clone(), ModifyActionType.MIRROR);

				((RasterLayer)currentLayer).AddRenderingCommand(cmd);
				doc.History.Add(cmd);

				selectRegion.Dispose();
				selectRegion = newRegion;
			}
			else if(currentLayer is VectorLayer)
			{
				FlipMirrorRasterRenderingCommand cmd = new FlipMirrorRasterRenderingCommand((Region)null, (Region)null, ModifyActionType.MIRROR);

				((VectorLayer)currentLayer).AddRenderingCommand(cmd);
				doc.History.Add(cmd);
			}

			
			Refresh(true);
		}

		public void RotateCurrentSelection(float degrees)
		{
		}
		
		/// <summary>
		/// Copies the selected pixels of a raster layer into a new layer positioned at the top-left
		/// of the selection bounds, records the addition for Undo, and makes the new layer current.
		/// The source layer keeps its pixels.
		/// </summary>
		public void PromoteCurrentSelection()
		{
			if(previewMode) return;
			if(selectPath == null) return;
			if(currentLayer.Visible == false) return;
			
			if(currentLayer is VectorLayer) return;		// cannot cut shape at this time

			Bitmap data = ((RasterLayer)currentLayer).CopyData(selectRegion.Clone());

			RasterLayer pLay = new RasterLayer(doc.Width, doc.Height, "Promoted Layer", 0, true, new Point((int)selectPath.GetBounds().Location.X, (int)selectPath.GetBounds().Location.Y), data);

			doc.Layers.Add(pLay);

			doc.History.Add(new AddLayerDocCommand(pLay, currentLayer));

			currentLayer = pLay;
			
			GlobalApplicationSettings.LayerControl.RefreshList();
			GlobalApplicationSettings.LayerControl.SetCurrentLayer(currentLayer);

			Deselect();

			Refresh(true);
		}

		public void ZoomIn()
		{
			// Doubles with no upper limit. In preview mode the cached preview image is reused,
			// because it is scaled by the transform at draw time.
			zoomRatio *= 2;
			RenderScrollBars();
			Refresh(!previewMode);
			RenderScrollBars();

			Parent.Text = doc.ProjectName + " (" + ((int)(zoomRatio * 100)).ToString() + "%)";
		}

		public void ZoomOut()
		{
			// Halving stops once the ratio is at or below 0.1. Starting from 1 this allows 0.5,
			// 0.25, 0.125 and finally 0.0625, shown as "(6%)".
			if(zoomRatio <= 0.1) return;

			zoomRatio /= 2;
			RenderScrollBars();
			Refresh(!previewMode);
			RenderScrollBars();

			Parent.Text = doc.ProjectName + " (" + ((int)(zoomRatio * 100)).ToString() + "%)";
		}

		public void SetZoom(double zoom)
		{
			// Any value is accepted; callers must pass a positive one because every conversion
			// divides by it.
			zoomRatio = zoom;
			RenderScrollBars();
			Refresh(!previewMode);
			RenderScrollBars();

			Parent.Text = doc.ProjectName + " (" + ((int)(zoomRatio * 100)).ToString() + "%)";
		}

		#endregion
		
		#region Vector Shape Drawing

		/// <summary>
		/// cmdId values 1 to 4 come from the outline menu and reach the command as 0 to 3. A closed
		/// path first gets an explicit line back to its first point so that the closing edge can be
		/// hit. Prefixes of the path then grow one segment at a time, three points for a Bezier,
		/// until a prefix's outline contains the click.
		/// </summary>
		private void ModifyVectorCommand(int cmdId)
		{
			Point p = modifyVectorPoint;

			if(cmdId >=1 && cmdId <= 4)
			{
				Graphics graph = this.CreateGraphics();
				Pen pen = ((VectorLayer)currentLayer).Pen;
				GraphicsPath testPath = (GraphicsPath)((VectorLayer)currentLayer).CurrentPath.Clone();

				if((testPath.PathTypes[testPath.PathTypes.Length - 1] & (byte)PathPointType.CloseSubpath) == (byte)PathPointType.CloseSubpath)
				{
					byte[] types = new byte[testPath.PathTypes.Length + 1];
					PointF[] points = new PointF[testPath.PathTypes.Length + 1];

					for(int i = 0; i < testPath.PathTypes.Length; i++)
					{
						types[i] = testPath.PathTypes[i];
						points[i] = testPath.PathPoints[i];
					}

					// Clears the close flag on the old last point, so the added closing line is
					// the segment that ends the path.
					types[testPath.PathPoints.Length-1] = Convert.ToByte(types[testPath.PathPoints.Length-1] & ~((byte)PathPointType.CloseSubpath));
					types[testPath.PathTypes.Length] = (byte)PathPointType.Line;
					points[testPath.PathTypes.Length] = testPath.PathPoints[0];

					testPath.Dispose();

					testPath = new GraphicsPath(points, types);
				}

				if(testPath.IsOutlineVisible(p, outlinePen, graph))
				{
					GraphicsPath path = null;
					PointF[] points = null;
					byte[] types = null;

					bool found = false;

					int idx = 0;

					for(int i = 1; i < testPath.PathPoints.Length; i++)
					{
						if(path != null)
						{
							path.Dispose(); 
							path = null;
						}

						if(testPath.PathTypes[i] == (byte)PathPointType.Bezier) i = i + 2;

						points = new PointF[i+1];
						types = new byte[i+1];

						for(int j = 0; j <= i; j++)
						{
							points[j] = testPath.PathPoints[j];
							types[j] = testPath.PathTypes[j];
						}

						path = new GraphicsPath(points, types);

						if(path.IsOutlineVisible(p, outlinePen, graph))
						{
							found = true;

							// idx is the first point of the hit segment, or its end point for a
							// line. For points Start, Line, Bezier, Bezier, Bezier, a click on the
							// curve jumps i from 2 to 4 and gives idx 2.
							if((types[i] & (byte)PathPointType.Bezier) == (byte)PathPointType.Bezier) idx = i - 2;
							else idx = i;

							path.Dispose(); 
							path = null;

							break;
						}
					}

					if(found == true)
					{
						//serialize the command and add to the vector command.
                        ModifyVectorRenderingCommand cmd = new ModifyVectorRenderingCommand(idx, new PointF(p.X, p.Y), cmdId - 1);
						currentLayer.AddRenderingCommand(cmd);
						doc.History.Add(cmd);
						
						Refresh(true);
					}
				}

				testPath.Dispose();
				graph.Dispose();
				SetCursor();
			}
		}

		public void ChangeVectorLineWidth(int width)
		{
			if(currentLayer is VectorLayer)
			{
				// Changes only the line width and keeps the current fill and closed state.
				VectorAttributesCommand cmd = new VectorAttributesCommand(width, null, ((VectorLayer)currentLayer).Filled, ((VectorLayer)currentLayer).Closed);
				currentLayer.AddRenderingCommand(cmd);
				doc.History.Add(cmd);

				Refresh(true);
			}
		}

		public void FillVector(bool fill)
		{
			if(currentLayer is VectorLayer)
			{
				VectorAttributesCommand cmd = new VectorAttributesCommand(0,null,fill, ((VectorLayer)currentLayer).Closed);
				currentLayer.AddRenderingCommand(cmd);
				doc.History.Add(cmd);

				Refresh(true);
			}
		}

		public void CloseVector(bool close)
		{
			if(currentLayer is VectorLayer)
			{
				// Fill survives only if the layer was already filled and the path stays closed.
				// For example, opening a filled path with close = false also turns fill off.
				VectorAttributesCommand cmd = new VectorAttributesCommand(0, null, (((VectorLayer)currentLayer).Filled == false ? false : close), close);
				currentLayer.AddRenderingCommand(cmd);
				doc.History.Add(cmd);

				Refresh(true);
			}
		}

		private void insertNewLineMenuItem_Click(object sender, System.EventArgs e)
		{
			ModifyVectorCommand(1);
		}

		private void insertNewCurveMenuItem_Click(object sender, System.EventArgs e)
		{
			ModifyVectorCommand(2);
		}

		private void convertToLineMenuItem_Click(object sender, System.EventArgs e)
		{
			ModifyVectorCommand(3);
		}

		private void convertToCurveMenuItem_Click(object sender, System.EventArgs e)
		{
			ModifyVectorCommand(4);
		}

		private void deletePointMenuItem_Click(object sender, System.EventArgs e)
		{
			// Paths with fewer than 3 points keep all their points.
			if(((VectorLayer)currentLayer).CurrentPath.PointCount < 3) return;

			ModifyVectorRenderingCommand cmd = new ModifyVectorRenderingCommand((PointF)vectorGrabberPoint);
			currentLayer.AddRenderingCommand(cmd);
			doc.History.Add(cmd);
			Refresh(true);
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// Starts an add-point gesture. The real layer is hidden, a ModifyVectorCursor previews
			// the path, and the next left click is committed by the mouseInVectorAdd branch of
			// OnMouseDown.
			currentLayer.Visible = false;
			mouseInVectorAdd = true;
			vectorAddLine = true;
			cursor = new ModifyVectorCursor(Pens.Black, ((VectorLayer)currentLayer).CurrentPath);
			SetCursor();
			Refresh(true);
		}

		private void addNewCurveMenuItem_Click(object sender, System.EventArgs e)
		{
			currentLayer.Visible = false;
			mouseInVectorAdd = true;
			vectorAddLine = false;
			cursor = new ModifyVectorCursor(Pens.Black, ((VectorLayer)currentLayer).CurrentPath);
			SetCursor();
			Refresh(true);
		}


		#endregion

		#region Back Buffer\Grid

		public void ShowGrid()
		{
			BuildGridBrush();
			Refresh(true);
		}

		public void BuildGridBrush()
		{
			// A material background is left alone; otherwise the brush is rebuilt from the grid
			// settings. The grid tile is GridWidth by GridHeight with a line every fifth of each
			// side, so a 50x50 tile has lines at 0, 10, 20, 30 and 40, plus wider lines along the
			// far edges.
			if(backBrush == null || !backBrush.IsMaterial) 
			{
				if ( backBrush != null )
				{
					backBrush.Dispose();
				}

				if(GlobalApplicationSettings.ShowGrid) 
				{
					Bitmap bmp = new Bitmap(GlobalApplicationSettings.GridWidth, GlobalApplicationSettings.GridHeight);
					Graphics g = Graphics.FromImage(bmp);
					Pen pen = new Pen(Color.FromArgb(230,230,240), 1);
					g.Clear(backColor);

					int w = bmp.Width/5;
					int h = bmp.Height/5;
	
					for(int x = 0; x < bmp.Width; x+=w)
						g.DrawLine(pen, x, 0, x, bmp.Height);

					for(int y = 0; y < bmp.Height; y+=h)
						g.DrawLine(pen, 0, y, bmp.Width, y);

					pen.Width = 2;
					g.DrawLine(pen, 0, bmp.Height, bmp.Width, bmp.Height);
					g.DrawLine(pen, bmp.Width, 0, bmp.Width, bmp.Height);
					pen.Dispose();
					g.Dispose();
					backBrush = new BelrevoBrush(bmp);
					bmp.Dispose();
				}
				else
					backBrush = new BelrevoBrush(Color.White);
			}
		}

		/// <summary>
		/// Switches to the document's material brush when one is asked for and exists. Otherwise it
		/// sets the brush to null so that BuildGridBrush's "not a material" test passes and a grid
		/// or white brush is built. It does not repaint.
		/// </summary>
		public void UpdateBackBrushes(bool material)
		{
			if(material && doc.BgMaterialBrush != null)
			{
				backBrush.Dispose();
				backBrush = new BelrevoBrush(doc.BgMaterialBrush);
			}
			else
			{
				backBrush.Dispose();
				backBrush = null;
				BuildGridBrush();
			}
		}

		public void SwitchBackBrushes(bool material)
		{
			UpdateBackBrushes(material);

			// ShowGrid rebuilds the grid brush again and repaints; the material path only
			// repaints.
			if(!material || doc.BgMaterialBrush == null)
				ShowGrid();
			else
				Refresh(true);
		}
		#endregion
		
		public void StartPreviewModify()
		{
			// Only raster layers enter a preview state. previewModifyMode also hides the selection
			// outline while it is active.
			if(currentLayer is RasterLayer) ((RasterLayer)currentLayer).StartPreviewModify();
			previewModifyMode = true;

			Refresh();
		}

		/// <summary>
		/// Vector layers ignore the preview command. A raster layer renders it and the composite is
		/// rebuilt to show it.
		/// </summary>
		public void RenderPreviewModifyCommand(AbstractRenderingCommand cmd)
		{
			if(currentLayer is RasterLayer) 
			{
				((RasterLayer)currentLayer).RenderPreviewModifyCommand(cmd);
				Refresh(true);
			}
		}

		/// <summary>
		/// Clears the preview flag and ends the raster preview without repainting, so the caller
		/// must refresh.
		/// </summary>
		public void EndPreviewModify()
		{
			previewModifyMode = false;
			
			if(currentLayer is RasterLayer) ((RasterLayer)currentLayer).EndPreviewModify();
		}
	}
}
