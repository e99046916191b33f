using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Tests
{
	/// <summary>
	/// The drawing tools and their settings panels, used on a stencil through the view's mouse
	/// events at stencil points.
	/// </summary>
	public static partial class TestProgram
	{
		/// <summary>
		/// Chooses a tool as its button does.
		/// </summary>
		public static void Use(ToolType tool)
		{
			GlobalApplicationSettings.ToolControl.CurrentTool = tool;
		}

		/// <summary>
		/// A control of a tool settings panel, e.g. Setting&lt;NumericUpDown&gt;("tsPenPlugInControl1", "penSizeUpDown").
		/// </summary>
		public static T Setting<T>(string panel, string control)
		{
			return (T)Field(Field(GlobalApplicationSettings.ToolSettings, panel), control);
		}

		/// <summary>
		/// Calls a handler of a control as its button would.
		/// </summary>
		public static void Press(object owner, string handler)
		{
			Call(owner, handler, owner, EventArgs.Empty);
		}

		/// <summary>
		/// A press at the first stencil point, moves through the next ones and a release at the
		/// last; one point is a click.
		/// </summary>
		public static void DragOn(MasterViewControl view, params Point[] points)
		{
			Point[] shown = new Point[points.Length];
			for (int i = 0; i < points.Length; i++) shown[i] = ViewPointOf(view, points[i].X, points[i].Y);
			Drag(view, shown);
		}

		/// <summary>
		/// The pointer moves over a stencil point with no button down.
		/// </summary>
		public static void Hover(MasterViewControl view, int x, int y)
		{
			Point p = ViewPointOf(view, x, y);
			Mouse(view, "Move", MouseButtons.None, p.X, p.Y);
		}

		/// <summary>
		/// Selects a rectangle with the Select tool.
		/// </summary>
		public static void SelectRect(MasterViewControl view, int x0, int y0, int x1, int y1)
		{
			Use(ToolType.SELECT);
			Setting<ComboBox>("tsSelectPlugInControl1", "shapeComboBox").SelectedIndex = (int)SelectShapeType.RECTANGLE;
			DragOn(view, new Point(x0, y0), new Point(x1, y1));
		}

		/// <summary>
		/// Sets the shape panel: the shape, its pen size, filled, and whether it becomes a layer.
		/// </summary>
		public static void ShapeSettings(DrawingShapeType shape, int size, bool filled, bool asLayer)
		{
			Setting<ComboBox>("tsShapePlugInControl1", "shapeComboBox").SelectedIndex = (int)shape;
			Setting<NumericUpDown>("tsShapePlugInControl1", "penSizeUpDown").Value = size;
			Setting<CheckBox>("tsShapePlugInControl1", "fillCheckBox").Checked = filled;
			Setting<CheckBox>("tsShapePlugInControl1", "layerCheckBox").Checked = asLayer;
		}

		/// <summary>
		/// Drags out a shape as a new vector layer with the Shape tool; returns the layer.
		/// </summary>
		public static VectorLayer VectorShape(MasterViewControl view, DrawingShapeType shape, Point from, Point to)
		{
			Use(ToolType.SHAPE);
			ShapeSettings(shape, 1, false, true);
			Hover(view, from.X, from.Y);
			DragOn(view, from, to);
			return (VectorLayer)view.CurrentLayer;
		}

		/// <summary>
		/// Right-clicks the view at a stencil point. The point menu it opens is closed again at
		/// once and returned (null when none opened).
		/// </summary>
		public static ContextMenu RightClick(MasterViewControl view, int x, int y)
		{
			ContextMenu shown = null;
			EventHandler popup = (s, e) =>
			{
				shown = (ContextMenu)s;
				System.Windows.Forms.Timer close = new System.Windows.Forms.Timer();
				close.Interval = 10;
				close.Tick += (t, a) =>
				{
					close.Dispose();
					typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shown, null);
				};
				close.Start();
			};
			string[] menus = { "modifyVectorMenu", "addNewPointMenu", "deletePointMenu" };
			foreach (string menu in menus) ((ContextMenu)Field(view, menu)).Popup += popup;
			Point p = ViewPointOf(view, x, y);
			Mouse(view, "Down", MouseButtons.Right, p.X, p.Y);
			Mouse(view, "Up", MouseButtons.Right, p.X, p.Y);
			foreach (string menu in menus) ((ContextMenu)Field(view, menu)).Popup -= popup;
			return shown;
		}
	}
}
