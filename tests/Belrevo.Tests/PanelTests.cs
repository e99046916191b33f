/*
 * Drives the colour panel and the layer list by calling their mouse, selection and drag-drop
 * handlers, with the TestProgram helpers imported statically and used unqualified. The colour test
 * checks that a chosen colour reaches the current brush and the recent-colours list. The layer
 * tests check that the list shows layers top first, follows the current layer, and reorders the
 * document's layers.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Layers;
using static Belrevo.Tests.TestProgram;

namespace Belrevo.Tests
{
	/// <summary>
	/// The main window's colour panel and layer list.
	/// </summary>
	public class PanelTests
	{
		private static void MouseOn(object owner, string panel, string action, int x, int y)
		{
			// The handler name is built as panel + "_Mouse" + action, for example
			// "wheelPanel_MouseDown", with the panel control as sender of a one-click left-button
			// event at (x, y).
			Call(owner, panel + "_Mouse" + action, Field(owner, panel), new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		[Fact]
		public void ColourWheelChoosesTheColourBrushAndRecentColours()
		{
			Run(smi =>
			{
				ColorControl colors = GlobalApplicationSettings.ColorWheelControl;
				colors.SetColor(Color.White);

				// The right-hand edge of the wheel is red at full brightness.
				Panel wheel = (Panel)Field(colors, "wheelPanel");
				// With r taken from the smaller side, (2r - 3, r) lies three pixels inside the
				// wheel's right edge on its horizontal centre line.
				int radius = Math.Min(wheel.Width, wheel.Height) / 2;
				MouseOn(colors, "wheelPanel", "Down", 2 * radius - 3, radius);
				MouseOn(colors, "wheelPanel", "Up", 2 * radius - 3, radius);
				Color chosen = colors.CurrentColor;
				// A small share of green and blue is allowed instead of an exact colour.
				Assert.True(chosen.R == 255 && chosen.G < 40 && chosen.B < 40, chosen.ToString());
				Assert.Equal(chosen.ToArgb(), ((SolidBrush)GlobalApplicationSettings.CurrentBrush.Brush).Color.ToArgb());
				// The chosen colour goes into RecentColors at index 0, and RecentColorIdx points
				// at it.
				Assert.Equal(chosen.ToArgb(), GlobalApplicationSettings.RecentColors[0].ToArgb());
				Assert.Equal(0, GlobalApplicationSettings.RecentColorIdx);

				// A recent colour is chosen where it is, and the list stays as it was.
				Color[] recent = (Color[])GlobalApplicationSettings.RecentColors.Clone();
				Panel cells = (Panel)Field(colors, "recentPanel");
				// (Width - 1) / 7 gives one cell's width for seven cells, so adding 2 lands just
				// inside the second cell; for a width of 141 that is x = 22.
				MouseOn(colors, "recentPanel", "Down", (cells.Width - 1) / 7 + 2, 2);
				Assert.Equal(recent[1].ToArgb(), colors.CurrentColor.ToArgb());
				Assert.Equal(recent[1].ToArgb(), ((SolidBrush)GlobalApplicationSettings.CurrentBrush.Brush).Color.ToArgb());
				Assert.Equal(1, GlobalApplicationSettings.RecentColorIdx);
				// Choosing a recent colour only moves the index to 1; the array is compared
				// element by element with the copy made before.
				Assert.Equal(recent, GlobalApplicationSettings.RecentColors);
			});
		}

		[Fact]
		public void NewLayerIsAddedAboveAndUndone()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				ProjectDocument doc = view.Document;
				AbstractLayer first = doc.Layers[0];
				ListBox rows = (ListBox)Field(GlobalApplicationSettings.LayerControl, "layerList");

				Click(smi, "newLayerMenuItem");
				Assert.Equal(2, doc.Layers.Count);
				Assert.Equal("Layer 2", doc.Layers[1].Name);
				Assert.Same(doc.Layers[1], view.CurrentLayer);
				// The new layer is listed first, above the original one, and is the selected row.
				Assert.Equal(new object[] { doc.Layers[1], first }, rows.Items.Cast<object>());
				Assert.Same(doc.Layers[1], rows.SelectedItem);

				Click(smi, "undoMenuItem");
				Assert.Single(doc.Layers);
				Assert.Same(first, view.CurrentLayer);
				Assert.Equal(new object[] { first }, rows.Items.Cast<object>());
				CloseAll(smi);
			});
		}

		[Fact]
		public void ChoosingARowMakesItsLayerCurrentAndDraggingOneReorders()
		{
			Run(smi =>
			{
				MasterViewControl view = NewStencil(smi, 40, 40);
				ProjectDocument doc = view.Document;
				Click(smi, "newLayerMenuItem");
				Click(smi, "newLayerMenuItem");
				AbstractLayer[] layers = { doc.Layers[0], doc.Layers[1], doc.Layers[2] };
				LayerViewControl list = GlobalApplicationSettings.LayerControl;
				ListBox rows = (ListBox)Field(list, "layerList");

				// Rows show the top layer first.
				rows.SelectedIndex = 2;
				// Row 2 of three is the bottom layer, Layers[0]; selecting it makes it current and
				// loads its name into the layer panel.
				Assert.Same(layers[0], view.CurrentLayer);
				Assert.Equal(layers[0].Name, ((TextBox)Field(GlobalApplicationSettings.LayerInfo, "layerName")).Text);

				// The bottom layer dropped on the top row goes to the top; dropped below the last
				// row it goes to the bottom.
				Action<AbstractLayer, Point> drop = (layer, at) =>
				{
					// DragEventArgs carries screen coordinates, so the point is converted from the
					// list's client coordinates first.
					Point screen = rows.PointToScreen(at);
					// The layer is passed under its type's full name as the data format.
					DataObject data = new DataObject(typeof(AbstractLayer).FullName, layer);
					Call(list, "layerList_DragDrop", rows, new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move));
				};
				Rectangle top = rows.GetItemRectangle(0);
				// Dropped on the middle of the top row, the bottom layer moves to the end of
				// Layers, the top; its Order becomes 3 and it stays current.
				drop(layers[0], new Point(top.X + 5, top.Y + top.Height / 2));
				Assert.Equal(new[] { layers[1], layers[2], layers[0] }, doc.Layers.Cast<AbstractLayer>());
				Assert.Equal(3, layers[0].Order);
				Assert.Same(layers[0], view.CurrentLayer);
				Assert.Same(layers[0], rows.Items[0]);

				// Three pixels above the list's bottom edge, which is below the last row, so the
				// layer returns to index 0 and the original order is restored.
				drop(layers[0], new Point(5, rows.ClientSize.Height - 3));
				Assert.Equal(layers, doc.Layers.Cast<AbstractLayer>());
				CloseAll(smi);
			});
		}
	}
}
