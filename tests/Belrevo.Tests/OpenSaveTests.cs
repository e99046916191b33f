/*
 * Round-trips a project through OpenSaveUtility: SavePDO writes the document to SaveFileName, and
 * the test expects it to return 0; OpenPDO reads the file back into a new ProjectDocument. The
 * saved project mixes a raster layer and a vector layer filled with a material. Both layer kinds,
 * their names and flags, and the material's own picture are checked after reopening.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Xunit;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Materials;
using Belrevo.Lib.Utilities;

namespace Belrevo.Tests
{
	public class OpenSaveTests
	{
		[Fact]
		public void SavedStencilOpensWithItsLayers()
		{
			ProjectDocument doc = new ProjectDocument("Round Trip", 40, 30, ProjectMeasurementUnitType.PIXELS);
			RasterLayer raster = (RasterLayer)doc.Layers[0];
			raster.Canvas.SetPixel(3, 4, Color.Red);
			// The name contains "&", which must survive saving unchanged.
			raster.Name = "Sky & sea";

			Bitmap tile = new Bitmap(4, 4);
			tile.SetPixel(1, 1, Color.Blue);
			MaterialItem material = new MaterialItem("brick & mortar", tile, false, false);
			PointF[] pts = { new PointF(5, 5), new PointF(20, 5), new PointF(20, 15) };
			byte[] types = { (byte)PathPointType.Start, (byte)PathPointType.Line, (byte)(PathPointType.Line | PathPointType.CloseSubpath) };
			// This name holds "<", ">" and "&", and the layer's brush uses the material rather
			// than a colour.
			doc.Layers.Add(new VectorLayer(40, 30, "Shape <1> & more", 0, false, pts, types, material, 2, true));

			doc.SaveFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cyt");
			Assert.Equal(0, OpenSaveUtility.SavePDO(doc));
			ProjectDocument back = OpenSaveUtility.OpenPDO(doc.SaveFileName);
			File.Delete(doc.SaveFileName);

			Assert.Equal(40, back.Width);
			Assert.Equal(30, back.Height);
			Assert.Equal(2, back.Layers.Count);
			Assert.Equal("Sky & sea", back.Layers[0].Name);
			Assert.Equal(Color.Red.ToArgb(), back.Layers[0].Canvas.GetPixel(3, 4).ToArgb());
			VectorLayer shape = (VectorLayer)back.Layers[1];
			Assert.Equal("Shape <1> & more", shape.Name);
			Assert.Equal(2, shape.Order);
			Assert.False(shape.Visible);
			Assert.Equal(pts, shape.Markers);
			Assert.Equal(types, shape.Types);
			Assert.Equal("brick & mortar", shape.Brush.Material.Name);
			// The material picture itself is stored: its blue pixel at (1, 1) comes back.
			Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)shape.Brush.Material.Img).GetPixel(1, 1).ToArgb());
		}

		[Fact]
		public void TextFileIsNotAStencil()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cyt");
			File.WriteAllText(file, "not a stencil");
			// Any exception type is accepted for a file that holds plain text.
			Assert.ThrowsAny<Exception>(() => OpenSaveUtility.OpenPDO(file));
			File.Delete(file);
		}
	}
}
