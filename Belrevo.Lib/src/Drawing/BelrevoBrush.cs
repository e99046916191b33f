using System.Drawing;
using System.Drawing.Drawing2D;

using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing
{
	/// <summary>
	/// The brush things are painted with: a solid colour, a material's texture, or a tiled
	/// bitmap such as the background grid. It keeps its own copy of a tile bitmap, so the caller
	/// may dispose the one it passed.
	/// </summary>
	public class BelrevoBrush
	{
		private Brush brush;
		private Color color;
		private MaterialItem material;
		private Bitmap tile;

		public BelrevoBrush(Color color)
		{
			this.color = color;
			brush = new SolidBrush(color);
		}

		public BelrevoBrush(MaterialItem material)
		{
			this.material = material;
			brush = new TextureBrush(material.Img, WrapMode.Tile);
		}

		public BelrevoBrush(Bitmap tile)
		{
			this.tile = (Bitmap)tile.Clone();
			brush = new TextureBrush(this.tile, WrapMode.Tile);
		}

		public Brush Brush
		{
			get { return brush; }
		}

		public bool IsMaterial
		{
			get { return material != null; }
		}

		public MaterialItem Material
		{
			get { return material; }
		}

		public BelrevoBrush Clone()
		{
			if(material != null) return new BelrevoBrush(material);
			if(tile != null) return new BelrevoBrush(tile);
			return new BelrevoBrush(color);
		}

		/// <summary>
		/// Makes the texture again from the material, whose image is replaced when a stretched
		/// material is scaled to a new canvas size.
		/// </summary>
		public void Refresh()
		{
			if(material == null) return;
			brush.Dispose();
			brush = new TextureBrush(material.Img, WrapMode.Tile);
		}

		public void Dispose()
		{
			brush.Dispose();
			if(tile != null) tile.Dispose();
		}
	}
}
