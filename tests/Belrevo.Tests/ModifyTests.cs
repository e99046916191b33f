/*
 * Presses the Modify tool panel's buttons on a selection and answers each dialog they open through
 * TestProgram.Answer, then checks the layer pixels and the undo history. SelectedBlock sets up
 * every test: a 40 x 40 stencil with a red block over pixels 0 to 18, everything selected, and the
 * Modify tool active, which shows the panel. Dialog-based changes are checked while the dialog is
 * still open, where the layer already shows them, and again after OK. Each change is then undone
 * back to the pixels saved at the start.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.DialogBoxes;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.UI;

namespace Belrevo.Tests
{
	/// <summary>
	/// The Modify panel on a raster layer with the whole layer selected; the layer has a red
	/// block in its top-left quarter.
	/// </summary>
	public class ModifyTests
	{
		private static readonly int Red = Color.Red.ToArgb();

		private static MasterViewControl SelectedBlock(SMI smi)
		{
			MasterViewControl view = TestProgram.NewStencil(smi, 40, 40);
			TestProgram.Block(view.CurrentLayer, Color.Red, new Rectangle(0, 0, 19, 19));
			view.SelectAll();
			GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.MODIFY;
			return view;
		}

		private static object Panel()
		{
			// The panel is a field of the shared ToolSettings control.
			return TestProgram.Field(GlobalApplicationSettings.ToolSettings, "tsModifyPlugInControl1");
		}

		private static void Press(string handler)
		{
			object panel = Panel();
			TestProgram.Call(panel, handler, panel, EventArgs.Empty);
		}

		private static void Press(Form dlg, string button)
		{
			TestProgram.Call(dlg, button, dlg, EventArgs.Empty);
		}

		/// <summary>
		/// Types text into one of the dialog's size boxes and leaves it.
		/// </summary>
		private static void Enter(Form dlg, TextBox box, string text)
		{
			box.Text = text;
			// The handler name is built from the box's Name, so this works only for boxes whose
			// Leave handlers are named "<name>_Leave".
			TestProgram.Call(dlg, box.Name + "_Leave", box, EventArgs.Empty);
		}

		private static void Close(SMI smi)
		{
			TestProgram.Click(smi, "closeAllMenuItem");
		}

		[Fact]
		public void PromoteCopiesTheSelectionIntoANewLayer()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = SelectedBlock(smi);
				AbstractLayer layer = view.CurrentLayer;
				Assert.True(((Control)Panel()).Visible);

				Press("promoteToLayerButton_Click");
				Assert.Equal(2, view.Document.Layers.Count);
				AbstractLayer promoted = view.Document.Layers[1];
				// The new layer goes above at index 1 with a fixed name and becomes current.
				Assert.Equal("Promoted Layer", promoted.Name);
				Assert.Same(promoted, view.CurrentLayer);
				Assert.Equal(Red, TestProgram.At(promoted, 10, 10));
				Assert.Equal(0, promoted.Canvas.GetPixel(30, 30).A);
				// The source still holds its red block, so promoting copies rather than cuts; the
				// selection is cleared afterwards.
				Assert.Equal(Red, TestProgram.At(layer, 10, 10));
				Assert.Null(view.SelectionPath);

				TestProgram.Click(smi, "undoMenuItem");
				Assert.Single(view.Document.Layers);
				Close(smi);
			});
		}

		[Fact]
		public void RotateTurnsTheSelectionWithinPlusMinus360()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = SelectedBlock(smi);
				AbstractLayer layer = view.CurrentLayer;
				int[] before = TestProgram.Pixels(layer.Canvas);

				TestProgram.Answer<RotateDlg>(dlg =>
				{
					NumericUpDown degrees = (NumericUpDown)TestProgram.Field(dlg, "degreesUpDown");
					degrees.Value = 90;
					// A value set and then cancelled must leave the pixels and the history
					// untouched.
					Press(dlg, "cancelButton_Click");
				});
				Press("rotateButton_Click");
				Assert.Equal(before, TestProgram.Pixels(layer.Canvas));
				Assert.Equal(0, view.Document.History.Count);

				int shown = 0;
				decimal[] typed = new decimal[2];
				TestProgram.Answer<RotateDlg>(dlg =>
				{
					NumericUpDown degrees = (NumericUpDown)TestProgram.Field(dlg, "degreesUpDown");
					// Read as soon as the dialog opens, before any value is typed.
					shown = TestProgram.At(layer, 30, 30);
					degrees.Text = "400";
					// ValidateEditText makes the NumericUpDown parse its text and clamp it to its
					// range, which the asserts show is -360 to 360: 400 becomes 360 and -400
					// becomes -360.
					TestProgram.Call(degrees, "ValidateEditText");
					typed[0] = degrees.Value;
					degrees.Text = "-400";
					TestProgram.Call(degrees, "ValidateEditText");
					typed[1] = degrees.Value;
					// At 180 degrees opposite quarters swap: the top-left block ends at the
					// bottom-right, so (30, 30) turns red and (10, 10) clear.
					degrees.Value = 180;
					Press(dlg, "okButton_Click");
				});
				Press("rotateButton_Click");
				Assert.Equal(Red, shown);
				Assert.Equal(new decimal[] { 360, -360 }, typed);
				Assert.Equal(Red, TestProgram.At(layer, 30, 30));
				Assert.Equal(0, layer.Canvas.GetPixel(10, 10).A);
				Assert.Equal(1, view.Document.History.Count);

				// Undo restores exactly the pixel array saved before the rotation.
				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(before, TestProgram.Pixels(layer.Canvas));
				Close(smi);
			});
		}

		[Fact]
		public void ColoringRecoloursTheSelection()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = SelectedBlock(smi);
				AbstractLayer layer = view.CurrentLayer;
				int[] before = TestProgram.Pixels(layer.Canvas);

				TestProgram.Answer<ModifyColoringDlg>(dlg => Press(dlg, "cancelButton_Click"));
				Press("coloringButton_Click");
				Assert.Equal(before, TestProgram.Pixels(layer.Canvas));
				Assert.Equal(0, view.Document.History.Count);

				int shown = 0;
				TestProgram.Answer<ModifyColoringDlg>(dlg =>
				{
					// The colour dialog is answered with blue, and the layer already reads blue
					// while the coloring dialog is open.
					TestProgram.Inside(dlg, () => TestProgram.Call(dlg, "colorButton_Click", dlg, EventArgs.Empty), TestProgram.ChooseColor(Color.Blue));
					shown = TestProgram.At(layer, 10, 10);
					Press(dlg, "okButton_Click");
				});
				Press("coloringButton_Click");
				Assert.Equal(Color.Blue.ToArgb(), shown);
				Assert.Equal(Color.Blue.ToArgb(), TestProgram.At(layer, 10, 10));
				// Only painted pixels take the colour: the transparent quarter at (30, 30) stays
				// clear.
				Assert.Equal(0, layer.Canvas.GetPixel(30, 30).A);
				Assert.Equal(1, view.Document.History.Count);

				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(before, TestProgram.Pixels(layer.Canvas));
				Close(smi);
			});
		}

		[Fact]
		public void ResizeScalesTheSelectionKeepingItsRatio()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = SelectedBlock(smi);
				AbstractLayer layer = view.CurrentLayer;
				int[] before = TestProgram.Pixels(layer.Canvas);

				string height = null;
				int shown = 0;
				TestProgram.Answer<ModifyResizeDlg>(dlg =>
				{
					// Entering width 20 for the 40 x 40 selection sets the height to "20" as well,
					// keeping the 1:1 ratio.
					Enter(dlg, (TextBox)TestProgram.Field(dlg, "width"), "20");
					height = ((TextBox)TestProgram.Field(dlg, "height")).Text;
					// Read while the dialog is open: scaled by 20/40, the 19-pixel block shrinks
					// to about 10 pixels and no longer reaches (15, 15).
					shown = layer.Canvas.GetPixel(15, 15).A;
					Press(dlg, "okButton_Click");
				});
				Press("resizeButton_Click");
				Assert.Equal("20", height);
				Assert.Equal(0, shown);
				Assert.Equal(Red, TestProgram.At(layer, 5, 5));
				Assert.Equal(0, layer.Canvas.GetPixel(15, 15).A);
				Assert.Equal(1, view.Document.History.Count);

				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(before, TestProgram.Pixels(layer.Canvas));
				Close(smi);
			});
		}

		[Fact]
		public void ResizeRefusesBadSizesAndCancelLeavesTheLayer()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = SelectedBlock(smi);
				AbstractLayer layer = view.CurrentLayer;
				int[] before = TestProgram.Pixels(layer.Canvas);

				ArrayList messages = null;
				TestProgram.Answer<ModifyResizeDlg>(dlg =>
				{
					TextBox width = (TextBox)TestProgram.Field(dlg, "width");
					TextBox height = (TextBox)TestProgram.Field(dlg, "height");
					messages = TestProgram.Messages(dlg, () =>
					{
						// "abc" gives the invalid-data message and "0" the width message; width is
						// then set to 39 without leaving the box, so it raises nothing further.
						Enter(dlg, width, "abc");
						Enter(dlg, width, "0");
						width.Text = "39";
						// "-5" gives the height message, the last of the three, which arrive in
						// this order.
						Enter(dlg, height, "-5");
						height.Text = "39";
					});
					// Cancelling after the refused entries must leave pixels and history
					// unchanged.
					Press(dlg, "cancelButton_Click");
				});
				Press("resizeButton_Click");
				Assert.Equal(new[]
				{
					"Invalid Data Entered.  Please Re-enter.",
					"Width cannot be less than or equal to 0.  Please Re-enter.",
					"Height cannot be less than or equal to 0.  Please Re-enter."
				}, messages.ToArray());
				Assert.Equal(before, TestProgram.Pixels(layer.Canvas));
				Assert.Equal(0, view.Document.History.Count);
				Close(smi);
			});
		}

		[Fact]
		public void FlipAndMirrorTheSelection()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = SelectedBlock(smi);
				AbstractLayer layer = view.CurrentLayer;

				// Flip moves the block from the top-left quarter to the bottom-left as one history
				// step.
				Press("flipButton_Click");
				Assert.Equal(Red, TestProgram.At(layer, 10, 30));
				Assert.Equal(0, layer.Canvas.GetPixel(10, 10).A);
				Assert.Equal(1, view.Document.History.Count);
				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(Red, TestProgram.At(layer, 10, 10));

				// Mirror, applied to the restored layer, moves the block to the top-right.
				Press("mirrorButton_Click");
				Assert.Equal(Red, TestProgram.At(layer, 30, 10));
				Assert.Equal(0, layer.Canvas.GetPixel(10, 10).A);
				TestProgram.Click(smi, "undoMenuItem");
				Assert.Equal(Red, TestProgram.At(layer, 10, 10));
				Close(smi);
			});
		}
	}
}
