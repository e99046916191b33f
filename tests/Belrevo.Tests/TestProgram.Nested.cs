using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

using Belrevo.Lib.Controls;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Tests
{
	/// <summary>
	/// Dialogs that open on top of an answered dialog (message boxes, file dialogs), and the
	/// pixels the tests draw and compare.
	/// </summary>
	public static partial class TestProgram
	{
		/// <summary>
		/// Runs action from inside the answer to the modal dialog outer, and gives answer each
		/// dialog the action opens on top of it. Meanwhile outer is left open.
		/// </summary>
		public static void Inside(Form outer, Action action, Action<Form> answer)
		{
			Type type = outer.GetType();
			Action<Form> hold = null;
			hold = f => answers[type] = hold;
			answers[type] = hold;
			ArrayList answered = new ArrayList();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 20;
			timer.Tick += (s, e) =>
			{
				foreach (Form f in new ArrayList(Application.OpenForms))
				{
					if (f == outer || !f.Modal || !f.Visible || answered.Contains(f)) continue;
					answered.Add(f);
					answer(f);
					return;
				}
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); answers.Remove(type); }
		}

		/// <summary>
		/// Runs action inside outer as Inside does, closing each message box it shows; returns
		/// their texts.
		/// </summary>
		public static ArrayList Messages(Form outer, Action action)
		{
			ArrayList texts = new ArrayList();
			Inside(outer, action, box =>
			{
				texts.Add(MessageText(box));
				box.DialogResult = DialogResult.OK;
			});
			return texts;
		}

		/// <summary>
		/// The text of a message box.
		/// </summary>
		public static string MessageText(Form box)
		{
			return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
		}

		/// <summary>
		/// Types a file name into an open file dialog's window and presses its Open button.
		/// </summary>
		public static void OpenFile(Form dialogWindow, string file)
		{
			object dlg = dialogWindow.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialogWindow);
			((Control)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).Text = file;
			((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).PerformClick();
		}

		/// <summary>
		/// An answer for a colour dialog: picks color and presses OK.
		/// </summary>
		public static Action<Form> ChooseColor(Color color)
		{
			return dialogWindow =>
			{
				ColorDialog dlg = (ColorDialog)dialogWindow.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialogWindow);
				dlg.Color = color;
				((Button)typeof(ColorDialog).GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg)).PerformClick();
			};
		}

		/// <summary>
		/// Draws a filled rectangle on a layer, as a drawing made before the test's job.
		/// </summary>
		public static void Block(AbstractLayer layer, Color color, Rectangle rect)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(rect);
			layer.AddRenderingCommand(new PathRenderingCommand(path, 1, new BelrevoBrush(color), true, false, null));
		}

		/// <summary>
		/// Every pixel of a bitmap, row by row.
		/// </summary>
		public static int[] Pixels(Bitmap b)
		{
			int[] p = new int[b.Width * b.Height];
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
					p[y * b.Width + x] = b.GetPixel(x, y).ToArgb();
			return p;
		}

		/// <summary>
		/// The view pixel that shows a stencil point.
		/// </summary>
		public static Point ViewPointOf(MasterViewControl view, int x, int y)
		{
			Point offset = (Point)Call(view, "CalcViewOffsetPt");
			return new Point((int)Math.Ceiling((x - offset.X) * view.ZoomRatio), (int)Math.Ceiling((y - offset.Y) * view.ZoomRatio));
		}

		/// <summary>
		/// The pixel at (x, y), as ARGB.
		/// </summary>
		public static int At(AbstractLayer layer, int x, int y)
		{
			return layer.Canvas.GetPixel(x, y).ToArgb();
		}
	}
}
