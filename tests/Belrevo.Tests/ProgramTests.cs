/*
 * Drives the running main window through TestProgram. Each test runs inside Run on the program's
 * thread, registers an answer for a dialog before clicking the menu item that opens it, then
 * checks menus, titles, document sizes, pixels and undo. GlobalApplicationSettings holds the
 * current view, current document, grid and recent files, and these are shared by every test. So
 * each test ends with CloseAll, and the settings test restores what it changed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Utilities;
using Belrevo.UI;

namespace Belrevo.Tests
{
	public class ProgramTests
	{
		/// <summary>
		/// Reads the private menu item field of that name and returns whether it is enabled.
		/// </summary>
		private static bool Enabled(SMI smi, string menuItem)
		{
			return ((MenuItem)TestProgram.Field(smi, menuItem)).Enabled;
		}

		/// <summary>
		/// Paints a block of colour on a layer as a drawing command, so undo replays it.
		/// </summary>
		private static void Block(AbstractLayer layer, Color color, int x, int y, int w, int h)
		{
			// Paints with an ImageRenderingCommand of a solid bitmap, unlike the path-based Block
			// in TestProgram.
			Bitmap block = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(block))
				g.Clear(color);
			layer.AddRenderingCommand(new ImageRenderingCommand(block, new Point(x, y)));
		}

		[Fact]
		public void MenusNeedAStencilAndSaveExportPrintStayOff()
		{
			// These items are off while no stencil is open and on once one is.
			string[] withStencil = { "closeProjectMenuItem", "undoMenuItem", "pasteMenuItem", "zoomMenuItem", "showGridMenuItem", "newLayerMenuItem", "canvasSizeMenuItem", "stencilResizeMenuItem", "selectAllMenuItem", "closeAllMenuItem" };
			// These items stay off whether or not a stencil is open.
			string[] never = { "saveStencilMenuItem", "saveStencilAsMenuItem", "exportMenuItem", "printMenuItem" };
			// Page Setup and Print Preview depend on an installed printer, so the expected state
			// is read from the machine.
			bool printer = System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0;
			TestProgram.Run(smi =>
			{
				// Closing everything first means no stencil from an earlier test is left open.
				TestProgram.CloseAll(smi);
				foreach (string item in withStencil) Assert.False(Enabled(smi, item), item);
				foreach (string item in never) Assert.False(Enabled(smi, item), item);
				Assert.False(Enabled(smi, "printPreviewMenuItem"));
				Assert.True(Enabled(smi, "newProjectMenuItem"));
				Assert.True(Enabled(smi, "openProjectMenuItem"));

				TestProgram.NewStencil(smi, 50, 40);
				foreach (string item in withStencil) Assert.True(Enabled(smi, item), item);
				foreach (string item in never) Assert.False(Enabled(smi, item), item);
				Assert.Equal(printer, Enabled(smi, "pageSetupMenuItem"));
				Assert.Equal(printer, Enabled(smi, "printPreviewMenuItem"));
				TestProgram.CloseAll(smi);
			});
		}

		[Fact]
		public void NewStencilOpensAWindowOfTheChosenSize()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 120, 90);
				Assert.Equal(120, view.Document.Width);
				Assert.Equal(90, view.Document.Height);
				Assert.Same(view.Document, GlobalApplicationSettings.CurrentDocument);
				// The window title is the project name followed by the zoom percentage.
				Assert.Equal(view.Document.ProjectName + " (100%)", view.Parent.Text);
				Assert.StartsWith("Untitled ", view.Document.ProjectName);

				// The Launch Pad's New Stencil; the dialog offers the size chosen last.
				Size offered = Size.Empty;
				// The answer must be registered before the click that opens the dialog. Its width
				// and height record what the dialog offers: the 120 by 90 used just above.
				TestProgram.Answer<NewProjectDlg>(dlg =>
				{
					offered = new Size(dlg.Width, dlg.Height);
					dlg.DialogResult = DialogResult.OK;
				});
				TestProgram.LaunchPad(smi, lp => TestProgram.Call(lp, "newStencilButton_Click", lp, EventArgs.Empty));
				Assert.Equal(new Size(120, 90), offered);
				// The Launch Pad's stencil becomes the current document in place of the first one.
				Assert.NotSame(view.Document, GlobalApplicationSettings.CurrentDocument);
				Assert.Equal(120, GlobalApplicationSettings.CurrentDocument.Width);
				TestProgram.CloseAll(smi);
			});
		}

		[Fact]
		public void SizeDialogsRefuseZeroAndLetters()
		{
			TestProgram.Run(smi =>
			{
				NewProjectDlg newDlg = new NewProjectDlg();
				CanvasSizeDlg canvasDlg = new CanvasSizeDlg();
				canvasDlg.OrigWidth = 40;
				canvasDlg.OrigHeight = 30;
				ResizeDlg resizeDlg = new ResizeDlg();
				resizeDlg.OrigWidth = 40;
				resizeDlg.OrigHeight = 30;
				// All three dialogs use the same width and height box names, Leave handlers and
				// messages, so one loop checks them all.
				foreach (Form dlg in new Form[] { newDlg, canvasDlg, resizeDlg })
				{
					TextBox width = (TextBox)TestProgram.Field(dlg, "width");
					TextBox height = (TextBox)TestProgram.Field(dlg, "height");
					width.Text = "0";
					Assert.Equal("Width cannot be less than or equal to 0.  Please Re-enter.",
						TestProgram.MessageOf(() => TestProgram.Call(dlg, "width_Leave", width, EventArgs.Empty)));
					height.Text = "ten";
					Assert.Equal("Invalid Data Entered.  Please Re-enter.",
						TestProgram.MessageOf(() => TestProgram.Call(dlg, "height_Leave", height, EventArgs.Empty)));
					width.Text = "12";
					height.Text = "9";
					// Once both boxes hold valid numbers, leaving a box shows no message and
					// MessageOf returns null.
					Assert.Null(TestProgram.MessageOf(() => TestProgram.Call(dlg, "width_Leave", width, EventArgs.Empty)));
					dlg.Dispose();
				}

				// A size typed in inches is a size in pixels for the stencil.
				newDlg = new NewProjectDlg();
				newDlg.Width = 192;
				newDlg.MeasurementUnit = ProjectMeasurementUnitType.INCHES;
				// 192 pixels shows as 2 inches, 96 pixels to the inch, while Width still reports
				// pixels.
				Assert.Equal("2", ((TextBox)TestProgram.Field(newDlg, "width")).Text);
				Assert.Equal(192, newDlg.Width);
				newDlg.Dispose();
			});
		}

		[Fact]
		public void RecentStencilOpensFromTheLaunchPad()
		{
			ProjectDocument saved = new ProjectDocument("Opened", 30, 20, ProjectMeasurementUnitType.PIXELS);
			saved.Layers[0].Canvas.SetPixel(2, 3, Color.Red);
			saved.SaveFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cyt");
			// SavePDO returns 0 here when the save succeeds. The red pixel at (2,3) is checked
			// again after opening.
			Assert.Equal(0, OpenSaveUtility.SavePDO(saved));
			// This path is never written, so opening it from the recent list fails.
			string other = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cyt");
			try
			{
				TestProgram.Run(smi =>
				{
					// Each file added goes to the front of the list, so the missing file is the
					// first link and the saved one is the second.
					GlobalApplicationSettings.AddRecentFile(saved.SaveFileName);
					GlobalApplicationSettings.AddRecentFile(other);
					// A recent stencil no longer there is reported, and the list is left as it was.
					string message = TestProgram.MessageOf(() => TestProgram.LaunchPad(smi, lp => TestProgram.Call(lp, "recentLink_LinkClicked", TestProgram.Field(lp, "recentLink1"), null)));
					Assert.StartsWith(other + " could not be opened", message);
					// Opening the saved stencil moves it to the front of the recent list, ahead of
					// the missing one, as the asserts below show.
					TestProgram.LaunchPad(smi, lp => TestProgram.Call(lp, "recentLink_LinkClicked", TestProgram.Field(lp, "recentLink2"), null));

					ProjectDocument doc = GlobalApplicationSettings.CurrentDocument;
					Assert.Equal("Opened", doc.ProjectName);
					Assert.Equal(new Size(30, 20), new Size(doc.Width, doc.Height));
					Assert.Equal(Color.Red.ToArgb(), doc.Layers[0].Canvas.GetPixel(2, 3).ToArgb());
					Assert.Same(doc, GlobalApplicationSettings.CurrentView.Document);
					Assert.True(Enabled(smi, "closeProjectMenuItem"));
					Assert.Equal(saved.SaveFileName, GlobalApplicationSettings.RecentFiles[0]);
					Assert.Equal(other, GlobalApplicationSettings.RecentFiles[1]);
					TestProgram.CloseAll(smi);
				});
			}
			finally
			{
				// The saved file is removed even if the test fails. The other path never existed.
				File.Delete(saved.SaveFileName);
			}
		}

		[Fact]
		public void ClosingAndSwitchingWindowsKeepTheCurrentStencil()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl first = TestProgram.NewStencil(smi, 40, 30);
				MasterViewControl second = TestProgram.NewStencil(smi, 60, 50);
				Assert.Same(second, GlobalApplicationSettings.CurrentView);

				((Form)first.Parent).Activate();
				// DoEvents lets the activation event run before the current view is checked.
				Application.DoEvents();
				Assert.Same(first, GlobalApplicationSettings.CurrentView);
				Assert.Same(first.Document, GlobalApplicationSettings.CurrentDocument);

				// Closing the active window hands current view and document to the one left open,
				// so stencil menus stay enabled.
				TestProgram.Click(smi, "closeProjectMenuItem");
				Application.DoEvents();
				Assert.Same(second, GlobalApplicationSettings.CurrentView);
				Assert.Same(second.Document, GlobalApplicationSettings.CurrentDocument);
				Assert.True(Enabled(smi, "closeProjectMenuItem"));
				Assert.True(Enabled(smi, "zoomMenuItem"));

				// A third stencil makes Close All close more than one window before the check that
				// no document remains.
				TestProgram.NewStencil(smi, 20, 20);
				TestProgram.CloseAll(smi);
				Assert.Empty(smi.MdiChildren);
				Assert.Null(GlobalApplicationSettings.CurrentDocument);
				Assert.False(Enabled(smi, "closeProjectMenuItem"));
				Assert.False(Enabled(smi, "undoMenuItem"));
			});
		}

		[Fact]
		public void ZoomShowsItsPercentageInTheTitle()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 30);
				string name = view.Document.ProjectName;
				// Zoom In doubles 100% to 200%, and each Zoom Out halves the ratio.
				TestProgram.Click(smi, "zoomInMenuItem");
				Assert.Equal(name + " (200%)", view.Parent.Text);
				TestProgram.Click(smi, "zoomOutMenuItem");
				TestProgram.Click(smi, "zoomOutMenuItem");
				Assert.Equal(0.5, view.ZoomRatio);
				Assert.Equal(name + " (50%)", view.Parent.Text);
				// Three more halvings take 0.5 to 0.25, 0.125 and 0.0625. The title shows 6.25% as
				// 6%.
				for (int i = 0; i < 3; i++) TestProgram.Click(smi, "zoomOutMenuItem");
				Assert.Equal(name + " (6%)", view.Parent.Text);
				// Cancelling the zoom dialog leaves the ratio at 0.0625.
				TestProgram.Answer<ZoomDlg>(dlg => dlg.DialogResult = DialogResult.Cancel);
				TestProgram.Click(smi, "zoomMenuItem");
				Assert.Equal(0.0625, view.ZoomRatio);
				TestProgram.Click(smi, "normalZoomMenuItem");
				Assert.Equal(name + " (100%)", view.Parent.Text);

				TestProgram.Answer<ZoomDlg>(dlg =>
				{
					((RadioButton)TestProgram.Field(dlg, "zoom300")).Checked = true;
					dlg.DialogResult = DialogResult.OK;
				});
				TestProgram.Click(smi, "zoomMenuItem");
				Assert.Equal(3.0, view.ZoomRatio);
				Assert.Equal(name + " (300%)", view.Parent.Text);
				TestProgram.CloseAll(smi);
			});
		}

		[Fact]
		public void ShowGridTogglesTheGrid()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 30);
				MenuItem showGrid = (MenuItem)TestProgram.Field(smi, "showGridMenuItem");
				// The grid setting is shared across tests, so the expected states are taken from
				// whatever it is now.
				bool before = GlobalApplicationSettings.ShowGrid;
				Assert.Equal(before, showGrid.Checked);
				TestProgram.Click(smi, "showGridMenuItem");
				Assert.Equal(!before, GlobalApplicationSettings.ShowGrid);
				Assert.Equal(!before, showGrid.Checked);
				// After the toggle the grid is !before, and the background brush is a SolidBrush
				// exactly when the grid is hidden.
				Assert.Equal(before, ((Belrevo.Lib.Drawing.BelrevoBrush)TestProgram.Field(view, "backBrush")).Brush is SolidBrush);
				TestProgram.Click(smi, "showGridMenuItem");
				Assert.Equal(before, GlobalApplicationSettings.ShowGrid);
				Assert.Equal(!before, ((Belrevo.Lib.Drawing.BelrevoBrush)TestProgram.Field(view, "backBrush")).Brush is SolidBrush);
				TestProgram.CloseAll(smi);
			});
		}

		[Fact]
		public void CanvasSizeGrowsAroundTheStencilWithUndo()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 30);
				ProjectDocument doc = view.Document;
				Block(doc.Layers[0], Color.Red, 0, 0, 2, 2);
				TestProgram.Answer<CanvasSizeDlg>(dlg =>
				{
					TextBox width = (TextBox)TestProgram.Field(dlg, "width");
					width.Text = "60";
					// Leaving the width box fills in the height that keeps the 40 by 30 ratio.
					TestProgram.Call(dlg, "width_Leave", width, EventArgs.Empty);
					TestProgram.Call(dlg, "okButton_Click", dlg, EventArgs.Empty);
				});
				TestProgram.Click(smi, "canvasSizeMenuItem");

				// The height keeps the ratio and the old picture stays in the middle.
				Assert.Equal(new Size(60, 45), new Size(doc.Width, doc.Height));
				Assert.Equal(new Size(60, 45), doc.Layers[0].Canvas.Size);
				Assert.Equal(Color.Red.ToArgb(), doc.Layers[0].Canvas.GetPixel(10, 7).ToArgb());

				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(new Size(40, 30), new Size(doc.Width, doc.Height));
				Assert.Equal(Color.Red.ToArgb(), doc.Layers[0].Canvas.GetPixel(0, 0).ToArgb());
				TestProgram.CloseAll(smi);
			});
		}

		[Fact]
		public void CanvasSizeKeepsTheOffsetInRangeAndChecksTheBoxStillBeingTyped()
		{
			TestProgram.Run(smi =>
			{
				ProjectDocument doc = TestProgram.NewStencil(smi, 40, 30).Document;
				Block(doc.Layers[0], Color.Red, 0, 0, 2, 2);
				System.Collections.ArrayList messages = null;
				TestProgram.Answer<CanvasSizeDlg>(dlg =>
				{
					// OK is pressed, as Enter presses it, with the focus still in the width box.
					TextBox width = (TextBox)TestProgram.Field(dlg, "width");
					// With focus still in the width box, pressing OK must check that box itself,
					// because its Leave handler has not run.
					dlg.ActiveControl = width;
					width.Text = "ten";
					messages = TestProgram.Messages(dlg, () => ((Button)TestProgram.Field(dlg, "okButton")).PerformClick());
					// Cancelling after the message closes the dialog without changing the stencil.
					dlg.DialogResult = DialogResult.Cancel;
				});
				TestProgram.Click(smi, "canvasSizeMenuItem");
				Assert.Equal(new[] { "Invalid Data Entered.  Please Re-enter." }, messages.ToArray());
				Assert.Equal(new Size(40, 30), new Size(doc.Width, doc.Height));

				Point grown = Point.Empty, centred = Point.Empty;
				TestProgram.Answer<CanvasSizeDlg>(dlg =>
				{
					TextBox width = (TextBox)TestProgram.Field(dlg, "width");
					// A width of 130 makes the height 30 × 130 / 40 = 97.5, and the stencil ends
					// up 98 tall.
					width.Text = "130";
					TestProgram.Call(dlg, "width_Leave", width, EventArgs.Empty);
					grown = dlg.Offset;
					((NumericUpDown)TestProgram.Field(dlg, "leftUpDown")).Value = 0;
					TestProgram.Call(dlg, "centerButton_Click", dlg, EventArgs.Empty);
					centred = dlg.Offset;
					TestProgram.Call(dlg, "okButton_Click", dlg, EventArgs.Empty);
				});
				TestProgram.Click(smi, "canvasSizeMenuItem");

				// Half the growth is more than the original size, so the offsets stop at it.
				Assert.Equal(new Point(40, 30), grown);
				Assert.Equal(new Point(40, 30), centred);
				Assert.Equal(new Size(130, 98), new Size(doc.Width, doc.Height));
				Assert.Equal(Color.Red.ToArgb(), doc.Layers[0].Canvas.GetPixel(40, 30).ToArgb());
				TestProgram.CloseAll(smi);
			});
		}

		[Fact]
		public void ResizeStencilScalesEveryLayerWithUndo()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 30);
				ProjectDocument doc = view.Document;
				doc.Layers.Add(new RasterLayer(40, 30, "Layer 2"));
				Block(doc.Layers[1], Color.Blue, 36, 26, 4, 4);
				TestProgram.Answer<ResizeDlg>(dlg =>
				{
					TextBox height = (TextBox)TestProgram.Field(dlg, "height");
					height.Text = "60";
					// A height of 60 from 30 doubles the stencil, and the width follows to 80.
					TestProgram.Call(dlg, "height_Leave", height, EventArgs.Empty);
					TestProgram.Call(dlg, "okButton_Click", dlg, EventArgs.Empty);
				});
				TestProgram.Click(smi, "stencilResizeMenuItem");

				Assert.Equal(new Size(80, 60), new Size(doc.Width, doc.Height));
				Assert.Equal(new Size(80, 60), doc.Layers[0].Canvas.Size);
				// The blue 4 by 4 block at (36,26) scales to 8 by 8 at (72,52), which covers
				// (76,56). (70,50) is left transparent.
				Assert.Equal(Color.Blue.ToArgb(), doc.Layers[1].Canvas.GetPixel(76, 56).ToArgb());
				Assert.Equal(0, doc.Layers[1].Canvas.GetPixel(70, 50).A);
				// Resizing every layer makes a single undo entry.
				Assert.Equal(1, doc.History.Count);

				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(new Size(40, 30), new Size(doc.Width, doc.Height));
				Assert.Equal(new Size(40, 30), doc.Layers[1].Canvas.Size);
				Assert.Equal(Color.Blue.ToArgb(), doc.Layers[1].Canvas.GetPixel(37, 27).ToArgb());
				TestProgram.CloseAll(smi);
			});
		}

		[Fact]
		public void ResizeLayerScalesOnlyTheCurrentLayerWithUndo()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
				ProjectDocument doc = view.Document;
				Block(doc.Layers[0], Color.Red, 0, 0, 40, 40);
				TestProgram.Answer<ResizeDlg>(dlg =>
				{
					TextBox width = (TextBox)TestProgram.Field(dlg, "width");
					width.Text = "20";
					// A width of 20 from 40 halves the layer, and the stencil stays 40 by 40.
					TestProgram.Call(dlg, "width_Leave", width, EventArgs.Empty);
					TestProgram.Call(dlg, "okButton_Click", dlg, EventArgs.Empty);
				});
				TestProgram.Click(smi, "layerResizeMenuItem");

				// The layer's picture is half the size, in the middle of the unchanged stencil.
				Assert.Equal(new Size(40, 40), new Size(doc.Width, doc.Height));
				// The halved 20 by 20 picture is centred at offset 10, so it covers 10 to 29.
				// (5,5) is empty and (20,20) is red.
				Assert.Equal(0, doc.Layers[0].Canvas.GetPixel(5, 5).A);
				Assert.Equal(Color.Red.ToArgb(), doc.Layers[0].Canvas.GetPixel(20, 20).ToArgb());

				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(Color.Red.ToArgb(), doc.Layers[0].Canvas.GetPixel(5, 5).ToArgb());
				TestProgram.CloseAll(smi);
			});
		}

		[Fact]
		public void SettingsSurviveAnExitAndRestart()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			TestProgram.Run(smi =>
			{
				Rectangle bounds = smi.Bounds;
				Size size = GlobalApplicationSettings.DocumentSize;
				bool grid = GlobalApplicationSettings.ShowGrid;
				// The recent list is cloned so the finally block can put back the original
				// entries.
				string[] recent = (string[])GlobalApplicationSettings.RecentFiles.Clone();
				try
				{
					// These bounds and the 333 by 222 stencil are the values the saved settings
					// file is expected to hold.
					smi.Bounds = new Rectangle(30, 40, 1100, 800);
					TestProgram.NewStencil(smi, 333, 222);
					TestProgram.CloseAll(smi);
					GlobalApplicationSettings.ShowGrid = !grid;
					// A name with backslashes, spaces and an ampersand checks that the file
					// round-trips such characters.
					GlobalApplicationSettings.AddRecentFile("c:\\stencils\\a & b.cyt");
					GlobalApplicationSettings.SaveAppSettingsFile(dir);

					// Clobbering the in-memory values before loading proves the loaded values come
					// from the file.
					GlobalApplicationSettings.WindowRect = Rectangle.Empty;
					GlobalApplicationSettings.DocumentSize = Size.Empty;
					GlobalApplicationSettings.ShowGrid = grid;
					GlobalApplicationSettings.RecentFiles[0] = "";
					GlobalApplicationSettings.LoadAppSettingsFile(dir);

					Assert.Equal(new Rectangle(30, 40, 1100, 800), GlobalApplicationSettings.WindowRect);
					Assert.Equal(new Size(333, 222), GlobalApplicationSettings.DocumentSize);
					Assert.Equal(!grid, GlobalApplicationSettings.ShowGrid);
					Assert.Equal("c:\\stencils\\a & b.cyt", GlobalApplicationSettings.RecentFiles[0]);
				}
				finally
				{
					// Restores the shared settings and window so later tests see them as before,
					// then deletes the temporary folder.
					GlobalApplicationSettings.ShowGrid = grid;
					GlobalApplicationSettings.DocumentSize = size;
					GlobalApplicationSettings.RecentFiles = recent;
					smi.Bounds = bounds;
					Directory.Delete(dir, true);
				}
			});
		}
	}
}
