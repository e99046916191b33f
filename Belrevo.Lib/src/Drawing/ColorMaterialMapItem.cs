using System.Drawing;

using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing
{
	/// <summary>
	/// One row of a document's colour map: a colour used in the stencil and the material it is
	/// shown with. A null material falls back to the map's default item.
	/// </summary>
	public class ColorMaterialMapItem
	{
		private Color color;
		private MaterialItem material;

		public ColorMaterialMapItem(Color color)
		{
			this.color = color;
		}

		public Color Color
		{
			get { return color; }
		}

		public MaterialItem Material
		{
			get { return material; }
			set { material = value; }
		}
	}
}
