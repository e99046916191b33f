using System.Drawing;
using System.Drawing.Drawing2D;
using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Gives every pixel that is not fully transparent a colour or a material, within a region,
	/// or over the whole layer when the region is null. The command owns the region.
	/// </summary>
	public class RasterRecolorCommand : AbstractRenderingCommand
	{
		private Region region;
		private Color color;
		private MaterialItem material;

		public RasterRecolorCommand(Region region, Color color)
		{
			this.region = region;
			this.color = color;
		}

		public RasterRecolorCommand(Region region, MaterialItem material)
		{
			this.region = region;
			this.material = material;
		}

		public override void Dispose()
		{
			if(region != null) region.Dispose();
		}

		public override bool HasClipRegion => region != null;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			return region == null ? null : region.Clone();
		}

		public override void Render(Bitmap buffer)
		{
			Bitmap recolored = (Bitmap)buffer.Clone();
			if(material == null) BitmapFiller.SetFgColor(recolored, color);
			else BitmapFiller.SetFgColor(recolored, material);

			Graphics g = RasterRegion.HardEdged(buffer);
			g.CompositingMode = CompositingMode.SourceCopy;
			if(region != null) g.SetClip(region, CombineMode.Replace);
			g.DrawImage(recolored, 0, 0, recolored.Width, recolored.Height);
			g.Dispose();
			recolored.Dispose();
		}
	}
}
