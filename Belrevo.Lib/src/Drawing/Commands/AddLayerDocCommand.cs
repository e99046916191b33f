/*
 * Holds a layer and the layer given as previous, read back through two properties. Parent always
 * returns null and ignores sets, and Kill releases nothing, so both layers outlive this command.
 */
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Drawing.Commands
{
    public class AddLayerDocCommand : IDocCmd
    {
        private AbstractLayer layer;
        private AbstractLayer previousLayer;

        public AddLayerDocCommand(AbstractLayer layer, AbstractLayer previousLayer)
        {
            this.layer = layer;
            this.previousLayer = previousLayer;
        }

        public AbstractLayer Layer
        {
            get { return layer; }
        }

        public AbstractLayer PreviousLayer
        {
            get { return previousLayer; }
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
