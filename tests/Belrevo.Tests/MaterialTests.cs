/*
 * Checks the Preview tool and the material features by pressing the handlers of their panels and
 * dialogs, then reading pixels from the view's preview image or from the layer. Each test makes
 * fresh 20 x 10 materials with NewMaterial and adds them to GlobalApplicationSettings.Materials. A
 * dialog is answered by code registered with TestProgram.Answer before the click that opens it.
 * Choosing the Preview tool puts the view in preview mode and disables the tools, and Edit leaves
 * that mode, so previewing tests call Edit before closing the stencils.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.Controls.Materials;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Materials;
using Belrevo.UI;

namespace Belrevo.Tests
{
	/// <summary>
	/// Materials made from a 20 x 10 picture, its left half green and its right half yellow, and
	/// the Preview tool.
	/// </summary>
	public class MaterialTests
	{
		/// <summary>
		/// Lime rather than Green, because Brushes.Lime paints the left half of the tile below.
		/// </summary>
		private static readonly int Green = Color.Lime.ToArgb();
		private static readonly int Yellow = Color.Yellow.ToArgb();

		/// <summary>
		/// A new material, added to the program's materials as the start-up does it.
		/// </summary>
		private static MaterialItem NewMaterial()
		{
			// A fresh GUID for each call keeps the temporary files of several materials in one
			// test apart.
			string file = Path.Combine(Path.GetTempPath(), "m" + Guid.NewGuid().ToString("N") + ".png");
			Bitmap tile = new Bitmap(20, 10);
			Graphics g = Graphics.FromImage(tile);
			// Yellow everywhere, then lime over x 0 to 9: the left half of the tile is green and
			// the right half yellow.
			g.Clear(Color.Yellow);
			g.FillRectangle(Brushes.Lime, 0, 0, 10, 10);
			g.Dispose();
			tile.Save(file, ImageFormat.Png);
			tile.Dispose();
			MaterialItem material = new MaterialItem(file);
			// The file is deleted as soon as the material is built, so the tests rely on the
			// MaterialItem constructor having read the picture.
			File.Delete(file);
			GlobalApplicationSettings.Materials.Add(material);
			return material;
		}

		private static object PreviewPanel()
		{
			return TestProgram.Field(GlobalApplicationSettings.ToolSettings, "tsPreviewMaterialPlugInControl1");
		}

		private static object Swatches()
		{
			return TestProgram.Field(PreviewPanel(), "materialsControl1");
		}

		/// <summary>
		/// The Preview panel's Edit button, which leaves the preview.
		/// </summary>
		private static void Edit()
		{
			object panel = PreviewPanel();
			TestProgram.Call(panel, "editButton_Click", panel, EventArgs.Empty);
		}

		private static int Shown(MasterViewControl view, int x, int y)
		{
			// Reads the view's preview bitmap, which holds what the Preview tool shows, as an ARGB
			// int.
			return ((Bitmap)TestProgram.Field(view, "previewImage")).GetPixel(x, y).ToArgb();
		}

		private static void SelectMaterial(Control picker, MaterialItem material)
		{
			// Selects every row whose text equals the material's name, without clearing other
			// selected rows.
			foreach (ListViewItem item in ((ListView)TestProgram.Field(picker, "materialListView")).Items)
				if (item.Text == material.Name) item.Selected = true;
		}

		/// <summary>
		/// Clicks the background swatch and picks the material in the layout and orientation
		/// given; null turns the background material off.
		/// </summary>
		private static void PickBackground(MaterialItem material, bool stretched, bool rotated)
		{
			// The answer is registered first because bgPanel_Click at the end opens the picker; a
			// null material presses the dialog's turn-off button instead of choosing one.
			TestProgram.Answer<MaterialPicker>(dlg =>
			{
				if (material == null)
				{
					TestProgram.Call(dlg, "turnOffMaterialsButton_Click", dlg, EventArgs.Empty);
					return;
				}
				// The material row, then the radios named by the flags (stretched or tiled, turned
				// 90 degrees or as shown), are set before OK.
				SelectMaterial(dlg, material);
				((RadioButton)TestProgram.Field(dlg, stretched ? "stretchedRadioButton" : "tiledRadioButton")).Checked = true;
				((RadioButton)TestProgram.Field(dlg, rotated ? "rotate90RadioButton" : "asShownRadioButton")).Checked = true;
				TestProgram.Call(dlg, "okButton_Click", dlg, EventArgs.Empty);
			});
			object swatches = Swatches();
			TestProgram.Call(swatches, "bgPanel_Click", swatches, EventArgs.Empty);
		}

		private static bool ToolsEnabled()
		{
			// The pen button's Enabled state is what the tests read to tell whether the drawing
			// tools are usable.
			return ((Button)TestProgram.Field(GlobalApplicationSettings.ToolControl, "penButton")).Enabled;
		}

		/// <summary>
		/// A red square outline from (10, 10) to (30, 30), three pixels wide.
		/// </summary>
		private static void Ring(AbstractLayer layer)
		{
			// The 20 x 20 rectangle at (10, 10) is stroked three pixels wide, leaving its inside
			// and outside transparent.
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(new Rectangle(10, 10, 20, 20));
			layer.AddRenderingCommand(new PathRenderingCommand(path, 3, new BelrevoBrush(Color.Red), false, false, null));
		}

		private static MasterViewControl RedBlock(SMI smi)
		{
			MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
			// Red block over pixels 0 to 18, the top-left quarter.
			TestProgram.Block(view.CurrentLayer, Color.Red, new Rectangle(0, 0, 19, 19));
			return view;
		}

		[Fact]
		public void PreviewShowsTheStencilOverTheBackgroundMaterial()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = RedBlock(smi);
				MaterialItem material = NewMaterial();
				GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.PREVIEW;
				Assert.True(view.PreviewMode);
				Assert.False(ToolsEnabled());

				PickBackground(material, false, false);
				// The red stencil block is drawn over the background.
				Assert.Equal(Color.Red.ToArgb(), Shown(view, 10, 10));
				// Tiled as shown, the 20-pixel tile repeats along x: x = 24 is 4 into a tile
				// (green half) and x = 35 is 15 into one (yellow half), in either row.
				Assert.Equal(new[] { Green, Yellow, Yellow }, new[] { Shown(view, 24, 30), Shown(view, 35, 25), Shown(view, 35, 35) });

				PickBackground(material, true, false);
				// Stretched, the tile covers the 40 x 40 view once, so its green half spans x 0 to
				// 19: x = 10 is green and x = 24 yellow.
				Assert.Equal(new[] { Green, Yellow }, new[] { Shown(view, 10, 30), Shown(view, 24, 30) });

				PickBackground(material, false, true);
				// Turned and tiled, the tile is 10 wide and 20 tall with green on top: y = 25 is 5
				// into a tile (green) and y = 35 is 15 into one (yellow).
				Assert.Equal(new[] { Green, Yellow }, new[] { Shown(view, 35, 25), Shown(view, 35, 35) });

				// With the material turned off, the background is plain white.
				PickBackground(null, false, false);
				Assert.Equal(Color.White.ToArgb(), Shown(view, 30, 30));
				Edit();
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void BackgroundPickerRestoresThePreviousChoiceOnlyOnOpening()
		{
			TestProgram.Run(smi =>
			{
				TestProgram.NewStencil(smi, 40, 40);
				MaterialItem material = NewMaterial();
				MaterialItem second = NewMaterial();
				GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.PREVIEW;
				// First choice: the material, tiled and as shown.
				PickBackground(material, false, false);
				// This opening switches to stretched but cancels, so the stored background must
				// stay as it was.
				TestProgram.Answer<MaterialPicker>(dlg =>
				{
					((RadioButton)TestProgram.Field(dlg, "stretchedRadioButton")).Checked = true;
					TestProgram.Call(dlg, "cancelButton_Click", dlg, EventArgs.Empty);
				});
				object swatches = Swatches();
				TestProgram.Call(swatches, "bgPanel_Click", swatches, EventArgs.Empty);
				TestProgram.Answer<MaterialPicker>(dlg =>
				{
					// As the window manager activates it on opening.
					TestProgram.Call(dlg, "OnActivated", EventArgs.Empty);
					// OK pressed with nothing changed must yield the material's own id, showing
					// that activation restored the first choice and not the cancelled stretched
					// layout.
					TestProgram.Call(dlg, "okButton_Click", dlg, EventArgs.Empty);
				});
				TestProgram.Call(swatches, "bgPanel_Click", swatches, EventArgs.Empty);
				Assert.Equal(material.Id, GlobalApplicationSettings.BgPreviewMat.Id);

				TestProgram.Answer<MaterialPicker>(dlg =>
				{
					// Activated on opening, and again when an error box over it closes.
					TestProgram.Call(dlg, "OnActivated", EventArgs.Empty);
					// A different material is chosen between two activations; the second
					// activation must not put the earlier choice back.
					SelectMaterial(dlg, second);
					TestProgram.Call(dlg, "OnActivated", EventArgs.Empty);
					((RadioButton)TestProgram.Field(dlg, "stretchedRadioButton")).Checked = true;
					TestProgram.Call(dlg, "okButton_Click", dlg, EventArgs.Empty);
				});
				TestProgram.Call(swatches, "bgPanel_Click", swatches, EventArgs.Empty);
				// The id is built from the second material's name, so the selection made after the
				// first activation survived the second.
				Assert.Equal(MaterialItem.BuildTestId(second.Name, false, true), GlobalApplicationSettings.BgPreviewMat.Id);
				Edit();
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void BackgroundPickerControlRebuildsTheMaterialForTheLayoutAndOrientation()
		{
			TestProgram.Run(smi =>
			{
				TestProgram.NewStencil(smi, 40, 40);
				MaterialItem material = NewMaterial();
				Form host = new Form();
				// The picker control sits in a shown form, and its CurrentMaterial follows the
				// list and radio buttons with no OK button involved.
				BgMaterialPicker picker = new BgMaterialPicker();
				host.Controls.Add(picker);
				host.Show();
				SelectMaterial(picker, material);
				((RadioButton)TestProgram.Field(picker, "stretchedRadioButton")).Checked = true;
				((RadioButton)TestProgram.Field(picker, "rotate90RadioButton")).Checked = true;

				// The id reflects both the stretched layout and the 90 degree turn, so the control
				// rebuilt the material from those settings.
				Assert.Equal(MaterialItem.BuildTestId(material.Name, true, true), picker.CurrentMaterial.Id);
				host.Dispose();
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void FalloutPreviewMarksTheHolesAndEditReturnsToTheTool()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
				Ring(view.CurrentLayer);
				// FILL is chosen before PREVIEW so that Edit has FILL to return to.
				GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.FILL;
				GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.PREVIEW;

				object panel = PreviewPanel();
				RadioButton fallout = (RadioButton)TestProgram.Field(panel, "falloutRadioButton");
				fallout.Checked = true;
				// Setting Checked does not raise a RadioButton's Click event, so the click handler
				// is called by hand.
				TestProgram.Call(panel, "falloutRadioButton_Click", fallout, EventArgs.Empty);
				// In the fallout view the outside reads yellow, the ring at (10, 20) white and the
				// enclosed centre at (20, 20) black.
				Assert.Equal(Color.Yellow.ToArgb(), Shown(view, 2, 2));
				Assert.Equal(Color.White.ToArgb(), Shown(view, 10, 20));
				Assert.Equal(Color.Black.ToArgb(), Shown(view, 20, 20));
				// The next preview is a normal one again.
				((RadioButton)TestProgram.Field(panel, "normalRadioButton")).Checked = true;

				// Leaving the preview turns preview mode off, enables the tools and brings back
				// FILL.
				Edit();
				Assert.False(view.PreviewMode);
				Assert.True(ToolsEnabled());
				Assert.Equal(ToolType.FILL, GlobalApplicationSettings.ToolControl.CurrentTool);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void ColourMapShowsAStencilColourInItsMaterial()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = RedBlock(smi);
				TestProgram.Block(view.CurrentLayer, Color.Blue, new Rectangle(20, 20, 19, 19));
				MaterialItem material = NewMaterial();
				GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.PREVIEW;

				// Counts the colour link rows the mapping dialog lists for the stencil.
				int rows = 0;
				TestProgram.Answer<MaterialColorMappingPicker>(dlg =>
				{
					Control list = (Control)TestProgram.Field(dlg, "colorLinkListControl1");
					foreach (Control row in ((Control)TestProgram.Field(list, "listPanel")).Controls)
					{
						// Only ColorLinkControl rows are counted; any other control in the list
						// panel is skipped.
						if (!(row is ColorLinkControl)) continue;
						rows++;
						// Only the row for red has its colour panel clicked, so only red is linked
						// to the material selected next.
						if (((ColorMaterialMapItem)TestProgram.Field(row, "mapItem")).Color.ToArgb() == Color.Red.ToArgb())
							TestProgram.Call(row, "colorPanel_Click", row, EventArgs.Empty);
					}
					SelectMaterial(dlg, material);
					TestProgram.Call(dlg, "okButton_Click", dlg, EventArgs.Empty);
				});
				object swatches = Swatches();
				// The mapping dialog is opened from the foreground swatch.
				TestProgram.Call(swatches, "fgPanel_Click", swatches, EventArgs.Empty);

				// One row for each stencil colour, red and blue.
				Assert.Equal(2, rows);
				// Inside the red block, x = 5 and x = 15 fall in the green and yellow halves of a
				// tile laid from x = 0; the unmapped blue block keeps its colour.
				Assert.Equal(new[] { Green, Yellow }, new[] { Shown(view, 5, 5), Shown(view, 15, 5) });
				Assert.Equal(Color.Blue.ToArgb(), Shown(view, 30, 30));

				Edit();
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}

		[Fact]
		public void AddTakesAnImageAndRefusesAFileThatIsNotOne()
		{
			// A real 4 x 4 PNG, and a text file also given a .png name, so only its content shows
			// it is no picture.
			string png = Path.Combine(Path.GetTempPath(), "added" + Guid.NewGuid().ToString("N") + ".png");
			new Bitmap(4, 4).Save(png, ImageFormat.Png);
			string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			File.WriteAllText(text, "not an image");
			TestProgram.Run(smi =>
			{
				TestProgram.NewStencil(smi, 40, 40);
				GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.PREVIEW;
				int before = GlobalApplicationSettings.Materials.Count;
				int listed = 0;
				ArrayList messages = new ArrayList();
				TestProgram.Answer<MaterialPicker>(dlg =>
				{
					// Inside runs the Add handler and answers each form it opens: a message box
					// has its text recorded and is closed with OK; any other form is given the
					// file as the file dialog.
					foreach (string file in new[] { png, text })
						TestProgram.Inside(dlg, () => TestProgram.Call(dlg, "addButton_Click", dlg, EventArgs.Empty), f =>
						{
							if (f.GetType().FullName.Contains("MessageBox"))
							{
								messages.Add(TestProgram.MessageText(f));
								f.DialogResult = DialogResult.OK;
							}
							else
								TestProgram.OpenFile(f, file);
						});
					// Counted while the dialog is still open, after both additions.
					listed = ((ListView)TestProgram.Field(dlg, "materialListView")).Items.Count;
					TestProgram.Call(dlg, "cancelButton_Click", dlg, EventArgs.Empty);
				});
				object swatches = Swatches();
				TestProgram.Call(swatches, "bgPanel_Click", swatches, EventArgs.Empty);

				// Only the PNG was added, at index before, named after its file without the
				// extension; the text file produced just the one error message.
				Assert.Equal(before + 1, listed);
				Assert.Equal(Path.GetFileNameWithoutExtension(png), GlobalApplicationSettings.Materials[before].Name);
				Assert.Equal(new[] { text + " does not point to valid image file.  Please select a different file and try again." }, messages.ToArray());
				Edit();
				TestProgram.Click(smi, "closeAllMenuItem");
			});
			// The temporary files are removed only after Run returns.
			File.Delete(png);
			File.Delete(text);
		}

		[Fact]
		public void FillWithAMaterialFillsWithIt()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
				AbstractLayer layer = view.CurrentLayer;
				Ring(layer);
				MaterialItem material = NewMaterial();
				GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.FILL;
				// The current brush is cloned before ResetCurrentBrush swaps in a material brush,
				// so it can be put back after the fill.
				BelrevoBrush brush = GlobalApplicationSettings.CurrentBrush.Clone();
				GlobalApplicationSettings.ResetCurrentBrush(material);

				// The layer point (20, 15) lies inside the ring; ViewPointOf converts it into view
				// coordinates for the mouse events.
				Point p = TestProgram.ViewPointOf(view, 20, 15);
				TestProgram.Mouse(view, "Down", MouseButtons.Left, p.X, p.Y);
				TestProgram.Mouse(view, "Up", MouseButtons.Left, p.X, p.Y);
				// The material brush is disposed and the saved clone put back, leaving the global
				// brush as before the test.
				GlobalApplicationSettings.CurrentBrush.Dispose();
				GlobalApplicationSettings.CurrentBrush = brush;

				// The fill is tiled from the layer origin: x = 20 starts the second tile (green)
				// and x = 15 is in the yellow half of the first; (5, 5) outside the ring stays
				// transparent, and the fill is one history step.
				Assert.Equal(new[] { Green, Yellow }, new[] { TestProgram.At(layer, 20, 15), TestProgram.At(layer, 15, 20) });
				Assert.Equal(0, layer.Canvas.GetPixel(5, 5).A);
				Assert.Equal(1, view.Document.History.Count);
				TestProgram.Click(smi, "closeAllMenuItem");
			});
		}
	}
}
