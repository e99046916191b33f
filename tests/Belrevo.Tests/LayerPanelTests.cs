/*
 * Drives the single layer-information panel held by GlobalApplicationSettings by calling its
 * button and leave handlers directly. Each test checks the layer, the panel's controls and the
 * document's history. Load retargets that one panel, so a test loads the layer a button should act
 * on before pressing it. Most edits are then taken back with the main window's Undo item to show
 * they were recorded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Tests
{
	/// <summary>
	/// The layer panel's operations on the layer it was loaded with, as the layer list loads it.
	/// </summary>
	public class LayerPanelTests
	{
		/// <summary>
		/// Red as an ARGB int, the form TestProgram.At results are compared with; transparent
		/// pixels are checked through the alpha of GetPixel instead.
		/// </summary>
		private static readonly int Red = Color.Red.ToArgb();

		/// <summary>
		/// Returns the same LayerInfo instance every time, so a second load in one test retargets
		/// the panel rather than making another.
		/// </summary>
		private static LayerInfoControl Load(AbstractLayer layer)
		{
			GlobalApplicationSettings.LayerInfo.LoadData(layer);
			return GlobalApplicationSettings.LayerInfo;
		}

		private static void Press(LayerInfoControl panel, string handler)
		{
			// Handler names are the panel's own method names, such as "layerName_Leave", and the
			// panel itself is passed as sender.
			TestProgram.Call(panel, handler, panel, EventArgs.Empty);
		}

		[Fact]
		public void RenameHideAndShow()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				LayerInfoControl panel = Load(layer);
				TextBox name = (TextBox)TestProgram.Field(panel, "layerName");
				Button hide = (Button)TestProgram.Field(panel, "hideLayerButton");

				// An empty name is refused on leaving the box: the text returns to the current
				// name "Layer 1" and no history entry is made.
				name.Text = "";
				Press(panel, "layerName_Leave");
				Assert.Equal("Layer 1", name.Text);
				Assert.Equal(0, view.Document.History.Count);

				name.Text = "Sky";
				Press(panel, "layerName_Leave");
				Assert.Equal("Sky", layer.Name);
				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal("Layer 1", layer.Name);

				// The hide button toggles Visible and switches its own caption between "Make
				// Visible" and "Hide Layer".
				Press(panel, "hideLayerButton_Click");
				Assert.False(layer.Visible);
				Assert.Equal("Make Visible", hide.Text);
				Press(panel, "hideLayerButton_Click");
				Assert.True(layer.Visible);
				Assert.Equal("Hide Layer", hide.Text);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void MergeIntoTheLayerBelow()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
				ProjectDocument doc = view.Document;
				AbstractLayer bottom = doc.Layers[0];
				RasterLayer top = new RasterLayer(40, 40, "Top");
				doc.Layers.Add(top);
				// The top layer gets a red block over pixels 0 to 18 in both directions, the
				// top-left quarter of the 40 x 40 stencil; the bottom layer stays transparent.
				TestProgram.Block(top, Color.Red, new Rectangle(0, 0, 19, 19));

				// On the bottom layer the same button changes nothing: both layers remain and no
				// history entry is made.
				Press(Load(bottom), "button1_Click");
				Assert.Equal(2, doc.Layers.Count);
				Assert.Equal(0, doc.History.Count);

				LayerInfoControl panel = Load(top);
				Assert.Equal("Merge Layer", ((Button)TestProgram.Field(panel, "button1")).Text);
				// Merging folds the top layer into the one below: one layer remains, it holds red
				// at (10, 10) and it becomes current.
				Press(panel, "button1_Click");
				Assert.Single(doc.Layers);
				Assert.Equal(Red, TestProgram.At(bottom, 10, 10));
				Assert.Same(bottom, view.CurrentLayer);

				// Undo puts the same top layer object back at index 1 and leaves (10, 10) on the
				// bottom layer transparent again.
				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(2, doc.Layers.Count);
				Assert.Same(top, doc.Layers[1]);
				Assert.Equal(0, bottom.Canvas.GetPixel(10, 10).A);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void ConvertAVectorLayerToRaster()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
				ProjectDocument doc = view.Document;
				PointF[] pts = { new PointF(5, 5), new PointF(30, 5), new PointF(30, 30), new PointF(5, 30) };
				// PathPointType codes: a start, two lines and a last line with CloseSubpath set,
				// giving a closed square from (5, 5) to (30, 30).
				byte[] types = { 0, 1, 1, 1 | 0x80 };
				VectorLayer shape = new VectorLayer(40, 40, "Shape", 0, true, pts, types, Color.Red.ToArgb(), 1, true);
				doc.Layers.Add(shape);

				LayerInfoControl panel = Load(shape);
				Assert.Equal("Convert To Raster", ((Button)TestProgram.Field(panel, "button1")).Text);
				// Converting puts a RasterLayer with the same name at index 1, red at (15, 15)
				// inside the square, and the panel then shows the new layer, whose button offers
				// merging.
				Press(panel, "button1_Click");
				AbstractLayer raster = doc.Layers[1];
				Assert.IsType<RasterLayer>(raster);
				Assert.Equal("Shape", raster.Name);
				Assert.Equal(Red, TestProgram.At(raster, 15, 15));
				Assert.Same(raster, view.CurrentLayer);
				Assert.Equal("Merge Layer", ((Button)TestProgram.Field(panel, "button1")).Text);

				TestProgram.Click(smi, "undoMenuItem");
				Assert.Same(shape, doc.Layers[1]);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void RotateTheWholeLayer()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				// Red block over the bottom-right quarter, pixels 20 to 38.
				TestProgram.Block(layer, Color.Red, new Rectangle(20, 20, 19, 19));
				LayerInfoControl panel = Load(layer);
				((NumericUpDown)TestProgram.Field(panel, "rotateUpDown")).Value = 90;
				Press(panel, "rotateButton_Click");
				// Turned 90 degrees about the centre (20, 20), the point (30, 30) lands on (10,
				// 30): a clockwise quarter turn on screen moves the block to the bottom-left.
				Assert.Equal(Red, TestProgram.At(layer, 10, 30));
				Assert.Equal(0, layer.Canvas.GetPixel(30, 30).A);
				Assert.Equal(1, view.Document.History.Count);

				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(Red, TestProgram.At(layer, 30, 30));
				Assert.Equal(0, layer.Canvas.GetPixel(10, 30).A);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void FlipAndMirrorTheWholeLayer()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				TestProgram.Block(layer, Color.Red, new Rectangle(0, 0, 19, 19));
				LayerInfoControl panel = Load(layer);

				// Flip moves the block from the top-left quarter to the bottom-left; mirror then
				// moves it on to the bottom-right.
				Press(panel, "flipButton_Click");
				Assert.Equal(Red, TestProgram.At(layer, 10, 30));
				Assert.Equal(0, layer.Canvas.GetPixel(10, 10).A);
				Press(panel, "mirrorButton_Click");
				Assert.Equal(Red, TestProgram.At(layer, 30, 30));
				Assert.Equal(0, layer.Canvas.GetPixel(10, 30).A);

				// Two undos take back the mirror and then the flip.
				TestProgram.Click(smi, "undoMenuItem");
				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(Red, TestProgram.At(layer, 10, 10));
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}
	}
}
