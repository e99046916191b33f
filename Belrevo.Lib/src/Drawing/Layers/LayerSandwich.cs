#region Using Directives

using System.Drawing;
using System.Drawing.Imaging;

using Belrevo.Lib.DataObjects;

#endregion

namespace Belrevo.Lib.Drawing.Layers
{
	/// <summary>
	/// A document split around the layer being edited: the visible layers below it merged into
	/// one image, the layer itself, and the visible layers above it merged into another. The view
	/// recomposes only these three while a drag is in progress.
	/// </summary>
	public class LayerSandwich
	{
		private Bitmap bottomBreadImage;
		private AbstractLayer cheese;
		private Bitmap topBreadImage;

		/// <summary>
		/// Merges the visible layers of doc below and above cheese. Hidden layers are left out, as
		/// the view leaves them out.
		/// </summary>
		public LayerSandwich(ProjectDocument doc, AbstractLayer cheese)
		{
			this.cheese = cheese;

			int cheeseIdx = doc.Layers.IndexOf(cheese);

			for(int i = 0; i < doc.Layers.Count; i++)
			{
				if(i == cheeseIdx || doc.Layers[i].Visible == false) continue;

				if(i < cheeseIdx)
					bottomBreadImage = AddToBread(bottomBreadImage, doc.Layers[i].Canvas, doc.Width, doc.Height);
				else
					topBreadImage = AddToBread(topBreadImage, doc.Layers[i].Canvas, doc.Width, doc.Height);
			}
		}

		#region Properties
		/// <summary>
		/// The visible layers below the edited one, or null when there are none.
		/// </summary>
		public Image BottomBreadImage
		{
			get { return bottomBreadImage; }
		}

		/// <summary>
		/// The layer being edited.
		/// </summary>
		public AbstractLayer Cheese
		{
			get { return cheese; }
		}

		/// <summary>
		/// The visible layers above the edited one, or null when there are none.
		/// </summary>
		public Image TopBreadImage
		{
			get { return topBreadImage; }
		}
		#endregion

		/// <summary>
		/// Frees the two merged images. The edited layer belongs to the document and is kept.
		/// </summary>
		public void Dispose()
		{
			if(bottomBreadImage != null) bottomBreadImage.Dispose();
			if(topBreadImage != null) topBreadImage.Dispose();
			bottomBreadImage = null;
			topBreadImage = null;
		}

		/// <summary>
		/// Draws a layer canvas over the bread, making a transparent bread of the document size
		/// first when there is none yet.
		/// </summary>
		private static Bitmap AddToBread(Bitmap bread, Bitmap canvas, int width, int height)
		{
			if(bread == null)
			{
				bread = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			}

			Graphics g = Graphics.FromImage(bread);
			g.DrawImage(canvas, 0, 0, width, height);
			g.Dispose();

			return bread;
		}
	}
}
