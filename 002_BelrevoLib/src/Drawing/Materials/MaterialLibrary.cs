using System.Collections;

namespace Belrevo.Lib.Drawing.Materials
{
	/// <summary>
	/// A document's materials and their variants, keyed by Id. Adding an item whose Id is already
	/// present replaces the stored one.
	/// </summary>
	public class MaterialLibrary
	{
		private Hashtable items = new Hashtable();

		public MaterialItem this[string id]
		{
			get { return (MaterialItem)items[id]; }
		}

		public bool Contains(string id)
		{
			return items.ContainsKey(id);
		}

		public void Add(MaterialItem item)
		{
			items[item.Id] = item;
		}

		/// <summary>
		/// Scales every stretched variant to the new canvas size.
		/// </summary>
		public void RestretchImgs(int width, int height)
		{
			foreach(MaterialItem item in items.Values)
				item.Restretch(width, height);
		}
	}
}
