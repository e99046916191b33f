using System.Collections;

using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Drawing.Materials
{
	/// <summary>
	/// A document's materials and their variants, keyed by Id. Adding an item whose Id is already
	/// present replaces the stored one. The application's materials count as in every library, so
	/// variants can be made from them in any document.
	/// </summary>
	public class MaterialLibrary
	{
		private Hashtable items = new Hashtable();

		public MaterialItem this[string id]
		{
			get { return Find(id); }
		}

		public bool Contains(string id)
		{
			return Find(id) != null;
		}

		public void Add(MaterialItem item)
		{
			items[item.Id] = item;
		}

		private MaterialItem Find(string id)
		{
			if(!items.ContainsKey(id))
				for(int i = 0; i < GlobalApplicationSettings.Materials.Count; i++)
					if(GlobalApplicationSettings.Materials[i].Id == id) items[id] = GlobalApplicationSettings.Materials[i];
			return (MaterialItem)items[id];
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
