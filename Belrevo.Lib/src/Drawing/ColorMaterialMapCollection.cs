using System.Collections;
using System.Drawing;

using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing
{
	/// <summary>
	/// The colours of a document, each mapped to a material, plus the default mapping used by
	/// colours that have no material of their own.
	/// </summary>
	public class ColorMaterialMapCollection : CollectionBase
	{
		private ColorMaterialMapItem defaultItem = new ColorMaterialMapItem(Color.Empty);

		public ColorMaterialMapItem this[int idx]
		{
			get { return (ColorMaterialMapItem)InnerList[idx]; }
		}

		public ColorMaterialMapItem DefaultItem
		{
			get { return defaultItem; }
		}

		public void Add(ColorMaterialMapItem item)
		{
			InnerList.Add(item);
		}

		/// <summary>
		/// The entry for a colour, compared by ARGB value, or null.
		/// </summary>
		public ColorMaterialMapItem Find(Color c)
		{
			foreach(ColorMaterialMapItem item in InnerList)
				if(item.Color.ToArgb() == c.ToArgb()) return item;
			return null;
		}

		/// <summary>
		/// The material a colour is shown with: its own, else the default one, else null.
		/// </summary>
		public MaterialItem GetMaterial(Color c)
		{
			ColorMaterialMapItem item = Find(c);
			if(item != null && item.Material != null) return item.Material;
			return defaultItem.Material;
		}
	}
}
