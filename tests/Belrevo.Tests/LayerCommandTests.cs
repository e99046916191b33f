/*
 * Unit tests for layers that keep a list of rendering commands. AddRenderingCommand applies a
 * command to the layer's canvas or markers, and RebuildFromCommands replays the list, which the
 * tests call after removing a command, as an undo would. They cover resizes, canvas changes
 * reversed through ChangeCanvasDocCmd.Kill, vector point and attribute edits, flip and mirror,
 * region deletion and the one-based Order that LayerCollection keeps.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Xunit;

using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Tests
{
	public class LayerCommandTests
	{
		private static PathRenderingCommand Dot(int x, int y)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(new Rectangle(x, y, 1, 1));
			// A 1 x 1 square path at (x, y), painted red.
			return new PathRenderingCommand(path, 1, new BelrevoBrush(Color.Red), true, false, null);
		}

		private static VectorLayer Triangle()
		{
			PointF[] pts = { new PointF(10, 10), new PointF(50, 10), new PointF(50, 40) };
			// GraphicsPath point types: 0 starts the figure, 1 is a line point and 0x80 closes the
			// subpath, so the triangle is closed.
			byte[] types = { 0, 1, 1 | 0x80 };
			return new VectorLayer(60, 60, "Shape", 1, true, pts, types, Color.Black.ToArgb(), 1, false);
		}

		[Fact]
		public void UndoAfterStencilResizeKeepsEarlierDrawingScaled()
		{
			RasterLayer layer = new RasterLayer(20, 20, "Layer 1");
			layer.AddRenderingCommand(Dot(4, 4));
			// The resize doubles 20 to 40, so the earlier dot at 4 is scaled to cover 8 and 9; (9,
			// 9) is checked below.
			layer.AddRenderingCommand(new ResizeCanvasCommand(40, 40));
			PathRenderingCommand later = Dot(30, 30);
			layer.AddRenderingCommand(later);

			// Removing the last command and rebuilding replays only the dot and the resize, so the
			// size stays 40 and the later dot at (30, 30) is gone.
			layer.Commands.Remove(later);
			layer.RebuildFromCommands();

			Assert.Equal(40, layer.Canvas.Width);
			Assert.Equal(255, layer.Canvas.GetPixel(9, 9).A);
			Assert.Equal(0, layer.Canvas.GetPixel(30, 30).A);
		}

		[Fact]
		public void EmptyVectorLayerRebuildsAtANewSizeAndDisposes()
		{
			VectorLayer layer = new VectorLayer(20, 20, "Shape Layer");
			layer.RebuildFromCommands(40, 30);
			Assert.Equal(new Size(40, 30), layer.Canvas.Size);
			layer.Dispose();
		}

		[Fact]
		public void UndoingACanvasChangeRestoresSizeAndPlace()
		{
			RasterLayer raster = new RasterLayer(60, 60, "Layer 1");
			raster.AddRenderingCommand(Dot(4, 4));
			VectorLayer vector = Triangle();
			ChangeCanvasDocCmd change = new ChangeCanvasDocCmd(60, 60);
			foreach (AbstractLayer layer in new AbstractLayer[] { raster, vector })
			{
				// Each layer gets its own command, shifting content by (10, 5) onto a 100 x 80
				// canvas, and all of them are grouped under one document command.
				ChangeCanvasSizeCommand cmd = new ChangeCanvasSizeCommand(new Point(10, 5), 100, 80);
				layer.AddRenderingCommand(cmd);
				change.Add(cmd);
			}
			// The dot moves from (4, 4) to (14, 9), and the first marker from (10, 10) to (20,
			// 15).
			Assert.Equal(255, raster.Canvas.GetPixel(14, 9).A);
			Assert.Equal(new PointF(20, 15), vector.Markers[0]);

			// Kill reverses the grouped changes: both layers return to 60 x 60 with their content
			// back in place.
			change.Kill();

			Assert.Equal(new Size(60, 60), raster.Canvas.Size);
			Assert.Equal(255, raster.Canvas.GetPixel(4, 4).A);
			Assert.Equal(new Size(60, 60), vector.Canvas.Size);
			Assert.Equal(new PointF(10, 10), vector.Markers[0]);
		}

		[Fact]
		public void VectorPointEditsApplyAndReplay()
		{
			VectorLayer layer = Triangle();

			// Inserting a line point at index 1 adds one marker, taking the count from 3 to 4.
			layer.AddRenderingCommand(new ModifyVectorRenderingCommand(1, new PointF(30, 10), ModifyVectorRenderingCommand.INSERT_LINE));
			Assert.Equal(new PointF(30, 10), layer.Markers[1]);
			Assert.Equal(4, layer.Markers.Length);

			// Converting that point to a curve adds two more markers, 6 in all; masking with 7
			// gives 3, the Bezier point type.
			layer.AddRenderingCommand(new ModifyVectorRenderingCommand(1, new PointF(30, 10), ModifyVectorRenderingCommand.CONVERT_TO_CURVE));
			Assert.Equal(6, layer.Markers.Length);
			Assert.Equal(3, layer.Types[3] & 7);

			// The point-only form must restore the original three markers and keep the figure
			// closed.
			layer.AddRenderingCommand(new ModifyVectorRenderingCommand(new PointF(20, 10)));
			Assert.Equal(new PointF[] { new PointF(10, 10), new PointF(50, 10), new PointF(50, 40) }, layer.Markers);
			Assert.True(layer.Closed);

			// Afterwards the path is open, filled and drawn with a 3 pixel pen.
			layer.AddRenderingCommand(new VectorAttributesCommand(3, null, true, false));
			Assert.False(layer.Closed);
			Assert.True(layer.Filled);
			Assert.Equal(3, layer.Pen.Width);

			// Replaying all four commands from the start must give the same end state.
			layer.RebuildFromCommands();
			Assert.Equal(3, layer.Markers.Length);
			Assert.False(layer.Closed);
		}

		[Fact]
		public void FlipAndMirrorTurnTheLayer()
		{
			RasterLayer layer = new RasterLayer(10, 10, "Layer 1");
			layer.AddRenderingCommand(Dot(1, 2));
			Rectangle all = new Rectangle(0, 0, 10, 10);

			// Mirror maps x to 9 - x in a 10 pixel width, moving (1, 2) to (8, 2); Flip then maps
			// y to 9 - y, giving (8, 7).
			layer.AddRenderingCommand(new FlipMirrorRasterRenderingCommand(new Region(all), new Region(all), Belrevo.Lib.DataObjects.ModifyActionType.MIRROR));
			Assert.Equal(255, layer.Canvas.GetPixel(8, 2).A);
			Assert.Equal(0, layer.Canvas.GetPixel(1, 2).A);

			layer.AddRenderingCommand(new FlipMirrorRasterRenderingCommand(new Region(all), new Region(all), Belrevo.Lib.DataObjects.ModifyActionType.FLIP));
			Assert.Equal(255, layer.Canvas.GetPixel(8, 7).A);
		}

		[Fact]
		public void ErasingRoundHeadsThenDeletingClearsBoth()
		{
			RasterLayer layer = new RasterLayer(40, 40, "Layer 1");
			GraphicsPath all = new GraphicsPath();
			all.AddRectangle(new Rectangle(0, 0, 40, 40));
			layer.AddRenderingCommand(new PathRenderingCommand(all, 1, new BelrevoBrush(Color.Red), true, false, null));

			Region heads = new Region();
			heads.MakeEmpty();
			// Five overlapping 8 pixel circles at x 2, 4, 6, 8 and 10, spanning y 2 to 9, are
			// joined into one region and deleted by one command; (6, 6) lies inside them.
			for (int i = 0; i < 5; i++)
			{
				GraphicsPath head = new GraphicsPath();
				head.AddEllipse(2 + i * 2, 2, 8, 8);
				heads.Union(head);
			}
			layer.AddRenderingCommand(new DeleteRegionRenderingCommand(heads));
			// A second delete clears 20 to 29 on both axes; (35, 35) is outside both deletes and
			// stays opaque.
			layer.AddRenderingCommand(new DeleteRegionRenderingCommand(new Region(new Rectangle(20, 20, 10, 10))));

			Assert.Equal(0, layer.Canvas.GetPixel(6, 6).A);
			Assert.Equal(0, layer.Canvas.GetPixel(25, 25).A);
			Assert.Equal(255, layer.Canvas.GetPixel(35, 35).A);
		}

		[Fact]
		public void LayerListKeepsOneBasedOrders()
		{
			LayerCollection layers = new LayerCollection();
			RasterLayer bottom = new RasterLayer(10, 10, "Bottom");
			RasterLayer top = new RasterLayer(10, 10, "Top");
			RasterLayer middle = new RasterLayer(10, 10, "Middle");
			layers.Add(bottom);
			layers.Add(top);
			// Orders are one-based: 1, 2, 3 for bottom, middle and top after middle is inserted
			// above bottom.
			layers.InsertAbove(middle, bottom);
			Assert.Equal(new[] { 1, 2, 3 }, new[] { bottom.Order, middle.Order, top.Order });

			layers.Remove(middle);
			Assert.Equal(2, top.Order);
			// middle still reports Order 2 after removal, so this inserts at zero-based index 1,
			// between the other two layers, and moves top back to 3.
			layers.InsertAt(middle.Order - 1, middle);
			Assert.Same(middle, layers[1]);
			Assert.Equal(3, top.Order);
		}
	}
}
