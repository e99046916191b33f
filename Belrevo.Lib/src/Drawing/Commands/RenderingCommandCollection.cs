using System.Collections;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// A layer's rendering commands in the order they were applied.
	/// </summary>
	public class RenderingCommandCollection : CollectionBase
	{
		public RenderingCommandCollection() { }

		public AbstractRenderingCommand this[int idx]
		{
			get { return (AbstractRenderingCommand)InnerList[idx]; }
		}

		public void Add(AbstractRenderingCommand cmd)
		{
			InnerList.Add(cmd);
		}

		public void Remove(AbstractRenderingCommand cmd)
		{
			InnerList.Remove(cmd);
		}
	}
}
