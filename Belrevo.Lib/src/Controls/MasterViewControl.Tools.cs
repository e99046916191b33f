#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Cursors;

#endregion

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// The view's set-up, and the mouse work of the drawing tools.
	/// </summary>
	public partial class MasterViewControl
	{
		/// <summary>
		/// Document point where a Move drag started.
		/// </summary>
		private Point moveStartPoint;

		/// <summary>
		/// How far the Move drag has carried the layer or the selection so far, in document
		/// pixels.
		/// </summary>
		private Point moveOffset;

		public MasterViewControl()
		{
			InitializeComponent();

			zoomRatio = 1;
			backColor = Color.White;

			selectionPen = new Pen(Color.Black, 1);
			selectionPen.DashStyle = DashStyle.Dash;
			// Wide enough that a click within a few pixels of a vector outline hits it.
			outlinePen = new Pen(Color.Black, 6);

			sizeGrabbers = new Rectangle[8];
			// The first paint composes the layers, whenever a document is set.
			rebuildBuffer = true;

			BuildGridBrush();

			this.MouseDown += new MouseEventHandler(this.MasterViewControl_MouseDown);
			this.MouseUp += new MouseEventHandler(this.MasterViewControl_MouseUp);
		}

		#region Mouse Events
		/// <summary>
		/// Shows the pointer's document position, carries a drag on to the current tool, keeps a
		/// floating paste, text or new vector point under the mouse, and notes when the pointer
		/// is over a vector marker, a size handle or the outline.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			Point p = TranslateViewPointToDocPoint(e.X, e.Y);
			GlobalApplicationSettings.AppStatusBar.Panels[(int)GlobalApplicationSettings.PANELS.POSN].Text = "Position: (" + p.X.ToString() + ", " + p.Y.ToString() + ")";

			if(previewMode) return;

			if(mouseInPasteMove)
			{
				lastMousePoint = new Point(e.X, e.Y);
				Refresh();
				return;
			}

			if(mouseDown)
			{
				if(currentLayer is VectorLayer && cursor is ModifyVectorCursor && mouseInVectorGrabber)
				{
					((ModifyVectorCursor)cursor).MovePoint(vectorGrabberPoint, p);
					Refresh();
				}
				else if(currentLayer is VectorLayer && cursor is ModifyVectorCursor && mouseInVectorSizeGrabber)
				{
					((ModifyVectorCursor)cursor).MoveSizeHandle(mouseInVectorSizeIdx, vectorGrabberPoint, p);
					Refresh();
				}
				else if(CurrentTool == ToolType.PEN)
					DoPen(e.X, e.Y, 1);
				else if(CurrentTool == ToolType.ERASER)
					DoEraser(e.X, e.Y, 1);
				else if(CurrentTool == ToolType.SHAPE)
					DoShape(e.X, e.Y, 1);
				else if(CurrentTool == ToolType.SELECT)
					DoSelect(e.X, e.Y, 1);
				else if(CurrentTool == ToolType.MOVE)
					DoMove(e.X, e.Y, 1);
				return;
			}

			if(CurrentTool == ToolType.TEXT && mouseInMove)
				DoText(e.X, e.Y, 1);
			else if(CurrentTool == ToolType.DROPPER)
				DoDropper(e.X, e.Y, 1);

			if(currentLayer is VectorLayer && mouseInVectorAdd && cursor is ModifyVectorCursor)
			{
				((ModifyVectorCursor)cursor).MoveAddPoint(p, vectorAddLine);
				Refresh();
				return;
			}

			bool inGrabber = false;
			bool inSizeGrabber = false;
			bool inVector = false;

			// Draw keeps the marker boxes of a visible vector layer in document coordinates and
			// the size handles in view coordinates.
			if(currentLayer is VectorLayer && currentLayer.Visible && vectorGrabbers != null)
			{
				for(int i = 0; i < vectorGrabbers.Length && !inGrabber; i++)
				{
					if(vectorGrabbers[i].Contains(p))
					{
						inGrabber = true;
						vectorGrabberPoint = p;
					}
				}

				for(int i = 0; i < sizeGrabbers.Length && !inGrabber && !inSizeGrabber; i++)
				{
					if(sizeGrabbers[i].Contains(e.X, e.Y))
					{
						inSizeGrabber = true;
						mouseInVectorSizeIdx = i;
						vectorGrabberPoint = p;
					}
				}

				if(!inGrabber && !inSizeGrabber)
					inVector = ((VectorLayer)currentLayer).CurrentPath.IsOutlineVisible(p, outlinePen);
			}

			if(inGrabber != mouseInVectorGrabber || inSizeGrabber != mouseInVectorSizeGrabber || inVector != mouseInVector)
			{
				mouseInVectorGrabber = inGrabber;
				mouseInVectorSizeGrabber = inSizeGrabber;
				mouseInVector = inVector;
				SetCursor();
			}
		}

		/// <summary>
		/// Runs before OnMouseDown commits a new vector point, and puts the point where the click
		/// is.
		/// </summary>
		private void MasterViewControl_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left && currentLayer is VectorLayer && mouseInVectorAdd && cursor is ModifyVectorCursor)
				((ModifyVectorCursor)cursor).MoveAddPoint(TranslateViewPointToDocPoint(e.X, e.Y), vectorAddLine);
		}

		/// <summary>
		/// Runs before OnMouseUp ends a marker or size-handle drag, and takes the release point as
		/// the drag's last position. A press and release without a move in between thereby still
		/// tells the cursor which of the two drags it is.
		/// </summary>
		private void MasterViewControl_MouseUp(object sender, MouseEventArgs e)
		{
			if(!mouseDown || !(currentLayer is VectorLayer) || !(cursor is ModifyVectorCursor)) return;

			Point p = TranslateViewPointToDocPoint(e.X, e.Y);
			if(mouseInVectorGrabber)
				((ModifyVectorCursor)cursor).MovePoint(vectorGrabberPoint, p);
			else if(mouseInVectorSizeGrabber)
				((ModifyVectorCursor)cursor).MoveSizeHandle(mouseInVectorSizeIdx, vectorGrabberPoint, p);
		}
		#endregion

		#region Tool Routines
		/// <summary>
		/// A stroke in the current brush at the pen size, starting on the canvas. It is drawn
		/// straight onto the layer as the mouse moves, stays inside the selection, and becomes one
		/// undoable command on release. A click without a move draws nothing.
		/// </summary>
		private void DoPen(int mouseX, int mouseY, int stage)
		{
			if(currentLayer.Visible == false) return;
			Point p = TranslateViewPointToDocPoint(mouseX, mouseY);

			if(stage == 0)	// Left click
			{
				GraphicsUnit unit = GraphicsUnit.Pixel;
				if(currentLayer.Canvas.GetBounds(ref unit).Contains(p) == false) return;

				// The canvas is kept as it is now, so the previewed stroke can be taken off
				// again before the real command draws it once.
				((RasterLayer)currentLayer).StartPreviewModify();

				sandwich = new LayerSandwich(doc, currentLayer);
				cursor = new PenCursor(p, GlobalApplicationSettings.CurrentBrush, GlobalApplicationSettings.PenSize, (selectRegion == null ? null : selectRegion.Clone()));
				mouseDown = true;
			}
			else if(stage == 1 && cursor is PenCursor)	// Drag
			{
				PenCursor pen = (PenCursor)cursor;
				pen.AddPoint(p);
				if(!pen.IsEmpty) DrawSandwich();
			}
			else if(stage == 2 && cursor is PenCursor)	// Release
			{
				PenCursor pen = (PenCursor)cursor;
				pen.AddPoint(p);
				cursor = null;

				sandwich.Dispose();
				sandwich = null;
				((RasterLayer)currentLayer).EndPreviewModify();

				if(!pen.IsEmpty)
				{
					AbstractRenderingCommand cmd = pen.GetGeneratedCommand();
					currentLayer.AddRenderingCommand(cmd);
					doc.History.Add(cmd);
				}

				Refresh(true);
			}
		}

		/// <summary>
		/// Clears to transparent what a circle or square head of the eraser size passes over,
		/// starting on the canvas and staying inside the selection. The erasing shows as the mouse
		/// moves and becomes one undoable command on release. A click without a move erases
		/// nothing.
		/// </summary>
		private void DoEraser(int mouseX, int mouseY, int stage)
		{
			if(currentLayer.Visible == false) return;
			Point p = TranslateViewPointToDocPoint(mouseX, mouseY);

			if(stage == 0)	// Left click
			{
				GraphicsUnit unit = GraphicsUnit.Pixel;
				if(currentLayer.Canvas.GetBounds(ref unit).Contains(p) == false) return;

				sandwich = new LayerSandwich(doc, currentLayer);
				cursor = new EraserCursor(p, GlobalApplicationSettings.EraserHeadType, GlobalApplicationSettings.EraserHeadSize, (selectRegion == null ? null : selectRegion.Clone()));
				mouseDown = true;
			}
			else if(stage == 1 && cursor is EraserCursor)	// Drag
			{
				EraserCursor eraser = (EraserCursor)cursor;
				eraser.AddPoint(p);
				if(!eraser.IsEmpty) DrawSandwich();
			}
			else if(stage == 2 && cursor is EraserCursor)	// Release
			{
				EraserCursor eraser = (EraserCursor)cursor;
				eraser.AddPoint(p);
				cursor = null;

				sandwich.Dispose();
				sandwich = null;

				if(!eraser.IsEmpty)
				{
					AbstractRenderingCommand cmd = eraser.GetGeneratedCommand();
					currentLayer.AddRenderingCommand(cmd);
					doc.History.Add(cmd);
				}

				Refresh(true);
			}
		}

		/// <summary>
		/// Drags out the chosen shape from a point on the canvas. On release it is drawn on the
		/// raster layer inside the selection, or, when the shape settings ask for a layer or the
		/// current layer is a vector layer, it becomes a new vector layer above the current one.
		/// A drag that gives no shape draws nothing.
		/// </summary>
		private void DoShape(int mouseX, int mouseY, int stage)
		{
			if(currentLayer.Visible == false) return;
			Point p = TranslateViewPointToDocPoint(mouseX, mouseY);
			bool asLayer = GlobalApplicationSettings.DrawingShapeCreateAsLayer || currentLayer is VectorLayer;

			if(stage == 0)	// Left click
			{
				GraphicsUnit unit = GraphicsUnit.Pixel;
				if(currentLayer.Canvas.GetBounds(ref unit).Contains(p) == false) return;

				// A vector layer has no clip, so only a shape drawn into a raster layer is kept
				// inside the selection.
				Region clip = (asLayer || selectRegion == null) ? null : selectRegion.Clone();
				cursor = new ShapeCursor(GlobalApplicationSettings.DrawingShape, p, GlobalApplicationSettings.CurrentBrush, GlobalApplicationSettings.DrawingShapePenSize, GlobalApplicationSettings.DrawingShapeFill, clip);
			}
			else if(stage == 1 && cursor is ShapeCursor)	// Drag
			{
				((ShapeCursor)cursor).Move(p);
				Refresh();
			}
			else if(stage == 2 && cursor is ShapeCursor)	// Release
			{
				ShapeCursor shape = (ShapeCursor)cursor;
				shape.Move(p);
				cursor = null;

				if(shape.IsEmpty)
				{
					Refresh();
					return;
				}

				AbstractRenderingCommand cmd = shape.GetGeneratedCommand();

				if(asLayer)
				{
					VectorLayer newLayer = new VectorLayer(doc.Width, doc.Height, "Shape Layer");
					newLayer.AddRenderingCommand(cmd);

					// As for a text layer, the history entry comes first; undo removes the layer
					// and makes the previous one current again.
					doc.History.Add(new AddLayerDocCommand(newLayer, currentLayer));
					doc.Layers.InsertAbove(newLayer, currentLayer);

					currentLayer = newLayer;

					GlobalApplicationSettings.LayerControl.RefreshList();
					GlobalApplicationSettings.LayerControl.SetCurrentLayer(newLayer);
				}
				else
				{
					currentLayer.AddRenderingCommand(cmd);
					doc.History.Add(cmd);
				}

				Refresh(true);
			}
		}

		/// <summary>
		/// Drags the layer, or on a raster layer the selected pixels when the drag starts inside
		/// the selection; the selection outline goes with them. The drag must start on the canvas,
		/// and release gives one undoable command unless nothing moved.
		/// </summary>
		private void DoMove(int mouseX, int mouseY, int stage)
		{
			if(currentLayer.Visible == false) return;
			Point p = TranslateViewPointToDocPoint(mouseX, mouseY);

			if(stage == 0)	// Left click
			{
				GraphicsUnit unit = GraphicsUnit.Pixel;
				if(currentLayer.Canvas.GetBounds(ref unit).Contains(p) == false) return;

				moveStartPoint = p;
				moveOffset = new Point(0, 0);

				if(currentLayer is RasterLayer && selectRegion != null && selectRegion.IsVisible(p))
				{
					RasterLayer layer = (RasterLayer)currentLayer;

					// The selected pixels float in pendingMoveImg while their old place shows
					// empty. The canvas is kept as it is now and put back before the real command
					// moves them.
					pendingMoveImg = layer.CopyData(selectRegion);
					moveInSelectionHomeRegion = selectRegion.Clone();

					layer.StartPreviewModify();
					DeleteRegionRenderingCommand lift = new DeleteRegionRenderingCommand(selectRegion.Clone());
					layer.RenderPreviewModifyCommand(lift);
					lift.Dispose();

					mouseInSelectionMove = true;
					Refresh(true);
				}
				else
					sandwich = new LayerSandwich(doc, currentLayer);
			}
			else if(stage == 1)	// Drag
			{
				Point offset = new Point(p.X - moveStartPoint.X, p.Y - moveStartPoint.Y);

				if(mouseInSelectionMove)
				{
					MoveSelectionBy(offset.X - moveOffset.X, offset.Y - moveOffset.Y);
					moveOffset = offset;
					Refresh();
				}
				else if(sandwich != null)
				{
					moveOffset = offset;
					MoveTheCheese(offset);
				}
			}
			else if(stage == 2)	// Release
			{
				Point offset = new Point(p.X - moveStartPoint.X, p.Y - moveStartPoint.Y);

				if(mouseInSelectionMove)
				{
					MoveSelectionBy(offset.X - moveOffset.X, offset.Y - moveOffset.Y);
					moveOffset = new Point(0, 0);
					mouseInSelectionMove = false;

					((RasterLayer)currentLayer).EndPreviewModify();
					pendingMoveImg.Dispose();
					pendingMoveImg = null;

					if(offset.X != 0 || offset.Y != 0)
					{
						MoveRasterSelectionCommand cmd = new MoveRasterSelectionCommand(moveInSelectionHomeRegion, offset);
						currentLayer.AddRenderingCommand(cmd);
						doc.History.Add(cmd);
					}
					else
						moveInSelectionHomeRegion.Dispose();

					moveInSelectionHomeRegion = null;
					Refresh(true);
				}
				else if(sandwich != null)
				{
					moveOffset = new Point(0, 0);
					sandwich.Dispose();
					sandwich = null;

					if(offset.X != 0 || offset.Y != 0)
					{
						AbstractRenderingCommand cmd;
						if(currentLayer is VectorLayer)
						{
							Matrix m = new Matrix();
							m.Translate(offset.X, offset.Y);
							cmd = new MatrixVectorCommand(m);
						}
						else
							cmd = new MoveCanvasRenderingCommand(offset);

						currentLayer.AddRenderingCommand(cmd);
						doc.History.Add(cmd);
					}

					Refresh(true);
				}
			}
		}

		/// <summary>
		/// A marquee (square, rectangle, circle, ellipse) or freehand outline dragged on the view,
		/// or with the automatic shape a click on the canvas that selects the area of the clicked
		/// colour. The new selection replaces the old one; a drag or click that encloses nothing
		/// keeps the old one.
		/// </summary>
		private void DoSelect(int mouseX, int mouseY, int stage)
		{
			if(currentLayer.Visible == false) return;
			Point p = TranslateViewPointToDocPoint(mouseX, mouseY);

			if(stage == 0)	// Left click
			{
				if(GlobalApplicationSettings.SelectShape == SelectShapeType.AUTOMATIC)
				{
					GraphicsUnit unit = GraphicsUnit.Pixel;
					if(currentLayer.Canvas.GetBounds(ref unit).Contains(p) == false) return;

					GraphicsPath path = BitmapFiller.FindFillPath(currentLayer.Canvas, p);
					// An area that reaches no other colour has no outline.
					if(path.PointCount == 0)
					{
						path.Dispose();
						return;
					}

					SetSelection(path);
					Refresh(true);
				}
				else
				{
					cursor = new SelectCursor(GlobalApplicationSettings.SelectShape, p);
					mouseDown = true;
				}
			}
			else if(stage == 1 && cursor is SelectCursor)	// Drag
			{
				((SelectCursor)cursor).Move(p);
				Refresh();
			}
			else if(stage == 2 && cursor is SelectCursor)	// Release
			{
				SelectCursor marquee = (SelectCursor)cursor;
				marquee.Move(p);
				cursor = null;

				GraphicsPath path = marquee.GetSelectionPath();
				if(path != null) SetSelection(path);

				Refresh(true);
			}
		}

		/// <summary>
		/// Makes path (in document coordinates, now owned here) the selection, freeing the old
		/// one.
		/// </summary>
		private void SetSelection(GraphicsPath path)
		{
			if(selectPath != null) selectPath.Dispose();
			if(selectRegion != null) selectRegion.Dispose();

			selectPath = path;
			selectRegion = new Region(path);
		}

		/// <summary>
		/// Shifts the selection outline and region by a number of document pixels.
		/// </summary>
		private void MoveSelectionBy(int dx, int dy)
		{
			if(dx == 0 && dy == 0) return;

			Matrix m = new Matrix();
			m.Translate(dx, dy);
			ApplyMatrixToSeletion(m);
			m.Dispose();
		}
		#endregion
	}
}
