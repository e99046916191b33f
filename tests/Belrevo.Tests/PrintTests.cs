/*
 * Checks what a stencil's print data puts on paper. Pages plays the printer's part: it feeds blank
 * sheets to the print document's OnPrintPage until no more pages are asked for. The test first
 * prints three layers merged, with one of them hidden. It then changes the Print Preview's merged
 * and colour controls and prints again, because those controls make the pages anew.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Print;

namespace Belrevo.Tests
{
	public class PrintTests
	{
		/// <summary>
		/// Prints the prepared pages on letter-sized bitmaps by raising the print document's
		/// PrintPage as PrintDocument.Print does; Mono refuses to start a print or a preview when
		/// no printer is installed.
		/// </summary>
		private static ArrayList Pages(PrintData print)
		{
			ArrayList sheets = new ArrayList();
			PrintPageEventArgs e;
			do
			{
				// 850 by 1100 is a letter sheet in the hundredths of an inch that print bounds
				// use, drawn at one bitmap pixel per unit.
				Bitmap sheet = new Bitmap(850, 1100);
				Graphics g = Graphics.FromImage(sheet);
				// The margin bounds sit one inch inside the full page bounds, and no page settings
				// are passed.
				e = new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null);
				TestProgram.Call(print.PrintDocument, "OnPrintPage", e);
				g.Dispose();
				sheets.Add(sheet);
			} while (e.HasMorePages && sheets.Count < 10);
			return sheets;
		}

		[Fact]
		public void PrintPreviewShowsMergedOrOnePagePerLayer()
		{
			TestProgram.Run(smi =>
			{
				ProjectDocument doc = TestProgram.NewStencil(smi, 50, 40).Document;
				Bitmap block = new Bitmap(10, 10);
				using (Graphics g = Graphics.FromImage(block))
					g.Clear(Color.Red);
				doc.Layers[0].AddRenderingCommand(new ImageRenderingCommand(block, new Point(0, 0)));
				doc.Layers.Add(new RasterLayer(50, 40, "Layer 2"));
				doc.Layers.Add(new RasterLayer(50, 40, "Layer 3"));
				doc.Layers[2].Visible = false;

				PrintData print = doc.PrintData;
				print.PrintMerged = true;
				print.Prepare();
				ArrayList pages = Pages(print);
				Assert.Single(pages);
				Bitmap page = (Bitmap)pages[0];
				// The stencil is drawn from the sheet's corner. The red block is at (5,5), and
				// (30,30) is the unpainted stencil printed white.
				Assert.Equal(Color.Red.ToArgb(), page.GetPixel(5, 5).ToArgb());
				Assert.Equal(Color.White.ToArgb(), page.GetPixel(30, 30).ToArgb());
				// (100,100) lies past the 50 by 40 stencil, so that part of the sheet is left
				// transparent.
				Assert.Equal(0, page.GetPixel(100, 100).A);

				// The preview's options make the pages again: one per visible layer, in greyscale.
				PrintPreview preview = new PrintPreview(print);
				((CheckBox)TestProgram.Field(preview, "mergedCheckBox")).Checked = false;
				// Unmerged gives one page per visible layer: three layers, one hidden, make two
				// pages.
				Assert.Equal(2, Pages(print).Count);
				((ComboBox)TestProgram.Field(preview, "colorComboBox")).SelectedIndex = 1;
				pages = Pages(print);
				Assert.Equal(2, pages.Count);
				Color grey = ((Bitmap)pages[0]).GetPixel(5, 5);
				// Greyscale turns the red block into equal channels below white.
				Assert.True(grey.R == grey.G && grey.G == grey.B && grey.R < 255, grey.ToString());
				Assert.Equal(Color.White.ToArgb(), ((Bitmap)pages[1]).GetPixel(5, 5).ToArgb());
				preview.Dispose();
				TestProgram.CloseAll(smi);
			});
		}
	}
}
