using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Belrevo.Lib.Drawing.Commands
{
    public class DeleteRegionRenderingCommand : AbstractRenderingCommand
    {
        private Region deleteRegion;

        public DeleteRegionRenderingCommand(Region deleteRegion)
        {
            this.deleteRegion = deleteRegion;
        }

        public override void Dispose()
        {
            deleteRegion.Dispose();
        }


        public override bool HasClipRegion
        {
            get { return true; }
        }

        public override bool IsExclusionClip
        {
            get { return true; }
        }

        public override Region GenerateClip()
        {
            // A copy, so the caller can dispose it while deleteRegion stays valid until Dispose.
            return deleteRegion.Clone();
        }

        public override void Render(Graphics g)
        {
            base.Render(g);
            // SourceCopy writes the transparent colour over the pixels; under SourceOver a
            // transparent fill would leave them unchanged. The mode is reset so later drawing
            // blends again. A brush of its own each time: under Mono the shared
            // Brushes.Transparent stops filling on a Graphics once it has filled a region made of
            // curves.
            g.CompositingMode = CompositingMode.SourceCopy;
            SolidBrush transparent = new SolidBrush(Color.Transparent);
            g.FillRegion(transparent, deleteRegion);
            transparent.Dispose();
            g.CompositingMode = CompositingMode.SourceOver;
        }
    }
}
