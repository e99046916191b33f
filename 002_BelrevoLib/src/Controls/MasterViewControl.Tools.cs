#region Using Directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Cursors;

#endregion

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// The view's set-up, and the mouse work of the drawing tools.
	/// </summary>
	public partial class MasterViewControl
	{
		public MasterViewControl()
		{
			InitializeComponent();

			zoomRatio = 1;
			backColor = Color.White;

			selectionPen = new Pen(Color.Black, 1);
			selectionPen.DashStyle = DashStyle.Dash;
			// Wide enough that a click within a few pixels of a vector outline hits it.
			outlinePen = new Pen(Color.Black, 6);

			sizeGrabbers = new Rectangle[8];

			BuildGridBrush();
		}
	}
}
