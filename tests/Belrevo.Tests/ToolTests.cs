/*
 * Drives each raster tool through the view's mouse, key and menu events on a fresh stencil, then
 * checks the layer's pixels, the selection region, the layer list and the undo history. Each test
 * runs its body inside Run, opens a stencil with NewStencil, sets the colour and the tool panel's
 * controls, then drags or clicks, and ends with CloseAll. The colour, the current tool and the
 * tool settings live in GlobalApplicationSettings and carry over between tests, so a test that
 * paints sets its colour itself. Pixel checks read alpha through A and whole colours through At.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.UI;
using static Belrevo.Tests.TestProgram;

namespace Belrevo.Tests
{
	/// <summary>
	/// The drawing tools on a raster layer, used through the view's mouse events.
	/// </summary>
	public class ToolTests
	{
		/// <summary>
		/// Kept as ARGB ints so they compare directly with the ints At returns; comparing Color
		/// values would also compare whether the colour is a named one.
		/// </summary>
		private static readonly int Red = Color.Red.ToArgb();
		private static readonly int Blue = Color.Blue.ToArgb();

		/// <summary>
		/// Sets the shared colour that the pen, shape, text and fill tools then paint with; it
		/// stays set for later tests.
		/// </summary>
		private static void Colour(Color color)
		{
			GlobalApplicationSettings.ColorWheelControl.SetColor(color);
		}

		/// <summary>
		/// Whether any pixel of the layer inside the rectangle is drawn.
		/// </summary>
		private static bool Any(AbstractLayer layer, int x, int y, int w, int h)
		{
			// Scans column by column and returns on the first pixel with non-zero alpha; a zero
			// width or height gives false. Example: Any(layer, 19, 14, 3, 3) checks the nine
			// pixels from (19, 14) to (21, 16).
			for (int i = x; i < x + w; i++)
				for (int j = y; j < y + h; j++)
					if (A(layer, i, j) != 0) return true;
			return false;
		}

		/// <summary>
		/// Reads alpha only, so a pixel counts as drawn whatever its colour, and an erased or
		/// untouched pixel reads 0.
		/// </summary>
		private static int A(AbstractLayer layer, int x, int y)
		{
			return layer.Canvas.GetPixel(x, y).A;
		}

		/// <summary>
		/// Undoes through the menu item, as a user would; the assertions after each call show it
		/// reverts one history entry.
		/// </summary>
		private static void Undo(SMI smi)
		{
			Click(smi, "undoMenuItem");
		}

		[Fact]
		public void PenDrawsInTheColourAndSizeInsideTheSelection()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				Colour(Color.Blue);
				// The selection ends at x 20, so the stroke to (35, 20) is clipped there, which
				// the empty right-half check confirms.
				SelectRect(view, 0, 0, 20, 39);
				Use(ToolType.PEN);
				// A head of 5 centred on y 20 covers rows 19 and 21 but nothing from row 24 down.
				Setting<NumericUpDown>("tsPenPlugInControl1", "penSizeUpDown").Value = 5;
				DragOn(view, new Point(5, 20), new Point(15, 20), new Point(35, 20));

				Assert.Equal(new[] { Blue, Blue, Blue }, new[] { At(layer, 10, 20), At(layer, 10, 19), At(layer, 10, 21) });
				Assert.False(Any(layer, 0, 24, 40, 16));
				Assert.False(Any(layer, 20, 0, 20, 40));
				// The whole drag is one history entry, so a single undo clears the layer.
				Assert.Equal(1, view.Document.History.Count);

				Undo(smi);
				Assert.False(Any(layer, 0, 0, 40, 40));
				CloseAll(smi);
			});
		}

		[Fact]
		public void EraserClearsWithARoundAndASquareHeadOfItsSize()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				Block(layer, Color.Red, new Rectangle(0, 0, 40, 40));
				int[] before = Pixels(layer.Canvas);
				Use(ToolType.ERASER);
				Setting<NumericUpDown>("tsEraserPlugInControl1", "toolSizeUpDown").Value = 10;

				// A head of 10 around each point: the round one misses the corner of its square.
				Setting<RadioButton>("tsEraserPlugInControl1", "circleRadioButton").Checked = true;
				DragOn(view, new Point(5, 10), new Point(35, 10));
				// The stroke runs along y 10 with a round head of 10: (20, 14) is within reach and
				// cleared, (20, 16) is not, and the corner (0, 5) is about 7 from the start (5,
				// 10), outside the circle but inside a 10-wide square.
				Assert.Equal(new[] { 0, 0, 255, 255 }, new[] { A(layer, 20, 10), A(layer, 20, 14), A(layer, 20, 16), A(layer, 0, 5) });

				Setting<RadioButton>("tsEraserPlugInControl1", "squareRadioButton").Checked = true;
				DragOn(view, new Point(5, 30), new Point(35, 30));
				// The square head clears the corner (0, 25), 5 left of and 5 above the start (5,
				// 30), and row 34, but not row 36.
				Assert.Equal(new[] { 0, 0, 255 }, new[] { A(layer, 20, 34), A(layer, 0, 25), A(layer, 20, 36) });
				Assert.Equal(2, view.Document.History.Count);

				Undo(smi);
				Undo(smi);
				// Two undos restore the snapshot taken before erasing, pixel for pixel.
				Assert.Equal(before, Pixels(layer.Canvas));

				// Stored settings load into the panel whole, as at start-up.
				GlobalApplicationSettings.EraserHeadType = 0;
				GlobalApplicationSettings.EraserHeadSize = 12;
				// Both values must read back as set; if applying one to the panel reset the other,
				// this check fails.
				GlobalApplicationSettings.ToolSettings.UpdateToolSettings();
				Assert.Equal(new[] { 0, 12 }, new[] { GlobalApplicationSettings.EraserHeadType, GlobalApplicationSettings.EraserHeadSize });
				CloseAll(smi);
			});
		}

		[Fact]
		public void EachShapeDrawsOutlinedAndFilled()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				Colour(Color.Blue);
				Use(ToolType.SHAPE);
				// Every value of DrawingShapeType is tried, so the bounds rules below must hold
				// for each one.
				foreach (DrawingShapeType shape in Enum.GetValues(typeof(DrawingShapeType)))
				{
					// Dragged from (5, 5) to (35, 25): squares and circles take the shorter side.
					bool square = shape == DrawingShapeType.SQUARE || shape == DrawingShapeType.ROUNDED_SQUARE || shape == DrawingShapeType.CIRCLE;
					// The drag spans 30 by 20; square kinds take the 20 side, so their right edge
					// is 5 + 20 = 25, while the others reach 35.
					int right = square ? 25 : 35;
					foreach (bool filled in new[] { false, true })
					{
						string what = shape + (filled ? " filled" : "");
						// Width 1, and fill off and then on for each shape.
						ShapeSettings(shape, 1, filled, false);
						DragOn(view, new Point(5, 5), new Point(20, 15), new Point(35, 25));
						Assert.Single(view.Document.Layers);
						Assert.Equal(1, view.Document.History.Count);
						if (shape == DrawingShapeType.LINE)
						{
							// A line passes through the drag's midpoint (20, 15) and never reaches
							// the lower-left block.
							Assert.True(Any(layer, 19, 14, 3, 3), what);
							Assert.False(Any(layer, 5, 20, 10, 20), what);
						}
						else
						{
							// The right edge crosses y 15 at x right; the 3 by 3 window allows a
							// pixel of slack either side.
							Assert.True(Any(layer, right - 1, 14, 3, 3), what);
							// Nothing from right + 2 to the canvas edge: 38 - right columns, so
							// the range ends at x 39.
							Assert.False(Any(layer, right + 2, 0, 38 - right, 40), what);
							// (right - 10, 15) lies inside every non-line shape, for example (15,
							// 15) is the centre of the circle, so it is drawn only when filled.
							Assert.Equal(filled ? 255 : 0, A(layer, right - 10, 15));
						}
						Undo(smi);
						// Each pass is undone, so the next shape starts on a blank layer and the
						// history check of 1 still holds.
						Assert.False(Any(layer, 0, 0, 40, 40), what);
					}
				}
				CloseAll(smi);
			});
		}

		[Fact]
		public void ShapeBecomesAVectorLayerAsThePanelSaysOrOnAVectorLayer()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				ProjectDocument doc = view.Document;
				// The rectangle goes onto a new vector layer above the base, with its corners as
				// markers starting at the drag start and going clockwise, and the tool switches to
				// Modify.
				VectorLayer shape = VectorShape(view, DrawingShapeType.RECTANGLE, new Point(10, 10), new Point(30, 30));
				Assert.Equal(2, doc.Layers.Count);
				Assert.Same(shape, doc.Layers[1]);
				Assert.Equal("Shape Layer", shape.Name);
				Assert.Equal(new[] { new PointF(10, 10), new PointF(30, 10), new PointF(30, 30), new PointF(10, 30) }, shape.Markers);
				Assert.Equal(ToolType.MODIFY, GlobalApplicationSettings.ToolControl.CurrentTool);
				Assert.False(Any(doc.Layers[0], 0, 0, 40, 40));

				Use(ToolType.SHAPE);
				// With the vector option off, a shape drawn while a vector layer is current still
				// becomes a further vector layer.
				ShapeSettings(DrawingShapeType.ELLIPSE, 1, false, false);
				DragOn(view, new Point(5, 5), new Point(20, 30));
				Assert.Equal(3, doc.Layers.Count);
				Assert.IsType<VectorLayer>(doc.Layers[2]);

				// Undoing the ellipse removes its layer and makes the first shape current again.
				Undo(smi);
				Assert.Equal(2, doc.Layers.Count);
				Assert.Same(shape, view.CurrentLayer);
				CloseAll(smi);
			});
		}

		[Fact]
		public void TextGoesWhereClickedOrIntoANewLayer()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 100, 60);
				ProjectDocument doc = view.Document;
				AbstractLayer layer = view.CurrentLayer;
				Colour(Color.Blue);
				Use(ToolType.TEXT);
				// The first pass writes on the current layer, the second asks for a new layer.
				foreach (bool newLayer in new[] { false, true })
				{
					// Fills in the text dialog that the next click opens: the letter W, the
					// new-layer choice, then OK.
					Answer<TextToolDlg>(dlg =>
					{
						((TextBox)Field(dlg, "textBox")).Text = "W";
						((CheckBox)Field(dlg, "newLayerCheckBox")).Checked = newLayer;
						dlg.DialogResult = DialogResult.OK;
					});
					DragOn(view, new Point(5, 5));
					// Escape while the text floats leaves it to be placed.
					Call(view, "OnKeyDown", new KeyEventArgs(Keys.Escape));
					// The text is placed at the click (50, 20), not at the hover point, as the
					// pixel checks below show.
					Hover(view, 30, 40);
					DragOn(view, new Point(50, 20));
				}

				// The first text is on the layer, below and right of the click; the second on a
				// new layer above it.
				Assert.True(Any(layer, 50, 20, 50, 40));
				// Nothing above row 20 or left of column 50, so the text extends right of and
				// below the click.
				Assert.False(Any(layer, 0, 0, 100, 20) || Any(layer, 0, 0, 50, 60));
				Assert.Equal(2, doc.Layers.Count);
				Assert.Equal("Text Layer", doc.Layers[1].Name);
				Assert.Same(doc.Layers[1], view.CurrentLayer);
				// Both passes put the same pixels at the same spot.
				Assert.Equal(Pixels(layer.Canvas), Pixels(doc.Layers[1].Canvas));

				// The second pass made two entries, the text and its new layer, so two undos leave
				// one layer and a third removes the first text.
				Undo(smi);
				Undo(smi);
				Assert.Single(doc.Layers);
				Undo(smi);
				Assert.False(Any(layer, 0, 0, 100, 60));
				CloseAll(smi);
			});
		}

		[Fact]
		public void SelectWithEachShapeThenSelectLayerAndDeselect()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				Block(view.CurrentLayer, Color.Red, new Rectangle(4, 4, 16, 16));
				Use(ToolType.SELECT);
				ComboBox shapes = Setting<ComboBox>("tsSelectPlugInControl1", "shapeComboBox");

				// Dragged from (10, 10) to (30, 20), freehand through (30, 10): a point inside
				// each shape and one outside it that a neighbouring shape would hold.
				object[][] cases =
				{
					new object[] { SelectShapeType.SQUARE, new Point(12, 12), new Point(25, 15) },
					new object[] { SelectShapeType.RECTANGLE, new Point(29, 19), new Point(5, 5) },
					new object[] { SelectShapeType.CIRCLE, new Point(15, 15), new Point(10, 10) },
					new object[] { SelectShapeType.ELLIPSE, new Point(25, 15), new Point(10, 10) },
					new object[] { SelectShapeType.FREEHAND, new Point(28, 12), new Point(12, 18) },
					new object[] { SelectShapeType.AUTOMATIC, new Point(15, 15), new Point(25, 25) },
				};
				// The combo index is taken from the enum value, so these cases depend on the combo
				// listing shapes in enum order.
				foreach (object[] c in cases)
				{
					shapes.SelectedIndex = (int)(SelectShapeType)c[0];
					// Automatic takes one click at (10, 10) inside the red block (4 to 19) and
					// selects that block, so (15, 15) is in and (25, 25) is out.
					if ((SelectShapeType)c[0] == SelectShapeType.AUTOMATIC)
						DragOn(view, new Point(10, 10));
					else if ((SelectShapeType)c[0] == SelectShapeType.FREEHAND)
						DragOn(view, new Point(10, 10), new Point(30, 10), new Point(30, 20));
					else
						DragOn(view, new Point(10, 10), new Point(20, 15), new Point(30, 20));
					// Square and circle use the shorter side, 10 to 20; ellipse and rectangle span
					// 10 to 30 by 10 to 20; freehand is the triangle through (10, 10), (30, 10)
					// and (30, 20).
					Assert.True(view.SelectionRegion.IsVisible((Point)c[1]), c[0] + " in");
					Assert.False(view.SelectionRegion.IsVisible((Point)c[2]), c[0] + " out");
				}

				Click(smi, "selectAllMenuItem");
				// Select all covers the canvas, including both far corners.
				Assert.True(view.SelectionRegion.IsVisible(0, 0) && view.SelectionRegion.IsVisible(38, 38));
				Click(smi, "deselectMenuItem");
				Assert.Null(view.SelectionPath);
				// No selection step in this test added a history entry.
				Assert.Equal(0, view.Document.History.Count);
				CloseAll(smi);
			});
		}

		[Fact]
		public void MoveDragsTheLayerOrTheSelection()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				Block(layer, Color.Red, new Rectangle(0, 0, 9, 9));
				Block(layer, Color.Blue, new Rectangle(20, 20, 9, 9));
				Use(ToolType.MOVE);
				// The drag moves the whole layer by (10, 5): red 0 to 8 lands at 10 to 18 by 5 to
				// 13, blue at 30 to 38 by 25 to 33, and (2, 2) is left clear.
				DragOn(view, new Point(25, 25), new Point(30, 28), new Point(35, 30));
				Assert.Equal(new[] { Red, Blue }, new[] { At(layer, 12, 7), At(layer, 32, 27) });
				Assert.Equal(0, A(layer, 2, 2));
				Undo(smi);
				Assert.Equal(Red, At(layer, 2, 2));

				// Only the selected red block moves, and the selection with it.
				SelectRect(view, 0, 0, 15, 15);
				Use(ToolType.MOVE);
				// Only the selection's contents move, by (10, 0): red lands at 10 to 18 by 0 to 8,
				// blue stays at (25, 25), and the selection shifts to cover (22, 5).
				DragOn(view, new Point(5, 5), new Point(10, 5), new Point(15, 5));
				Assert.Equal(new[] { Red, Blue }, new[] { At(layer, 12, 2), At(layer, 25, 25) });
				Assert.Equal(0, A(layer, 2, 2));
				Assert.True(view.SelectionRegion.IsVisible(22, 5));
				Assert.Equal(1, view.Document.History.Count);
				Undo(smi);
				Assert.Equal(Red, At(layer, 2, 2));
				CloseAll(smi);
			});
		}

		[Fact]
		public void FillFloodsAnAreaAndRecolorRecoloursTheLayer()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				GraphicsPath ring = new GraphicsPath();
				ring.AddRectangle(new Rectangle(10, 10, 20, 20));
				// Draws a red outline round the square from (10, 10) to (30, 30), a closed border
				// for the flood.
				layer.AddRenderingCommand(new PathRenderingCommand(ring, 3, new BelrevoBrush(Color.Red), false, false, null));
				Colour(Color.Blue);
				Use(ToolType.FILL);
				DragOn(view, new Point(20, 20));
				// The flood from (20, 20) turns the inside blue, stops at the red border and
				// leaves the outside clear.
				Assert.Equal(new[] { Blue, Red }, new[] { At(layer, 20, 20), At(layer, 10, 20) });
				Assert.Equal(0, A(layer, 5, 5));
				Undo(smi);
				Assert.Equal(0, A(layer, 20, 20));

				// Inside a selection the fill stops at its edge; a click outside it does nothing.
				SelectRect(view, 0, 0, 20, 39);
				Use(ToolType.FILL);
				DragOn(view, new Point(15, 20));
				Assert.Equal(new[] { Blue, 0 }, new[] { At(layer, 15, 20), A(layer, 25, 20) });
				// A click outside the selection leaves pixels and history as they were.
				DragOn(view, new Point(25, 20));
				Assert.Equal(0, A(layer, 25, 20));
				Assert.Equal(1, view.Document.History.Count);
				Undo(smi);
				Assert.Equal(0, A(layer, 15, 20));
				Click(smi, "deselectMenuItem");

				Colour(Color.Lime);
				// Recolour turns the drawn red border lime and leaves the clear inside clear, so
				// it changes drawn pixels instead of flooding.
				Press(Field(GlobalApplicationSettings.ToolSettings, "tsFillPlugInControl1"), "recolorButton_Click");
				Assert.Equal(Color.Lime.ToArgb(), At(layer, 10, 20));
				Assert.Equal(0, A(layer, 20, 20));
				Undo(smi);
				Assert.Equal(Red, At(layer, 10, 20));
				CloseAll(smi);
			});
		}

		[Fact]
		public void EyedropperPicksAColourAndEscapeCancelsIt()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				Block(view.CurrentLayer, Color.Red, new Rectangle(0, 0, 20, 20));
				ColorControl colors = GlobalApplicationSettings.ColorWheelControl;
				Colour(Color.Blue);
				Use(ToolType.PEN);

				// The dropper switches the tool to DROPPER; hovering over red only previews it in
				// testColor.
				Press(colors, "dropperButton_Click");
				Assert.Equal(ToolType.DROPPER, GlobalApplicationSettings.ToolControl.CurrentTool);
				Hover(view, 5, 5);
				Assert.Equal(Red, ((Color)Field(colors, "testColor")).ToArgb());
				// Below the canvas or on a clear pixel nothing is picked.
				Hover(view, 5, 45);
				DragOn(view, new Point(5, 45));
				DragOn(view, new Point(30, 30));
				Assert.Equal(ToolType.DROPPER, GlobalApplicationSettings.ToolControl.CurrentTool);
				// A click on red commits it and returns to the pen.
				DragOn(view, new Point(5, 5));
				Assert.Equal(Red, colors.CurrentColor.ToArgb());
				Assert.Equal(ToolType.PEN, GlobalApplicationSettings.ToolControl.CurrentTool);

				Colour(Color.Blue);
				Press(colors, "dropperButton_Click");
				Hover(view, 5, 5);
				// Escape during the preview keeps blue, goes back to the pen and ends the preview.
				Call(view, "OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Equal(ToolType.PEN, GlobalApplicationSettings.ToolControl.CurrentTool);
				Assert.Equal(Blue, colors.CurrentColor.ToArgb());
				Assert.False((bool)Field(colors, "testing"));
				CloseAll(smi);
			});
		}

		[Fact]
		public void CutCopyAndDeleteASelection()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				Block(layer, Color.Red, new Rectangle(0, 0, 40, 40));
				SelectRect(view, 0, 0, 20, 20);

				Click(smi, "copyMenuItem");
				// Copy puts a 20 by 20 bitmap of the selection on the clipboard and leaves the
				// layer and history unchanged.
				Bitmap copied = (Bitmap)Clipboard.GetDataObject().GetData(typeof(Bitmap));
				Assert.Equal(new Size(20, 20), copied.Size);
				Assert.Equal(Red, copied.GetPixel(10, 10).ToArgb());
				Assert.Equal(Red, At(layer, 5, 5));
				Assert.Equal(0, view.Document.History.Count);

				// Cut and delete both clear the selection's pixels, leave the rest, and are undone
				// in one step each.
				foreach (string item in new[] { "cutMenuItem", "deleteMenuItem" })
				{
					Click(smi, item);
					Assert.Equal(0, A(layer, 5, 5));
					Assert.Equal(Red, At(layer, 30, 30));
					Undo(smi);
					Assert.Equal(Red, At(layer, 5, 5));
				}
				CloseAll(smi);
			});
		}

		[Fact]
		public void PasteAsSelectionLayerAndNewStencil()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				ProjectDocument doc = view.Document;
				AbstractLayer layer = view.CurrentLayer;
				Block(layer, Color.Red, new Rectangle(0, 0, 10, 10));
				SelectRect(view, 0, 0, 10, 10);
				Click(smi, "copyMenuItem");
				Click(smi, "deselectMenuItem");
				Use(ToolType.SELECT);

				// Escape drops a floating paste; otherwise a click places it centred there.
				Click(smi, "pasteAsSelectionMenuItem");
				Call(view, "OnKeyDown", new KeyEventArgs(Keys.Escape));
				// After Escape the click places nothing, so no history entry appears.
				DragOn(view, new Point(30, 30));
				Assert.Equal(0, doc.History.Count);
				Click(smi, "pasteAsSelectionMenuItem");
				Hover(view, 20, 20);
				// The 10 by 10 image is centred on (30, 30), spanning 25 to 34, so both checked
				// corners are red.
				DragOn(view, new Point(30, 30));
				Assert.Equal(new[] { Red, Red }, new[] { At(layer, 26, 26), At(layer, 34, 34) });
				Undo(smi);
				Assert.Equal(0, A(layer, 30, 30));

				// The new layer is named Pasted Layer, holds the red image at (20, 20) and
				// switches to Move.
				Click(smi, "pasteAsNewLayerMenuItem");
				Assert.Equal(2, doc.Layers.Count);
				Assert.Equal("Pasted Layer", view.CurrentLayer.Name);
				Assert.Equal(Red, At(view.CurrentLayer, 20, 20));
				Assert.Equal(ToolType.MOVE, GlobalApplicationSettings.ToolControl.CurrentTool);
				Undo(smi);
				Assert.Single(doc.Layers);

				// Opens a new document sized to the clipboard image, 10 by 10, and makes it
				// current.
				Click(smi, "pasteAsNewStencilMenuItem");
				ProjectDocument pasted = GlobalApplicationSettings.CurrentDocument;
				Assert.NotSame(doc, pasted);
				Assert.Equal(new Size(10, 10), new Size(pasted.Width, pasted.Height));
				Assert.Equal(Red, At(pasted.Layers[0], 5, 5));
				CloseAll(smi);
			});
		}

		[Fact]
		public void OffTheCanvasOrWithoutADragNothingChanges()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				Block(layer, Color.Red, new Rectangle(0, 0, 20, 20));
				int[] before = Pixels(layer.Canvas);
				ShapeSettings(DrawingShapeType.RECTANGLE, 1, true, false);
				// Each tool gets a drag that starts at (-5, -5), off the canvas, and a click
				// without a drag; Select skips the drag and Fill skips the click.
				foreach (ToolType tool in new[] { ToolType.PEN, ToolType.ERASER, ToolType.SHAPE, ToolType.MOVE, ToolType.FILL, ToolType.SELECT })
				{
					Use(tool);
					if (tool != ToolType.SELECT) DragOn(view, new Point(-5, -5), new Point(10, 10), new Point(30, 30));
					if (tool != ToolType.FILL) DragOn(view, new Point(10, 10));
				}
				// Select made no selection from the bare click.
				Assert.Null(view.SelectionPath);

				// Nor does a fill outside the selection.
				SelectRect(view, 25, 25, 39, 39);
				Use(ToolType.FILL);
				DragOn(view, new Point(30, 5));
				// Pixels match the snapshot, and neither history nor layers grew.
				Assert.Equal(before, Pixels(layer.Canvas));
				Assert.Equal(0, view.Document.History.Count);
				Assert.Single(view.Document.Layers);
				CloseAll(smi);
			});
		}
	}
}
