/*
 * Records an offset and a new width and height, read through three properties. It sets no clip and
 * GenerateClip returns null. It keeps the base no-op Render overloads, so it draws nothing itself.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Belrevo.Lib.Drawing.Commands
{
    public class ChangeCanvasSizeCommand : AbstractRenderingCommand
    {
        private Point offset;
        private int newWidth;
        private int newHeight;
        
        public ChangeCanvasSizeCommand(Point offset, int newWidth, int newHeight)
        {
            this.offset = offset;
            this.newWidth = newWidth;
            this.newHeight = newHeight;
        }

        public Point Offset
        {
            get { return offset; }
        }
        
        public int NewWidth
        {
            get { return newWidth; }
        }

        public int NewHeight
        {
            get { return newHeight; }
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
    }
}
