/*
 * Holds a raster layer and a vector layer, read back through two properties. Parent always returns
 * null and ignores sets, and Kill releases neither layer.
 */
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Drawing.Commands
{
    public class ConvertToRasterDocCmd : IDocCmd
    {
        RasterLayer rasterLayer;
        VectorLayer vectorLayer;

        public ConvertToRasterDocCmd(RasterLayer rasterLayer, VectorLayer vectorLayer)
        {
            this.rasterLayer = rasterLayer;
            this.vectorLayer = vectorLayer;
        }

        public RasterLayer RasterLayer
        {
            get { return rasterLayer; }
        }

        public VectorLayer VectorLayer
        {
            get { return vectorLayer; }
        }

        public AbstractLayer Parent
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public void Kill()
        {
        }
    }
}
