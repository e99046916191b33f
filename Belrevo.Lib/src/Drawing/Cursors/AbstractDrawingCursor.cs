#region Using Directives

using System.Drawing;

using Belrevo.Lib.Drawing.Commands;

#endregion

namespace Belrevo.Lib.Drawing.Cursors
{
	/// <summary>
	/// A drawing operation in progress in the view: it shows a preview of itself and hands back
	/// the rendering command that carries the operation out.
	/// </summary>
	public abstract class AbstractDrawingCursor
	{
		/// <summary>
		/// Draws the preview. The view passes a Graphics already scaled and moved to document
		/// coordinates.
		/// </summary>
		public abstract void Render(Graphics g);

		/// <summary>
		/// The command the operation produces so far. Until the cursor changes again each call
		/// returns the same command, and whoever adds it to a layer owns it.
		/// </summary>
		public abstract AbstractRenderingCommand GetGeneratedCommand();

		/// <summary>
		/// The document area the operation covers.
		/// </summary>
		public abstract RectangleF GetRectangle();
	}
}
