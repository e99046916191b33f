using System;
using System.Drawing;
using System.Drawing.Imaging;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Drawing.Commands {

	/// <summary>
	/// Simpliest command that only flips, mirrors or rotates the image (and does no fancy rendering)
	/// </summary>
	public class FlipMirrorRasterRenderingCommand : AbstractRenderingCommand {

		private Region sourceRegion;
		private Region targetRegion;
		private ModifyActionType actionType;
		private double degrees;

		/// <summary>
		/// Flips a region and draws it in another (looping effect)
		/// </summary>
		public FlipMirrorRasterRenderingCommand(Region sourceRegion, Region targetRegion, ModifyActionType actionType) {
			this.sourceRegion = sourceRegion;
			this.targetRegion = targetRegion;
			this.actionType = actionType;
		}

		/// <summary>
		/// Rotates the image
		/// </summary>
		public FlipMirrorRasterRenderingCommand(double degrees) {
			this.degrees = degrees;
			this.actionType = ModifyActionType.ROTATE;
		}

		public override void Dispose() {
			if (sourceRegion != null) sourceRegion.Dispose();
			if (targetRegion != null) targetRegion.Dispose();
		}

		/// <summary>
		/// Rotation affects the whole picture, so only flip and mirror report a clip area.
		/// </summary>
		public override bool HasClipRegion => actionType != ModifyActionType.ROTATE;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip() {
			// Null for the rotate command, which never sets targetRegion.
			return targetRegion?.Clone();
		}

		public ModifyActionType ModifyActionType => actionType;
		public double Degrees => degrees;

		public override void Render(Bitmap buffer) {
			if (actionType == ModifyActionType.FLIP || actionType == ModifyActionType.MIRROR) {
				// Create a copy of the old image
				Bitmap oldBitmap = (Bitmap)buffer.Clone();
				// We delete the first region (set to transparent)
				Graphics g = Graphics.FromImage(buffer);
				// SourceCopy makes the transparent fill replace the pixels of sourceRegion instead of
				// blending over them, so the source area is truly cleared.
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				g.FillRegion(Brushes.Transparent, sourceRegion);
				// Blending is restored so later drawing onto the buffer composites normally.
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

				// Get the size of area (in which a clip should be created)
				RectangleF srcRect = sourceRegion.GetBounds(g);

				// Copy the size of the old area (which will be clipped)
				Bitmap newBitmap = new Bitmap((int)Math.Round(srcRect.Width), (int)Math.Round(srcRect.Height));

				// Create a graphics object on top of it
				Graphics bg = Graphics.FromImage(newBitmap);

				// Make the area transparent
				bg.Clear(Color.Transparent);

				// Clip the original image onto the sourceRegion
				Region clip = sourceRegion.Clone();
				// The clip is moved into the small bitmap's coordinates, whose origin is the
				// top-left of sourceRegion's bounds.
				clip.Translate(-srcRect.X, -srcRect.Y);

				// Clip the graphics object
				bg.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Intersect);
				// Reads from the copy taken before the clear; the buffer itself no longer holds
				// sourceRegion's pixels.
				bg.DrawImage(oldBitmap, 0, 0, srcRect, GraphicsUnit.Pixel);
				// libgdiplus does not turn a bitmap that a Graphics has drawn on, so a copy of it is
				// turned instead.
				Bitmap drawnBitmap = newBitmap;
				newBitmap = (Bitmap)drawnBitmap.Clone();

				// Need to do flip/mirror
				// Flip tutorial: http://www.codeproject.com/KB/GDI-plus/CsTranRotFlip2.aspx
				if (actionType == ModifyActionType.FLIP) {
					// FLIP turns the cut-out upside down (vertical axis), MIRROR below reverses it
					// left to right.
					newBitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
				} else if (actionType == ModifyActionType.MIRROR) {
					newBitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
				}

				// Draw the new image on top of the old
				g.SetClip(targetRegion, System.Drawing.Drawing2D.CombineMode.Intersect);
				// The flipped image is stretched to targetRegion's bounds, so a targetRegion of another size
				// scales the content.
				g.DrawImage(newBitmap, targetRegion.GetBounds(g));

				// Reset
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				g.ResetClip();

				// Memory cleanup
				oldBitmap.Dispose();
				newBitmap.Dispose();
				g.Dispose();
				bg.Dispose();
				drawnBitmap.Dispose();
				clip.Dispose();
			} else {
				// Integer halves: a 101 pixel wide picture turns around x = 50, not 50.5.
				int halfWidth = buffer.Width / 2;
				int halfHeight = buffer.Height / 2;

				// Create a copy of the old image
				Bitmap oldBitmap = (Bitmap)buffer.Clone();

				// Clear it (needed so it does not copy as the first drawimage)
				Graphics g = Graphics.FromImage(buffer);
				// Without clearing, corners left uncovered by the rotated image would keep the
				// unrotated pixels.
				g.Clear(Color.Transparent);
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				// Nearest neighbour and no smoothing keep rotated pixels hard-edged without
				// blended colours.
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

				// Rotate
				System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
				matrix.RotateAt((float)degrees, new PointF(halfWidth, halfHeight));
				g.Transform = matrix;

				// Clip the original image onto the graphics object
				g.DrawImage(oldBitmap, 0, 0, buffer.Width, buffer.Height);
				
				// Memory cleanup
				g.Dispose();
				g = null;
				oldBitmap.Dispose();
				oldBitmap = null;
				matrix.Dispose();
				matrix = null;
			}
		}
	}
}
