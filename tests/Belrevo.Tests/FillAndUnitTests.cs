/*
 * Unit tests for flood filling, hole marking, threshold discovery and unit conversion, each run on
 * small drawn bitmaps or histograms, with the expected pixels worked out from the drawing
 * coordinates. Ring and Opaque build a fresh 20 x 20 image for every case, since each fill changes
 * the bitmap it is given. Transparent pixels are checked through their alpha of 0.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Xunit;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Materials;
using Belrevo.Lib.Utilities;

namespace Belrevo.Tests
{
	public class FillAndUnitTests
	{
		/// <summary>
		/// A transparent 20 x 20 canvas with a red ring from 5 to 14.
		/// </summary>
		private static Bitmap Ring()
		{
			Bitmap b = new Bitmap(20, 20);
			Graphics g = Graphics.FromImage(b);
			// A 1 pixel pen draws the outline on pixels 5 through 14 of each side, leaving an
			// enclosed interior from 6 through 13. A new Bitmap starts fully transparent.
			g.DrawRectangle(Pens.Red, 5, 5, 9, 9);
			g.Dispose();
			return b;
		}

		/// <summary>
		/// An opaque white 20 x 20 image with a red line from (10, 0) down to (10, 14).
		/// </summary>
		private static Bitmap Opaque()
		{
			Bitmap b = new Bitmap(20, 20);
			Graphics g = Graphics.FromImage(b);
			g.Clear(Color.White);
			g.DrawLine(Pens.Red, 10, 0, 10, 14);
			g.Dispose();
			return b;
		}

		[Fact]
		public void FloodFillStaysInsideItsBounds()
		{
			Bitmap inside = Ring();
			// Seed (9, 9) lies inside the ring and there is no region: the interior turns blue,
			// the ring stays red and the outside stays transparent.
			new FillRasterRenderingCommand(Color.Blue, new Point(9, 9), new Rectangle(0, 0, 20, 20), null).Render(inside);
			Assert.Equal(Color.Blue.ToArgb(), inside.GetPixel(6, 13).ToArgb());
			Assert.Equal(Color.Red.ToArgb(), inside.GetPixel(5, 5).ToArgb());
			Assert.Equal(0, inside.GetPixel(2, 2).A);

			Bitmap selected = Ring();
			// The region covers x 6 to 9 and y 6 to 13, so (9, 9) is filled while (12, 9), inside
			// the ring but right of the region, is not.
			new FillRasterRenderingCommand(Color.Blue, new Point(9, 9), new Rectangle(0, 0, 20, 20), new Region(new Rectangle(6, 6, 4, 8))).Render(selected);
			Assert.Equal(Color.Blue.ToArgb(), selected.GetPixel(9, 9).ToArgb());
			Assert.Equal(0, selected.GetPixel(12, 9).A);

			// On an opaque image the line stops the fill in the region, though the white joins
			// around the line's end outside the region.
			Bitmap opaque = Opaque();
			new FillRasterRenderingCommand(Color.Blue, new Point(5, 5), new Rectangle(0, 0, 20, 20), new Region(new Rectangle(0, 0, 20, 10))).Render(opaque);
			// The line runs down x 10 as far as y 14, and the region stops at y 9, so the left
			// side at (5, 5) fills and (15, 5) stays white.
			Assert.Equal(Color.Blue.ToArgb(), opaque.GetPixel(5, 5).ToArgb());
			Assert.Equal(Color.White.ToArgb(), opaque.GetPixel(15, 5).ToArgb());

			Bitmap outside = Ring();
			// A seed at x 25 lies outside the 20 x 20 bounds, so the fill must leave the checked
			// pixels untouched.
			new FillRasterRenderingCommand(Color.Blue, new Point(25, 3), new Rectangle(0, 0, 20, 20), null).Render(outside);
			Assert.Equal(0, outside.GetPixel(2, 2).A);
			Assert.Equal(0, outside.GetPixel(9, 9).A);
		}

		[Fact]
		public void MaterialFillRepeatsTheTexture()
		{
			Bitmap tile = new Bitmap(2, 1);
			tile.SetPixel(0, 0, Color.Green);
			tile.SetPixel(1, 0, Color.Yellow);
			Bitmap canvas = Ring();
			// The 2 x 1 tile repeats from the canvas origin, with even columns green and odd
			// columns yellow, so x 8 is green and x 9 yellow.
			new FillRasterRenderingCommand(new MaterialItem("stripes", tile, false, false), new Point(9, 9), new Rectangle(0, 0, 20, 20), null).Render(canvas);
			Assert.Equal(Color.Green.ToArgb(), canvas.GetPixel(8, 9).ToArgb());
			Assert.Equal(Color.Yellow.ToArgb(), canvas.GetPixel(9, 9).ToArgb());

			Bitmap opaque = Opaque();
			new FillRasterRenderingCommand(new MaterialItem("stripes", tile, false, false), new Point(5, 5), new Rectangle(0, 0, 20, 20), new Region(new Rectangle(0, 0, 20, 10))).Render(opaque);
			// x 5 is odd, so it is yellow; the line and region, the same as in the plain fill,
			// keep (15, 5) white.
			Assert.Equal(Color.Yellow.ToArgb(), opaque.GetPixel(5, 5).ToArgb());
			Assert.Equal(Color.White.ToArgb(), opaque.GetPixel(15, 5).ToArgb());
		}

		[Fact]
		public void FalloutMarksIslandsThatFallOut()
		{
			Bitmap sheet = new Bitmap(20, 20);
			Graphics g = Graphics.FromImage(sheet);
			g.Clear(Color.Yellow);
			g.DrawRectangle(Pens.Red, 5, 5, 9, 9);
			g.Dispose();

			// Afterwards the yellow interior enclosed by the ring reads black, the ring pixel
			// reads white and the yellow outside is unchanged.
			BitmapFiller.ShowHoles(sheet, Color.Yellow, Color.Black, Color.Red, Color.White);

			Assert.Equal(Color.Black.ToArgb(), sheet.GetPixel(9, 9).ToArgb());
			Assert.Equal(Color.Yellow.ToArgb(), sheet.GetPixel(1, 1).ToArgb());
			Assert.Equal(Color.White.ToArgb(), sheet.GetPixel(5, 5).ToArgb());
		}

		[Fact]
		public void FilterFloodFillKeepsToItsRectangle()
		{
			// The rectangle's corner is the working copy's origin.
			Bitmap ring = Ring();
			// Seed (0, 0) is therefore canvas (10, 10), inside the ring. Only pixels from 10 to 19
			// may change, so (2, 2) stays transparent.
			ImageFilters.FloodFill(ring, new Point(0, 0), Color.Blue, new Rectangle(10, 10, 10, 10));
			Assert.Equal(Color.Blue.ToArgb(), ring.GetPixel(12, 12).ToArgb());
			Assert.Equal(0, ring.GetPixel(2, 2).A);

			Bitmap blank = new Bitmap(20, 20);
			// On a blank canvas the fill reaches every pixel, and the rectangle it returns is the
			// whole canvas.
			Assert.Equal(new Rectangle(0, 0, 20, 20), ImageFilters.FloodFill(blank, new Point(5, 5), Color.Blue, new Rectangle(0, 0, 20, 20)));
			Assert.Equal(Color.Blue.ToArgb(), blank.GetPixel(0, 5).ToArgb());

			GraphicsPath oval = new GraphicsPath();
			oval.AddEllipse(6, 6, 8, 8);
			Bitmap selected = Ring();
			// The oval spans 6 to 13; its bounding corner (6, 6) lies outside the ellipse and so
			// keeps its transparency.
			ImageFilters.FloodFill(selected, new Point(10, 10), Color.Blue, new Rectangle(0, 0, 20, 20), new Region(oval));
			Assert.Equal(Color.Blue.ToArgb(), selected.GetPixel(10, 10).ToArgb());
			Assert.Equal(0, selected.GetPixel(6, 6).A);
		}

		/// <summary>
		/// The expected bounds are the ring's outline, pixels 5 through 14, hence a width and
		/// height of 10.
		/// </summary>
		[Fact]
		public void FillPathScansToTheRightBorder()
		{
			// Outside the ring the run reaches the right border.
			Assert.Equal(new RectangleF(5, 5, 10, 10), ImageFilters.FindFillPath(Ring(), new Point(2, 2)).GetBounds());
		}

		/// <summary>
		/// 50 pixels at each of two grey levels.
		/// </summary>
		private static int[] Levels(int a, int b)
		{
			int[] levels = new int[256];
			levels[a] += 50;
			levels[b] += 50;
			return levels;
		}

		[Fact]
		public void ThresholdFallsBetweenTheTwoMeans()
		{
			// Each expected threshold is the midpoint of the two levels: (40 + 200) / 2 = 120, (40
			// + 100) / 2 = 70, and 0 when both levels are 0.
			Assert.Equal(120, ImageFilters.DiscoverThreshold(Levels(40, 200)));
			// Both levels below the first threshold, and an all-black image.
			Assert.Equal(70, ImageFilters.DiscoverThreshold(Levels(40, 100)));
			Assert.Equal(0, ImageFilters.DiscoverThreshold(Levels(0, 0)));
		}

		[Fact]
		public void UnitsConvertBothWays()
		{
			// The expected values fix 96 pixels per inch and 2.54 centimetres per inch, and 144
			// pixels format as 1.5 in.
			Assert.Equal(192, MetricConverter.ConvertValueToPixels(2, ProjectMeasurementUnitType.INCHES));
			Assert.Equal(96, MetricConverter.ConvertValueToPixels(2.54, ProjectMeasurementUnitType.METRIC));
			Assert.Equal(2.54, MetricConverter.ConvertValue(96, ProjectMeasurementUnitType.PIXELS, ProjectMeasurementUnitType.METRIC), 6);
			Assert.Equal("1.5 in", MetricConverter.GetSizeString(144, ProjectMeasurementUnitType.INCHES));
		}

		[Fact]
		public void OversizeIsShrunkKeepingItsRatio()
		{
			// 400 x 200 into 100 x 100 scales by 0.25 to 100 x 50. 100 x 200 under a height limit
			// of 80 scales by 0.4 to 40 x 80. 30 x 20 already fits and comes back unchanged.
			Assert.Equal(new Size(100, 50), MetricConverter.ValidateSizesInPixels(400, 200, 100, 100));
			Assert.Equal(new Size(40, 80), MetricConverter.ValidateSizesInPixels(100, 200, 300, 80));
			Assert.Equal(new Size(30, 20), MetricConverter.ValidateSizesInPixels(30, 20, 100, 100));
		}
	}
}
