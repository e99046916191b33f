using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Groups the per-layer commands of one stencil resize with the size the stencil had before
	/// it.
	/// </summary>
	public class ResizeCanvasDocCmd : IDocCmd
	{
		private RenderingCommandCollection resizeCmds = new RenderingCommandCollection();
		private int oldWidth = 0;
		private int oldHeight = 0;

		public ResizeCanvasDocCmd(int oldWidth, int oldHeight)
		{
			this.oldWidth = oldWidth;
			this.oldHeight = oldHeight;
		}

		public void Add(ResizeCanvasCommand cmd)
		{
			resizeCmds.Add(cmd);
		}

		public int OldWidth
		{
			get { return oldWidth; }
		}

		public int OldHeight
		{
			get { return oldHeight; }
		}

		public AbstractLayer Parent
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// Each command is taken off its layer, the layer is rebuilt at the old size, then the
		/// command is disposed.
		/// </summary>
		public void Kill()
		{
			for (int i = 0; i < resizeCmds.Count; i++)
			{
				AbstractRenderingCommand cmd = resizeCmds[i];
				cmd.Parent.Commands.Remove(cmd);
				cmd.Parent.RebuildFromCommands(oldWidth, oldHeight);
				cmd.Dispose();
			}
		}
	}
}
