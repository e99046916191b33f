/*
 * Base for commands a layer replays: every Render overload and Dispose does nothing unless
 * overridden, so subclasses override only what they use. HasClipRegion, IsExclusionClip and
 * GenerateClip describe a clip, and Kill simply calls Dispose.
 */
using System.Drawing;
using System.Drawing.Imaging;

using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Drawing.Commands
{
    public abstract class AbstractRenderingCommand : IDocCmd
    {
        private AbstractLayer parent = null;

        public AbstractRenderingCommand()
        {
        }
		public void Kill() 
			{ Dispose(); }
	  
		public virtual void Dispose()
			{ }

        public virtual AbstractLayer Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        
        public abstract bool HasClipRegion
        {
            get;
        }

        public abstract bool IsExclusionClip
        {
            get;
        }
    
		public virtual void RenderOutline(Graphics g)
			{ }
	 

		public virtual void Render(Graphics g)
			{ }


        public virtual void Render(Graphics g, Point pt)
			{ }

		public virtual void Render(Bitmap buffer)
			{ }

		public abstract Region GenerateClip();
	}
}
