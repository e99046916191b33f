using System.Drawing;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Carries the new size of a stencil resize; the layer scales its canvas to it.
	/// </summary>
	public class ResizeCanvasCommand : AbstractRenderingCommand
	{
		private int newWidth;
		private int newHeight;

		public ResizeCanvasCommand(int newWidth, int newHeight)
		{
			this.newWidth = newWidth;
			this.newHeight = newHeight;
		}

		public int NewWidth
		{
			get { return newWidth; }
		}

		public int NewHeight
		{
			get { return newHeight; }
		}

		public override bool HasClipRegion => false;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			return null;
		}
	}
}
