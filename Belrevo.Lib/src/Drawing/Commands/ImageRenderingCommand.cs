using System.Drawing;

namespace Belrevo.Lib.Drawing.Commands {

	/// <summary>
	/// Represents an image rendering command (for presentation layer)
	/// </summary>
	public class ImageRenderingCommand : AbstractRenderingCommand {

		private Point location;
		private Bitmap image;
		
		/// <summary>
		/// Draws the given image at the given location
		/// </summary>
		public ImageRenderingCommand(Bitmap image, Point location) {
			this.image = image;
			this.location = location;
		}

		public override void Dispose() {
			// This command owns the bitmap it was given and disposes it with itself.
			image.Dispose();
		}

		public override bool HasClipRegion => true;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip() {
			// The clip covers exactly the drawn rectangle, e.g. a 20x10 image at (5,5) gives
			// (5,5)-(25,15).
			return new Region(new Rectangle(location, image.Size));
		}

		public override void Render(Graphics g) {
			base.Render(g);
			g.DrawImage(image, location);
		}
	}
}
