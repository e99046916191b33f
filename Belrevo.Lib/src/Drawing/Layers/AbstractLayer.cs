using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Belrevo.Lib.Drawing.Commands;

namespace Belrevo.Lib.Drawing.Layers
{
	/// <summary>
	/// A layer of a document: a canvas of the document's size and the rendering commands that
	/// drew it, kept in order so the canvas can be rebuilt from them.
	/// </summary>
	public abstract class AbstractLayer
	{
		protected string name;
		/// <summary>
		/// 1-based position in the document's layer list, kept up to date by the list.
		/// </summary>
		protected int order;
		protected bool visible = true;
		protected int width;
		protected int height;
		protected Bitmap canvas;
		protected Graphics localBuffer;
		protected RenderingCommandCollection commands = new RenderingCommandCollection();
		protected Region currentClipRegion = new Region();
		/// <summary>
		/// The size the layer had when its first command was added; a rebuild replays the commands
		/// from this size.
		/// </summary>
		protected Size startSize;

		#region Constructors
		protected AbstractLayer()
		{
		}

		protected AbstractLayer(int width, int height, string name) : this(width, height, name, 0)
		{
		}

		protected AbstractLayer(int width, int height, string name, int order) : this(width, height, name, order, true)
		{
		}

		protected AbstractLayer(int width, int height, string name, int order, bool visible)
		{
			this.width = width;
			this.height = height;
			this.name = name;
			this.order = order;
			this.visible = visible;
			SetupBuffersAndDevices();
		}

		/// <summary>
		/// The starting image becomes the layer's first command, so a rebuild draws it again. The
		/// layer owns the bitmap from then on.
		/// </summary>
		protected AbstractLayer(int width, int height, string name, int order, bool visible, Point startingCanvasLocation, Bitmap startingCanvas) : this(width, height, name, order, visible)
		{
			AddRenderingCommand(new ImageRenderingCommand(startingCanvas, startingCanvasLocation));
		}
		#endregion

		#region Properties
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public int Order
		{
			get { return order; }
			set { order = value; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public Bitmap Canvas
		{
			get { return canvas; }
		}

		public RenderingCommandCollection Commands
		{
			get { return commands; }
		}
		#endregion

		public virtual void Dispose()
		{
			if(localBuffer != null) localBuffer.Dispose();
			if(canvas != null) canvas.Dispose();
			currentClipRegion.Dispose();
			for(int i = 0; i < commands.Count; i++)
				commands[i].Dispose();
		}

		public abstract string ToXmlSubString(string imageStoreName);

		/// <summary>
		/// Records the command on this layer; subclasses then apply it.
		/// </summary>
		public virtual void AddRenderingCommand(AbstractRenderingCommand cmd)
		{
			if(commands.Count == 0) startSize = new Size(width, height);
			commands.Add(cmd);
			cmd.Parent = this;
		}

		/// <summary>
		/// Draws a command onto the canvas without recording it, as a preview of work in progress.
		/// </summary>
		public virtual void Render(AbstractRenderingCommand cmd)
		{
			cmd.Render(localBuffer);
		}

		public abstract void RebuildFromCommands(int newWidth, int newHeight);

		public abstract void RebuildFromCommands();

		/// <summary>
		/// Makes a new transparent canvas of the layer's width and height, with a hard-edged
		/// drawing surface on it.
		/// </summary>
		protected void SetupBuffersAndDevices()
		{
			if(localBuffer != null) localBuffer.Dispose();
			if(canvas != null) canvas.Dispose();

			canvas = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			localBuffer = Graphics.FromImage(canvas);
			localBuffer.Clear(Color.Transparent);
			localBuffer.PixelOffsetMode = PixelOffsetMode.None;
			localBuffer.SmoothingMode = SmoothingMode.None;
			localBuffer.InterpolationMode = InterpolationMode.NearestNeighbor;
		}

		/// <summary>
		/// Remakes the canvas at the layer's width and height and draws newCanvas on it at offset;
		/// newCanvas is disposed.
		/// </summary>
		protected void ClipCanvas(Point offset, Bitmap newCanvas)
		{
			SetupBuffersAndDevices();
			localBuffer.DrawImage(newCanvas, offset.X, offset.Y, newCanvas.Width, newCanvas.Height);
			newCanvas.Dispose();
		}
	}
}
