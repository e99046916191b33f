using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Records a layer's name before a rename; Parent is always null and Kill does nothing.
	/// </summary>
	public class UndoRenameDocCmd : IDocCmd
	{
		private AbstractLayer layer;
		private string prevName;

		public UndoRenameDocCmd(AbstractLayer layer)
		{
			this.layer = layer;
			this.prevName = layer.Name;
		}

		public AbstractLayer Layer
		{
			get { return layer; }
		}

		public string PrevName
		{
			get { return prevName; }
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
