using System.Collections;

namespace Belrevo.Lib.Drawing.Layers
{
	/// <summary>
	/// A document's layers from the bottom (index 0, drawn first) to the top. Every change gives
	/// each layer its 1-based position as Order.
	/// </summary>
	public class LayerCollection : CollectionBase
	{
		public AbstractLayer this[int idx]
		{
			get { return (AbstractLayer)List[idx]; }
			set { List[idx] = value; }
		}

		public void Add(AbstractLayer layer)
		{
			List.Add(layer);
		}

		public int IndexOf(AbstractLayer layer)
		{
			return List.IndexOf(layer);
		}

		public void InsertAt(int idx, AbstractLayer layer)
		{
			List.Insert(idx, layer);
		}

		/// <summary>
		/// Puts newLayer directly above existingLayer.
		/// </summary>
		public void InsertAbove(AbstractLayer newLayer, AbstractLayer existingLayer)
		{
			List.Insert(List.IndexOf(existingLayer) + 1, newLayer);
		}

		public void Remove(AbstractLayer layer)
		{
			List.Remove(layer);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			Renumber();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			Renumber();
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			Renumber();
		}

		private void Renumber()
		{
			for(int i = 0; i < InnerList.Count; i++)
				((AbstractLayer)InnerList[i]).Order = i + 1;
		}
	}
}
