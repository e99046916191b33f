using System.Collections;

namespace Belrevo.Lib.Drawing.Materials
{
	/// <summary>
	/// The materials offered by the pickers, in the order they were added.
	/// </summary>
	public class MaterialCollection : CollectionBase
	{
		public MaterialCollection() { }

		public MaterialItem this[int idx]
		{
			get { return (MaterialItem)InnerList[idx]; }
		}

		public void Add(MaterialItem item)
		{
			InnerList.Add(item);
		}
	}
}
