/*
 * A flood fill replayed onto a layer bitmap with either a colour or a material, limited by
 * boundingRect and, when given, boundingRegion. It sets no clip, and it owns boundingRegion, which
 * Dispose releases.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing.Commands
{
    public class FillRasterRenderingCommand : AbstractRenderingCommand
    {
        private MaterialItem material;
        private Color fillColor;
        private Point fillPt;
        private Rectangle boundingRect;
        private Region boundingRegion;
        /// <summary>
        /// True only through the material constructor; it picks which of material and fillColor
        /// Render uses.
        /// </summary>
        private bool useMaterial = false;

        public FillRasterRenderingCommand(Color fillColor, Point fillPt, Rectangle boundingRect, Region boundingRegion)
        {
            this.fillColor = fillColor;
            this.fillPt = fillPt;
            this.boundingRect = boundingRect;
            this.boundingRegion = boundingRegion;
        }

        public FillRasterRenderingCommand(MaterialItem material, Point fillPt, Rectangle boundingRect, Region boundingRegion)
        {
            this.material = material;
            this.fillPt = fillPt;
            this.boundingRect = boundingRect;
            this.boundingRegion = boundingRegion;
            this.useMaterial = true;
        }

        /// <summary>
        /// The region may be null, so the check keeps Dispose from throwing.
        /// </summary>
        public override void Dispose()
        {
            if (boundingRegion != null)
                boundingRegion.Dispose();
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

        /// <summary>
        /// Picks one of four BitmapFiller.FloodFill calls by region presence and fill kind. The
        /// unbraced nesting binds each inner else to its inner if and the last else to the outer
        /// if, so adding a line without braces changes which branch runs.
        /// </summary>
        public override void Render(Bitmap buffer)
        {
            base.Render(buffer);

            if ( boundingRegion == null)
                if (!useMaterial)
                    BitmapFiller.FloodFill(buffer, fillPt, fillColor, boundingRect);
                else
                    BitmapFiller.FloodFill(buffer, fillPt, material, boundingRect);
            else
                if (!useMaterial)
                    BitmapFiller.FloodFill(buffer, fillPt, fillColor, boundingRect, boundingRegion);
                else
                    BitmapFiller.FloodFill(buffer, fillPt, material, boundingRect, boundingRegion);

        }
    }
}
