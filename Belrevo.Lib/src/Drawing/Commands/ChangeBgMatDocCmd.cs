/*
 * Holds the material passed in as the previous one, read back through PrevMaterial. Parent always
 * returns null and ignores sets; Kill does nothing.
 */
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing.Commands
{
    public class ChangeBgMatDocCmd : IDocCmd
    {
        private MaterialItem prevMaterial;

        public ChangeBgMatDocCmd(MaterialItem prevMaterial)
        {
            this.prevMaterial = prevMaterial;
        }

        public MaterialItem PrevMaterial
        {
            get { return prevMaterial; }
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
