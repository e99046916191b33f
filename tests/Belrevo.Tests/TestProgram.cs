using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Belrevo.Tests
{
	/// <summary>
	/// Runs the program's main window, once for all tests, on a thread of its own with its own
	/// message loop, and answers the modal dialogs the program opens.
	/// </summary>
	public static partial class TestProgram
	{
		private static SMI main;
		private static SMI starting;
		private static ManualResetEvent ready = new ManualResetEvent(false);
		private static Hashtable answers = new Hashtable();

		/// <summary>
		/// Runs body on the program's thread and returns once it is done; an exception in body is
		/// thrown here.
		/// </summary>
		public static void Run(Action<SMI> body)
		{
			Start();
			Exception failure = null;
			main.Invoke(new MethodInvoker(() =>
			{
				try { body(main); Application.DoEvents(); }
				catch (Exception e) { failure = e; }
			}));
			if (failure != null) throw new Exception("on the program's thread: " + failure.Message, failure);
		}

		/// <summary>
		/// The next dialog of type T that the program opens modally is given to fill, which sets
		/// its fields and its DialogResult as a user would.
		/// </summary>
		public static void Answer<T>(Action<T> fill) where T : Form
		{
			answers[typeof(T)] = new Action<Form>(f => fill((T)f));
		}

		/// <summary>
		/// Calls a method of the program's own, public or not, as its event wiring would.
		/// </summary>
		public static object Call(object target, string method, params object[] args)
		{
			Type type = target.GetType();
			while (type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) == null)
				type = type.BaseType;
			MethodInfo m = type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		public static object Field(object target, string field)
		{
			Type type = target.GetType();
			while (type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance) == null)
				type = type.BaseType;
			return type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		/// <summary>
		/// Clicks a menu item of the main window.
		/// </summary>
		public static void Click(SMI smi, string menuItem)
		{
			((MenuItem)Field(smi, menuItem)).PerformClick();
		}

		/// <summary>
		/// File > New Stencil with the given size in pixels; returns the new stencil's view.
		/// </summary>
		public static MasterViewControl NewStencil(SMI smi, int width, int height)
		{
			Answer<NewProjectDlg>(dlg =>
			{
				dlg.MeasurementUnit = ProjectMeasurementUnitType.PIXELS;
				dlg.Width = width;
				dlg.Height = height;
				dlg.DialogResult = DialogResult.OK;
			});
			Click(smi, "newProjectMenuItem");
			Application.DoEvents();
			return GlobalApplicationSettings.CurrentView;
		}

		/// <summary>
		/// Sends the view a press, a move or a release of a mouse button at a point in view pixels.
		/// </summary>
		public static void Mouse(MasterViewControl view, string action, MouseButtons button, int x, int y)
		{
			Call(view, "OnMouse" + action, new MouseEventArgs(button, action == "Move" && button == MouseButtons.None ? 0 : 1, x, y, 0));
		}

		/// <summary>
		/// A press at one point, moves to each next one and a release at the last.
		/// </summary>
		public static void Drag(MasterViewControl view, params System.Drawing.Point[] points)
		{
			Mouse(view, "Down", MouseButtons.Left, points[0].X, points[0].Y);
			for (int i = 1; i < points.Length; i++)
				Mouse(view, "Move", MouseButtons.Left, points[i].X, points[i].Y);
			Mouse(view, "Up", MouseButtons.Left, points[points.Length - 1].X, points[points.Length - 1].Y);
		}

		private static void Start()
		{
			if (main != null) return;

			Thread ui = new Thread(() =>
			{
				starting = new SMI();
				System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer();
				driver.Interval = 50;
				driver.Tick += new EventHandler(AnswerDialogs);
				driver.Start();
				Application.Run(starting);
			});
			ui.IsBackground = true;
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			ready.WaitOne();
		}

		/// <summary>
		/// Answers an open modal dialog as registered; the splash screen and the Launch Pad of the
		/// start are closed, and any other dialog nobody expected is cancelled. The program is
		/// ready once its window shows with no dialog open.
		/// </summary>
		private static void AnswerDialogs(object sender, EventArgs e)
		{
			foreach (Form f in Application.OpenForms)
			{
				if (!f.Modal || !f.Visible) continue;
				Action<Form> fill = (Action<Form>)answers[f.GetType()];
				answers.Remove(f.GetType());
				if (fill != null) fill(f);
				else if (f is splash) f.Close();
				else f.DialogResult = DialogResult.Cancel;
				return;
			}
			if (main == null && starting.Visible && !(bool)Field(starting, "showStartup"))
			{
				main = starting;
				ready.Set();
			}
		}
	}
}
