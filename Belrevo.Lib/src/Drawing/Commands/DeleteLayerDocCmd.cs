/*
 * Holds the deleted layer for later reading. Parent is always null and Kill leaves the layer
 * alone.
 */
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Drawing.Commands
{
    public class DeleteLayerDocCmd : IDocCmd
    {
        private AbstractLayer layer;

        public DeleteLayerDocCmd(AbstractLayer layer)
        {
            this.layer = layer;
        }

        public AbstractLayer Layer
        {
            get { return layer; }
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
