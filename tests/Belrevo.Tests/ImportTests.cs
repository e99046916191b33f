/*
 * Drives the Import Image wizard end to end inside a running instance. Each test writes temporary
 * image files, opens a 100 x 100 stencil, registers a handler with TestProgram.Answer, then calls
 * Import; the handler receives the wizard. The handler sets controls and presses buttons that it
 * reaches by field name through TestProgram.Field, calls private event handlers through
 * TestProgram.Call, and stores what it sees in locals that are asserted only after Import returns.
 * Each test then closes all stencils and deletes its files.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Tests
{
	/// <summary>
	/// The Import Image wizard, opened as the tools panel's Import button opens it, into a
	/// 100 x 100 stencil.
	/// </summary>
	public class ImportTests
	{
		/// <summary>
		/// An image of one colour with black blocks, saved to a temporary file.
		/// </summary>
		private static string Write(int width, int height, Color color, Rectangle block, ImageFormat format, params Rectangle[] more)
		{
			Bitmap image = new Bitmap(width, height);
			Graphics g = Graphics.FromImage(image);
			g.Clear(color);
			// Rectangle.Empty has no area, so passing it draws no block.
			g.FillRectangle(Brushes.Black, block);
			foreach (Rectangle r in more) g.FillRectangle(Brushes.Black, r);
			g.Dispose();
			// A new Guid name keeps repeated runs from sharing a file, and the extension follows
			// the format, png or jpg.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + (format == ImageFormat.Png ? ".png" : ".jpg"));
			image.Save(file, format);
			image.Dispose();
			return file;
		}

		private static Control Step(ImportImageDlg dlg, int n)
		{
			// Step controls are fields named iiwStep followed by the step number and a 1, e.g.
			// iiwStep21 for step 2.
			return (Control)TestProgram.Field(dlg, "iiwStep" + n + "1");
		}

		private static Button Button(ImportImageDlg dlg, string name)
		{
			return (Button)TestProgram.Field(dlg, name);
		}

		private static void Press(ImportImageDlg dlg, string name)
		{
			Button(dlg, name).PerformClick();
		}

		/// <summary>
		/// Step 1: names the file and picks import as is or the stencil steps.
		/// </summary>
		private static void Choose(ImportImageDlg dlg, string file, bool asIs)
		{
			Control step1 = Step(dlg, 1);
			((TextBox)TestProgram.Field(step1, "fileNameTextBox")).Text = file;
			((RadioButton)TestProgram.Field(step1, asIs ? "importAsIsRadioButton" : "stencilRadioButton")).Checked = true;
		}

		private static bool[] NextAndFinish(ImportImageDlg dlg)
		{
			// Element 0 tells whether Next is enabled, element 1 whether Finish is.
			return new[] { Button(dlg, "nextButton").Enabled, Button(dlg, "finishButton").Enabled };
		}

		private static void Import()
		{
			GlobalApplicationSettings.ToolControl.ImportImage();
		}

		[Fact]
		public void PngAndJpegImportAsTheyAre()
		{
			string png = Write(30, 20, Color.Red, Rectangle.Empty, ImageFormat.Png);
			string jpeg = Write(200, 100, Color.Blue, Rectangle.Empty, ImageFormat.Jpeg);
			TestProgram.Run(smi =>
			{
				ProjectDocument doc = TestProgram.NewStencil(smi, 100, 100).Document;
				// Captured inside the handler because the asserts run only after Import returns.
				bool[] buttons = null;
				TestProgram.Answer<ImportImageDlg>(dlg =>
				{
					Choose(dlg, png, true);
					buttons = NextAndFinish(dlg);
					Press(dlg, "finishButton");
				});
				Import();
				// Import as is offers Finish only. The 30 x 20 image lands as a new layer named
				// Layer 2. The checks expect it centred over y 40 to 59, so (50, 50) is red and
				// (50, 35) above it is clear, with one history entry added.
				Assert.Equal(new[] { false, true }, buttons);
				Assert.Equal(2, doc.Layers.Count);
				Assert.Equal("Layer 2", doc.Layers[1].Name);
				Assert.Equal(Color.Red.ToArgb(), TestProgram.At(doc.Layers[1], 50, 50));
				Assert.Equal(0, doc.Layers[1].Canvas.GetPixel(50, 35).A);
				Assert.Equal(1, doc.History.Count);

				TestProgram.Answer<ImportImageDlg>(dlg =>
				{
					Choose(dlg, jpeg, true);
					Press(dlg, "finishButton");
				});
				Import();
				Assert.Equal(3, doc.Layers.Count);
				AbstractLayer fitted = doc.Layers[2];
				Assert.Equal("Layer 3", fitted.Name);
				// The 200 x 100 JPEG is expected shrunk to 100 x 50, keeping its 2:1 ratio, across
				// y 25 to 74, so (5, 30) is inside and (5, 20) above it. JPEG is lossy, so the
				// colour is checked within ranges.
				Color c = fitted.Canvas.GetPixel(5, 30);
				Assert.True(c.B > 200 && c.R < 50 && c.G < 50, c.ToString());
				Assert.Equal(0, fitted.Canvas.GetPixel(5, 20).A);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
			File.Delete(png);
			File.Delete(jpeg);
		}

		[Fact]
		public void StencilStepsCropFlipColourAndSize()
		{
			// A small black square in the top-left quarter: the crop keeps the left half, the flip
			// moves the square to the bottom half.
			string png = Write(80, 60, Color.White, new Rectangle(17, 12, 6, 6), ImageFormat.Png);
			// Two 30 x 60 bars with a 3 pixel gap at x 50 to 52, and two 60 x 30 bars with a 3
			// pixel gap at y 230 to 232.
			string gaps = Write(200, 448, Color.White, new Rectangle(20, 20, 30, 60), ImageFormat.Png, new Rectangle(53, 20, 30, 60), new Rectangle(20, 200, 60, 30), new Rectangle(20, 233, 60, 30));
			// Only 10 pixels tall.
			string banner = Write(1000, 10, Color.White, new Rectangle(100, 2, 300, 6), ImageFormat.Png);
			TestProgram.Run(smi =>
			{
				ProjectDocument doc = TestProgram.NewStencil(smi, 100, 100).Document;
				bool backToStep2 = false;
				bool[] atStep1 = null, atStep4 = null;
				TestProgram.Answer<ImportImageDlg>(dlg =>
				{
					Choose(dlg, png, false);
					atStep1 = NextAndFinish(dlg);
					Press(dlg, "nextButton");

					Control step2 = Step(dlg, 2);
					PictureBox box = (PictureBox)TestProgram.Field(step2, "pictureBox1");
					// The picture box centres the image, so these offsets turn the image's corner
					// into box coordinates.
					int left = (box.Width - box.Image.Width) / 2;
					int top = (box.Height - box.Image.Height) / 2;
					TestProgram.Call(step2, "pictureBox1_MouseDown", box, new MouseEventArgs(MouseButtons.Left, 1, left, top, 0));
					// The drag runs from the image's top-left corner to half its width and its
					// full height, keeping the left half, 40 x 60.
					TestProgram.Call(step2, "pictureBox1_MouseUp", box, new MouseEventArgs(MouseButtons.Left, 1, left + box.Image.Width / 2, top + box.Image.Height, 0));
					TestProgram.Call(step2, "flipButton_Click", step2, EventArgs.Empty);
					Press(dlg, "nextButton");
					// Back then Next checks that leaving step 3 backwards shows step 2 again.
					Press(dlg, "backbutton");
					backToStep2 = step2.Visible && !Step(dlg, 3).Visible;
					Press(dlg, "nextButton");
					Press(dlg, "nextButton");

					Control step4 = Step(dlg, 4);
					TextBox width = (TextBox)TestProgram.Field(step4, "width");
					// Setting Text raises no Leave, so width_Leave is called directly. 40 equals
					// the cropped width, so the asserts expect no scaling.
					width.Text = "40";
					TestProgram.Call(step4, "width_Leave", width, EventArgs.Empty);
					Panel wheel = (Panel)TestProgram.Field(step4, "panel1");
					Panel bar = (Panel)TestProgram.Field(step4, "panel2");
					// Clicks the wheel near its right edge at mid-height and the bar at the middle
					// of its top; the checks below expect a strong red.
					TestProgram.Call(step4, "panel1_MouseDown", wheel, new MouseEventArgs(MouseButtons.Left, 1, Math.Min(wheel.Width, wheel.Height) - 2, wheel.Height / 2, 0));
					TestProgram.Call(step4, "panel2_MouseDown", bar, new MouseEventArgs(MouseButtons.Left, 1, bar.Width / 2, 0, 0));
					((TextBox)TestProgram.Field(step4, "layerName")).Text = "Stencil";
					atStep4 = NextAndFinish(dlg);
					Press(dlg, "finishButton");
				});
				Import();
				// The stencil path offers Next but not Finish at step 1, and only Finish at step
				// 4.
				Assert.Equal(new[] { true, false }, atStep1);
				Assert.True(backToStep2);
				Assert.Equal(new[] { false, true }, atStep4);
				Assert.Equal(2, doc.Layers.Count);
				AbstractLayer layer = doc.Layers[1];
				Assert.Equal("Stencil", layer.Name);
				// 40 x 60 in the middle of the stencil, from (30, 20) to (69, 79); the square is
				// in its bottom half.
				Color c = layer.Canvas.GetPixel(50, 65);
				// The square at x 17 to 22, y 12 to 17 keeps its x, flips within 60 rows to y 42
				// to 47, and with the layer at (30, 20) covers x 47 to 52, y 62 to 67, so (50, 65)
				// is coloured and (50, 35) in the top half is clear.
				Assert.True(c.A == 255 && c.R > 200 && c.G < 80 && c.B < 80, c.ToString());
				Assert.Equal(0, layer.Canvas.GetPixel(50, 35).A);
				// x 25 and x 75 fall outside the layer's columns 30 to 69.
				Assert.Equal(0, layer.Canvas.GetPixel(25, 65).A);
				Assert.Equal(0, layer.Canvas.GetPixel(75, 65).A);

				// Step 3 blurs across and down alike: a 3 pixel gap between two bars comes out as
				// wide whichever way it runs.
				int across = 0, down = 0;
				TestProgram.Answer<ImportImageDlg>(dlg =>
				{
					Choose(dlg, gaps, false);
					Press(dlg, "nextButton");
					// Two presses with no crop reach step 3, whose picture box holds the stencil
					// image.
					Press(dlg, "nextButton");
					Bitmap stencil = (Bitmap)((PictureBox)TestProgram.Field(Step(dlg, 3), "pictureBox1")).Image;
					for (int i = 0; i < 23; i++)
					{
						// Both scans span 23 pixels centred on their gap, x 40 to 62 along row 50
						// and y 220 to 242 down column 50, counting pixels whose red is 255.
						if (stencil.GetPixel(40 + i, 50).R == 255) across++;
						if (stencil.GetPixel(50, 220 + i).R == 255) down++;
					}
					// Cancel, so this import adds nothing to the stencil.
					Press(dlg, "cancelButton");
				});
				Import();
				Assert.Equal(across, down);

				// An image thinner than the blur's reach still stencils.
				bool stencilled = false;
				TestProgram.Answer<ImportImageDlg>(dlg =>
				{
					Choose(dlg, banner, false);
					Press(dlg, "nextButton");
					// If step 3 throws here, stencilled stays false and the assertion after Import
					// fails, instead of the exception leaving the handler.
					try { Press(dlg, "nextButton"); stencilled = Step(dlg, 3).Visible; }
					catch (IndexOutOfRangeException) { }
					Press(dlg, "cancelButton");
				});
				Import();
				Assert.True(stencilled);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
			File.Delete(png);
			File.Delete(gaps);
			File.Delete(banner);
		}

		[Fact]
		public void CropStartingLeftOfTheImageKeepsOnlyTheSelectedPart()
		{
			// A tall image shows with a wide margin on each side of it.
			string png = Write(30, 60, Color.White, Rectangle.Empty, ImageFormat.Png);
			TestProgram.Run(smi =>
			{
				TestProgram.NewStencil(smi, 100, 100);
				Size shown = Size.Empty, cut = Size.Empty;
				TestProgram.Answer<ImportImageDlg>(dlg =>
				{
					Choose(dlg, png, false);
					Press(dlg, "nextButton");
					Control step2 = Step(dlg, 2);
					PictureBox box = (PictureBox)TestProgram.Field(step2, "pictureBox1");
					int left = (box.Width - box.Image.Width) / 2;
					shown = box.Image.Size;
					// From the box's top-left corner to the middle of the image and past its foot.
					TestProgram.Call(step2, "pictureBox1_MouseDown", box, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
					// The drag starts at box (0, 0), left of and above the image, and ends at the
					// image's mid-width, 10 pixels below the box. The crop must be clipped to the
					// image: half its shown width by its full shown height.
					TestProgram.Call(step2, "pictureBox1_MouseUp", box, new MouseEventArgs(MouseButtons.Left, 1, left + shown.Width / 2, box.Height + 10, 0));
					// Step1Image holds the image as cropped in step 2.
					cut = ((IIWStep2)step2).DataObject.Step1Image.Size;
					Press(dlg, "cancelButton");
				});
				Import();
				Assert.Equal(new Size(shown.Width / 2, shown.Height), cut);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
			File.Delete(png);
		}

		[Fact]
		public void NotAnImageIsRefusedAndCancelAddsNothing()
		{
			string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			// A .png name that holds text, so only the content marks it as not an image.
			File.WriteAllText(text, "not an image");
			string png = Write(30, 20, Color.Red, Rectangle.Empty, ImageFormat.Png);
			TestProgram.Run(smi =>
			{
				ProjectDocument doc = TestProgram.NewStencil(smi, 100, 100).Document;
				bool[] refused = new bool[4];
				TestProgram.Answer<ImportImageDlg>(dlg =>
				{
					Choose(dlg, text, true);
					// Both choices for the text file must leave Next and Finish disabled; the
					// results fill slots 0 and 1, then 2 and 3.
					NextAndFinish(dlg).CopyTo(refused, 0);
					Choose(dlg, text, false);
					NextAndFinish(dlg).CopyTo(refused, 2);
					Choose(dlg, png, false);
					Press(dlg, "nextButton");
					Press(dlg, "cancelButton");
				});
				Import();
				// new bool[4] is all false. Cancelling after step 2 must leave one layer and an
				// empty history.
				Assert.Equal(new bool[4], refused);
				Assert.Single(doc.Layers);
				Assert.Equal(0, doc.History.Count);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
			File.Delete(text);
			File.Delete(png);
		}
	}
}
