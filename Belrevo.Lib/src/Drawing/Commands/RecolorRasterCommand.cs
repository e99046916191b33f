using System.Drawing;
using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Recolours a whole raster layer with a colour or a material.
	/// </summary>
	public class RecolorRasterCommand : RasterRecolorCommand
	{
		public RecolorRasterCommand(Color color) : base(null, color)
		{
		}

		public RecolorRasterCommand(MaterialItem material) : base(null, material)
		{
		}
	}
}
