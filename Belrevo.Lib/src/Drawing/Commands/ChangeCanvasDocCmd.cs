/*
 * Groups the size commands of one canvas change with the old width and height.
 */
using System.Collections.Generic;
using Belrevo.Lib.Drawing.Layers;

namespace Belrevo.Lib.Drawing.Commands
{
    public class ChangeCanvasDocCmd : IDocCmd
    {
        private RenderingCommandCollection canvasChangeCmds = new RenderingCommandCollection();
        private int oldWidth = 0;
        private int oldHeight = 0;

        public ChangeCanvasDocCmd(int oldWidth, int oldHeight)
        {
            this.oldWidth = oldWidth;
            this.oldHeight = oldHeight;
        }

        public void Add(ChangeCanvasSizeCommand cmd)
        {
            canvasChangeCmds.Add(cmd);
        }

        public int OldWidth
        {
            get { return oldWidth; }
        }
        
        public int OldHeight
        {
            get { return oldHeight; }
        }

        public AbstractLayer Parent
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// For each command: remove it from its layer's list first, so the rebuild at the old size
        /// replays without it, then dispose it. Every added command must have Parent set. The cast
        /// holds because Add accepts only this type.
        /// </summary>
        public void Kill()
        {
            for (int i = 0; i < canvasChangeCmds.Count; i++)
            {
                ChangeCanvasSizeCommand cmd = (ChangeCanvasSizeCommand)canvasChangeCmds[i];
                cmd.Parent.Commands.Remove(cmd);
                cmd.Parent.RebuildFromCommands(oldWidth, oldHeight);
                cmd.Dispose();
            }
        }
    }
}
