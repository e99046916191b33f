using System.Drawing;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Carries the size one layer's content is scaled to; the layer keeps its own size and
	/// centres the scaled content.
	/// </summary>
	public class ResizeLayerCommand : AbstractRenderingCommand
	{
		private int newWidth;
		private int newHeight;

		public ResizeLayerCommand(int newWidth, int newHeight)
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
