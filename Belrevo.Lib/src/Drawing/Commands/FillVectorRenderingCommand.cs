using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Belrevo.Lib.Drawing.Commands
{
    /// <summary>
    /// Holds the brush of a vector fill, read through Brush. It sets no clip and has no Render
    /// override, and Dispose is not overridden, so the brush is not released here.
    /// </summary>
    public class FillVectorRenderingCommand : AbstractRenderingCommand
    {
        BelrevoBrush brush;

        public FillVectorRenderingCommand(BelrevoBrush brush)
        {
            this.brush = brush;
        }

        public override bool HasClipRegion
        {
            get { return false; }
        }

        public override bool IsExclusionClip
        {
            get { return false; }
        }

        public override Region GenerateClip()
        {
            return null;
        }

        public BelrevoBrush Brush
        {
            get { return this.brush; }
        }
    }
}
