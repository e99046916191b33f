using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belrevo.Lib.Utilities {
	/// <summary>
	/// This class has all the common resizing
	/// utility methods
	/// </summary>
	public class ResizeUtility {
		public ResizeUtility() {

		}

		/// <summary>
		/// resizes an image
		/// </summary>
		/// <param name="image">the image which needs to be resized</param>
		/// <param name="width">the new width</param>
		/// <param name="height">the new height</param>
		/// <returns>the newly resized image</returns>
		public static Bitmap Resize(Bitmap image, int width, int height) {
			// Stretches the whole image to exactly width by height without keeping the aspect
			// ratio.
			Bitmap destinationImage = new Bitmap(width, height);
			Graphics graphicsHandle = Graphics.FromImage(destinationImage);
			Rectangle srcRect = new Rectangle(0, 0, image.Width, image.Height);
			Rectangle destRect = new Rectangle(0, 0, width, height);
			graphicsHandle.DrawImage(
				image,
				destRect,
				srcRect,
				System.Drawing.GraphicsUnit.Pixel);
			graphicsHandle.Dispose();
			return destinationImage;
		}

		/// <summary>
		///  this function will scale an image and maintain
		///  its aspect ratio
		/// </summary>
		/// <param name="image">the source image</param>
		/// <param name="maxWidth">the maximum possible width of hte image</param>
		/// <param name="maxHeight">the maximum possible height of the image</param>
		/// <returns>a bitmap which was scaled with the constraints</returns>
		public static Bitmap ScaleImage(Bitmap image, int maxWidth, int maxHeight) {
			Bitmap scaledImage = null;

			//check for resizing
			if(image.Width > maxWidth || image.Height > maxHeight) {
				//get the aspect ratio
				double aspectRatio = (double)image.Width/(double)image.Height;

				//initial resize calcs
				double widthResize = (double)image.Width/(double)maxWidth;
				double heightResize = (double)image.Height/(double)maxHeight;

				double newWidth = 0;
				double newHeight = 0;

				if(widthResize > heightResize) {
					newWidth = image.Width/widthResize;
					newHeight = image.Height/widthResize;
				}
				else {
					newWidth = image.Width/heightResize;
					newHeight = image.Height/heightResize;
				}

				// A very thin image keeps one pixel on its short side; new Bitmap throws for 0.
				newWidth = Math.Max(newWidth, 1);
				newHeight = Math.Max(newHeight, 1);
				scaledImage = new Bitmap((int)newWidth, (int)newHeight);
				Graphics graph = Graphics.FromImage(scaledImage);

				graph.DrawImage(image, 0, 0, (float)newWidth, (float)newHeight);
				graph.Dispose();
			}

				//no resize necc
			else {
				scaledImage = new Bitmap(image.Width, image.Height);
				Graphics graph = Graphics.FromImage(scaledImage);
				graph.DrawImage(image, 0, 0, image.Width, image.Height);
				graph.Dispose();
			}

			return scaledImage;

		} // end ScaleImage

		public static Bitmap FitImage(Bitmap image, int targetWidth, int targetHeight) {
			return FitImage(image, targetWidth, targetHeight, true);
		}

		/// <summary>
		/// Unlike ScaleImage this also enlarges, so the larger side fills the target; 50x25 into
		/// 100x100 gives 100x50. smooth sets SmoothingMode, which does not control image
		/// resampling.
		/// </summary>
		public static Bitmap FitImage(Bitmap image, int targetWidth, int targetHeight, bool smooth) {
			Bitmap scaledImage = null;

			//initial resize calcs
			double widthResize = (double)image.Width/(double)targetWidth;
			double heightResize = (double)image.Height/(double)targetHeight;

			double newWidth = 0;
			double newHeight = 0;

			if(widthResize > heightResize) {
				newWidth = image.Width/widthResize;
				newHeight = image.Height/widthResize;
			}
			else {
				newWidth = image.Width/heightResize;
				newHeight = image.Height/heightResize;
			}

			// A very thin image keeps one pixel on its short side; new Bitmap throws for 0.
			newWidth = Math.Max(newWidth, 1);
			newHeight = Math.Max(newHeight, 1);
			scaledImage = new Bitmap((int)newWidth, (int)newHeight);
			Graphics graph = Graphics.FromImage(scaledImage);

			if(smooth)
				graph.SmoothingMode = SmoothingMode.AntiAlias;
			else
				graph.SmoothingMode = SmoothingMode.None;

			graph.DrawImage(image, 0, 0, (float)newWidth, (float)newHeight);
			graph.Dispose();

			return scaledImage;

		}


		/// <summary>
		/// this function creates a new image object cut off to the specified dimensions
		/// </summary>
		/// <param name="source">the source image which needs to be cut</param>
		/// <param name="cutRectangle">the rectangle containing the space to be copied</param>
		/// <returns>a new bitmap with the specified dimensions</returns>
		public static Bitmap CutImage(Bitmap source, Rectangle cutRectangle) {
			// Copies cutRectangle at a 1:1 scale; any part outside source comes out transparent.
			Bitmap destinationImage = new Bitmap(cutRectangle.Width, cutRectangle.Height);
			Graphics graph = Graphics.FromImage(destinationImage);
			graph.DrawImage(source, new Rectangle(0, 0, destinationImage.Width, destinationImage.Height), cutRectangle, GraphicsUnit.Pixel);
			graph.Dispose();
			return destinationImage;
		} // end CutImage

	}
}
