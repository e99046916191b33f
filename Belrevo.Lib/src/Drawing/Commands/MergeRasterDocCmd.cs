using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Pairs the removal of a merged layer with the image of it drawn on the layer below, so one
	/// undo restores both. Parent is always null.
	/// </summary>
	public class MergeRasterDocCmd : IDocCmd
	{
		private DeleteLayerDocCmd deleteCmd;
		private ImageRenderingCommand imageCmd;

		public MergeRasterDocCmd(DeleteLayerDocCmd deleteCmd, ImageRenderingCommand imageCmd)
		{
			this.deleteCmd = deleteCmd;
			this.imageCmd = imageCmd;
		}

		public DeleteLayerDocCmd DeleteCmd
		{
			get { return deleteCmd; }
		}

		public AbstractRenderingCommand ImageCmd
		{
			get { return imageCmd; }
		}

		public AbstractLayer Parent
		{
			get { return null; }
			set { }
		}

		public void Kill()
		{
		}
	}
}
