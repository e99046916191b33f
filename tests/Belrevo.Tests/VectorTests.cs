/*
 * Builds a blue vector rectangle on a 60 by 60 stencil with Square and edits it through the Modify
 * tool's mouse drags and context menus, its panel, the fill tool, the layer panel and the edit
 * menu. After each step the tests check the markers, the point types, the layer list and the
 * history, then undo back to the four Corners. Square leaves the shape's layer current and the
 * Modify tool chosen, with the shape as the first history entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.UI;
using static Belrevo.Tests.TestProgram;

namespace Belrevo.Tests
{
	/// <summary>
	/// A vector square from (10, 10) to (40, 40) drawn with the Shape tool on a 60 x 60 stencil,
	/// edited with the Modify tool on the view.
	/// </summary>
	public class VectorTests
	{
		/// <summary>
		/// Clockwise from the drag start, the order in which VectorShape gives a rectangle's
		/// markers.
		/// </summary>
		private static readonly PointF[] Corners = { new PointF(10, 10), new PointF(40, 10), new PointF(40, 40), new PointF(10, 40) };

		/// <summary>
		/// Sets blue first, so the fill checks on the shape can expect blue.
		/// </summary>
		private static VectorLayer Square(SMI smi, out MasterViewControl view)
		{
			view = NewStencil(smi, 60, 60);
			GlobalApplicationSettings.ColorWheelControl.SetColor(Color.Blue);
			return VectorShape(view, DrawingShapeType.RECTANGLE, new Point(10, 10), new Point(40, 40));
		}

		private static void Undo(SMI smi)
		{
			Click(smi, "undoMenuItem");
		}

		[Fact]
		public void DraggingAMarkerMovesItsPoint()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				Hover(view, 40, 10);
				DragOn(view, new Point(40, 10), new Point(45, 8), new Point(50, 5));
				// Only the second marker moves, to the drop point (50, 5); the drag adds one entry
				// to the shape's one.
				Assert.Equal(new[] { new PointF(10, 10), new PointF(50, 5), new PointF(40, 40), new PointF(10, 40) }, shape.Markers);
				Assert.True(shape.Visible);
				Assert.Equal(2, view.Document.History.Count);

				Undo(smi);
				Assert.Equal(Corners, shape.Markers);
				CloseAll(smi);
			});
		}

		[Fact]
		public void OutlineMenuInsertsAndConvertsTheClickedSegment()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				ContextMenu menu = (ContextMenu)Field(view, "modifyVectorMenu");

				// A right click in the middle of the top edge opens the outline menu.
				Assert.Same(menu, RightClick(view, 25, 10));
				Press(view, "insertNewLineMenuItem_Click");
				// Insert line adds (25, 10) between the first two corners, giving five markers.
				Assert.Equal(new PointF(25, 10), shape.Markers[1]);
				Assert.Equal(5, shape.Markers.Length);
				Undo(smi);

				RightClick(view, 25, 10);
				// Insert curve adds three points with (25, 10) at index 3; 3 in the low three bits
				// of Types is GraphicsPath's Bézier point type.
				Press(view, "insertNewCurveMenuItem_Click");
				Assert.Equal(7, shape.Markers.Length);
				Assert.Equal(new PointF(25, 10), shape.Markers[3]);
				Assert.Equal(3, shape.Types[3] & 7);
				Undo(smi);
				Assert.Equal(Corners, shape.Markers);

				RightClick(view, 25, 10);
				// Converting the top edge to a curve adds two control points, giving six markers;
				// converting back restores the corners.
				Press(view, "convertToCurveMenuItem_Click");
				Assert.Equal(6, shape.Markers.Length);
				Assert.Equal(3, shape.Types[3] & 7);
				Assert.Same(menu, RightClick(view, 25, 10));
				Press(view, "convertToLineMenuItem_Click");
				Assert.Equal(Corners, shape.Markers);
				// The shape and the two conversions make three entries.
				Assert.Equal(3, view.Document.History.Count);

				Undo(smi);
				Assert.Equal(6, shape.Markers.Length);
				Undo(smi);
				Assert.Equal(Corners, shape.Markers);
				CloseAll(smi);
			});
		}

		[Fact]
		public void AddNewLineOrCurveEndsThePathAtTheNextClick()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				// menuItem1_Click adds a line and addNewCurveMenuItem_Click a curve from the
				// path's end to the next click, one marker or three more.
				foreach (string item in new[] { "menuItem1_Click", "addNewCurveMenuItem_Click" })
				{
					// A right click inside the shape, away from the outline, opens the add-point
					// menu.
					Assert.Same(Field(view, "addNewPointMenu"), RightClick(view, 25, 25));
					Press(view, item);
					Hover(view, 45, 45);
					DragOn(view, new Point(50, 55));
					Assert.Equal(item == "menuItem1_Click" ? 5 : 7, shape.Markers.Length);
					Assert.Equal(new PointF(50, 55), shape.Markers[shape.Markers.Length - 1]);
					Assert.True(shape.Visible);
					Undo(smi);
					Assert.Equal(Corners, shape.Markers);
				}
				CloseAll(smi);
			});
		}

		[Fact]
		public void DeletePointIsRefusedBelowThreeCurvePoints()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				Hover(view, 40, 10);
				Assert.Same(Field(view, "deletePointMenu"), RightClick(view, 40, 10));
				Press(view, "deletePointMenuItem_Click");
				// Deleting the corner (40, 10) leaves three markers.
				Assert.Equal(new[] { new PointF(10, 10), new PointF(40, 40), new PointF(10, 40) }, shape.Markers);
				Undo(smi);
				Assert.Equal(Corners, shape.Markers);

				// A line made a curve has a start and three curve points: no menu on a curve point.
				VectorLayer line = VectorShape(view, DrawingShapeType.LINE, new Point(10, 50), new Point(50, 50));
				RightClick(view, 30, 50);
				Press(view, "convertToCurveMenuItem_Click");
				Assert.Equal(4, line.Markers.Length);
				Hover(view, 50, 50);
				// On a path of a start point and three curve points no menu opens, and the marker
				// count stays 4.
				Assert.Null(RightClick(view, 50, 50));
				Assert.Equal(4, line.Markers.Length);
				CloseAll(smi);
			});
		}

		[Fact]
		public void DraggingASizeHandleScalesTheShape()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				// The handle at index 4, which the result shows is the bottom-right one, is
				// grabbed at its centre.
				Rectangle handle = ((Rectangle[])Field(view, "sizeGrabbers"))[4];
				Point grab = new Point(handle.X + handle.Width / 2, handle.Y + handle.Height / 2);
				Mouse(view, "Move", MouseButtons.None, grab.X, grab.Y);
				// 15 canvas units are turned into view pixels with ZoomRatio, so the corner at 40
				// ends at 55.
				Point to = new Point(grab.X + (int)(15 * view.ZoomRatio), grab.Y + (int)(15 * view.ZoomRatio));
				Drag(view, grab, new Point(grab.X + 5, grab.Y + 5), to);
				Assert.Equal(new[] { new PointF(10, 10), new PointF(55, 10), new PointF(55, 55), new PointF(10, 55) }, shape.Markers);

				Undo(smi);
				Assert.Equal(Corners, shape.Markers);
				CloseAll(smi);
			});
		}

		[Fact]
		public void PanelSetsWidthFillAndClose()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				const string panel = "tsModifyVectorPlugInControl1";
				CheckBox filled = Setting<CheckBox>(panel, "filledCheckBox");

				// Width goes to the shape's pen and is stored in VectorModifyValue.
				Setting<NumericUpDown>(panel, "lineWidthUpDown").Value = 4;
				Assert.Equal(4, shape.Pen.Width);
				Assert.Equal(4, GlobalApplicationSettings.VectorModifyValue);
				filled.Checked = true;
				Assert.True(shape.Filled);
				Assert.Equal(Color.Blue.ToArgb(), At(shape, 25, 25));

				// An open shape is not filled.
				Setting<CheckBox>(panel, "closedCheckBox").Checked = false;
				// Opening the outline also clears Filled and unticks the panel checkbox.
				Assert.False(shape.Closed);
				Assert.False(shape.Filled);
				Assert.False(filled.Checked);
				// Width, fill and close add three entries to the shape's one.
				Assert.Equal(4, view.Document.History.Count);

				// Undo runs in reverse: close first, then fill, then width.
				Undo(smi);
				Assert.True(shape.Closed && shape.Filled);
				Undo(smi);
				Undo(smi);
				Assert.Equal(1, shape.Pen.Width);
				Assert.Equal(0, shape.Canvas.GetPixel(25, 25).A);
				CloseAll(smi);
			});
		}

		[Fact]
		public void FillFlipAndMirrorTheShape()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				GlobalApplicationSettings.ColorWheelControl.SetColor(Color.Red);
				Use(ToolType.FILL);
				// Filling inside the shape marks it filled and paints it red.
				DragOn(view, new Point(25, 25));
				Assert.True(shape.Filled);
				Assert.Equal(Color.Red.ToArgb(), At(shape, 25, 25));
				Undo(smi);
				Assert.Equal(0, shape.Canvas.GetPixel(25, 25).A);

				// The layer panel turns it over about the middle of the stencil.
				LayerInfoControl layerPanel = GlobalApplicationSettings.LayerInfo;
				Press(layerPanel, "flipButton_Click");
				// Flip maps y about 30, the stencil's middle: 10 becomes 50 and 40 becomes 20.
				Assert.Equal(new[] { new PointF(10, 50), new PointF(40, 50), new PointF(40, 20), new PointF(10, 20) }, shape.Markers);
				Press(layerPanel, "mirrorButton_Click");
				// Mirror then maps x about 30, so the first marker goes from (10, 50) to (50, 50).
				Assert.Equal(new PointF(50, 50), shape.Markers[0]);
				Undo(smi);
				Undo(smi);
				Assert.Equal(Corners, shape.Markers);
				CloseAll(smi);
			});
		}

		[Fact]
		public void CutCopyAndPasteTheShapeLayer()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				ProjectDocument doc = view.Document;

				Click(smi, "copyMenuItem");
				Click(smi, "pasteAsNewLayerMenuItem");
				Assert.Equal(3, doc.Layers.Count);
				// Paste adds a distinct layer with the same markers.
				Assert.NotSame(shape, doc.Layers[2]);
				Assert.Equal(Corners, ((VectorLayer)doc.Layers[2]).Markers);
				Undo(smi);

				// Cut removes the shape's layer; pasting as selection adds a layer with the same
				// markers.
				Click(smi, "cutMenuItem");
				Assert.Single(doc.Layers);
				Click(smi, "pasteAsSelectionMenuItem");
				Assert.Equal(2, doc.Layers.Count);
				Assert.Equal(Corners, ((VectorLayer)doc.Layers[1]).Markers);
				Undo(smi);
				Undo(smi);
				// Two undos revert the paste and the cut, putting the original layer object back.
				Assert.Same(shape, doc.Layers[1]);

				// Another stencil pastes the same layer.
				ProjectDocument other = NewStencil(smi, 60, 60).Document;
				Click(smi, "pasteAsSelectionMenuItem");
				Assert.Equal(Corners, ((VectorLayer)other.Layers[1]).Markers);
				Undo(smi);
				Assert.Single(other.Layers);
				CloseAll(smi);
			});
		}

		[Fact]
		public void DeleteRemovesTheShapeLayerOnceConfirmed()
		{
			Run(smi =>
			{
				VectorLayer shape = Square(smi, out MasterViewControl view);
				ProjectDocument doc = view.Document;
				// The prompt names the layer; afterwards only the base layer is left.
				Assert.Equal("Are you sure you want to delete 'Shape Layer'?", MessageOf(() => Click(smi, "deleteMenuItem")));
				Assert.Single(doc.Layers);
				Undo(smi);
				Assert.Same(shape, doc.Layers[1]);
				CloseAll(smi);
			});
		}
	}
}
