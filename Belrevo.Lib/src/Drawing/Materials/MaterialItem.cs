using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Belrevo.Lib.Drawing.Materials
{
	/// <summary>
	/// A material: a texture image named after its file. Variants of a material (turned 90
	/// degrees and/or stretched to the canvas) are separate items whose Id is built by BuildTestId
	/// from the name and the two flags; BaseId is the Id of the plain material they were made
	/// from.
	/// </summary>
	public class MaterialItem
	{
		private string name;
		private bool rotated;
		private bool stretched;
		private Bitmap img;
		private Bitmap thumbImg;

		// The image a stretched variant is scaled from, kept so it can be scaled again when the
		// canvas size changes.
		private Bitmap sourceImg;

		// Pixels of img while locked, in the 32bpp ARGB layout (bytes B, G, R, A).
		private int[] lockedPixels;

		/// <summary>
		/// Loads the material from an image file; a file that is not an image throws.
		/// </summary>
		public MaterialItem(string fileName)
		{
			using(FileStream file = File.OpenRead(fileName))
			using(Image fileImg = Image.FromStream(file))
				img = ToArgb(fileImg, fileImg.Width, fileImg.Height);
			name = Path.GetFileNameWithoutExtension(fileName);
		}

		/// <summary>
		/// A material whose image is already made, such as one read back from a stencil file.
		/// </summary>
		public MaterialItem(string name, Bitmap img, bool rotated, bool stretched)
		{
			this.name = name;
			this.img = ToArgb(img, img.Width, img.Height);
			this.rotated = rotated;
			this.stretched = stretched;
			if(stretched) sourceImg = (Bitmap)this.img.Clone();
		}

		public static string BuildTestId(string name, bool rotated, bool stretched)
		{
			return name + (rotated ? "_rotated" : "") + (stretched ? "_stretched" : "");
		}

		#region Properties
		public string Id
		{
			get { return BuildTestId(name, rotated, stretched); }
		}

		public string BaseId
		{
			get { return BuildTestId(name, false, false); }
		}

		public string Name
		{
			get { return name; }
		}

		public bool Stretched
		{
			get { return stretched; }
		}

		public bool Rotated
		{
			get { return rotated; }
		}

		public Image Img
		{
			get { return img; }
		}

		public Image ThumbImg
		{
			get
			{
				if(thumbImg == null) thumbImg = ToArgb(img, 16, 16);
				return thumbImg;
			}
		}
		#endregion

		/// <summary>
		/// A tiled variant of this material, turned 90 degrees when rotate90 is set.
		/// </summary>
		public MaterialItem Copy(bool rotate90)
		{
			Bitmap b = (Bitmap)img.Clone();
			if(rotate90) b.RotateFlip(RotateFlipType.Rotate90FlipNone);
			MaterialItem copy = new MaterialItem(name, b, rotate90, false);
			b.Dispose();
			return copy;
		}

		/// <summary>
		/// A variant stretched over a canvas of the given size, turned 90 degrees first when
		/// rotate90 is set.
		/// </summary>
		public MaterialItem Copy(bool rotate90, int stretchWidth, int stretchHeight)
		{
			Bitmap b = (Bitmap)img.Clone();
			if(rotate90) b.RotateFlip(RotateFlipType.Rotate90FlipNone);
			MaterialItem copy = new MaterialItem(name, b, rotate90, false);
			copy.stretched = true;
			copy.sourceImg = b;
			copy.Restretch(stretchWidth, stretchHeight);
			return copy;
		}

		/// <summary>
		/// Scales a stretched variant again to a new canvas size; the image object is replaced, so
		/// brushes made from it need a Refresh. The old image is left to whoever still shows it.
		/// </summary>
		public void Restretch(int width, int height)
		{
			if(!stretched) return;
			img = ToArgb(sourceImg, width, height);
			thumbImg = null;
		}

		#region Pixel access
		/// <summary>
		/// Copies the pixels out so that GetPixelColor and GetPixelBGRA can read them; pair with
		/// Unlock.
		/// </summary>
		public void Lock()
		{
			Rectangle r = new Rectangle(0, 0, img.Width, img.Height);
			BitmapData data = img.LockBits(r, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			lockedPixels = new int[img.Width * img.Height];
			for(int y = 0; y < img.Height; y++)
				Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), lockedPixels, y * img.Width, img.Width);
			img.UnlockBits(data);
		}

		public void Unlock()
		{
			lockedPixels = null;
		}

		/// <summary>
		/// The material's colour at a canvas point; the texture repeats across the canvas.
		/// </summary>
		public Color GetPixelColor(int x, int y)
		{
			return Color.FromArgb(GetPixelBGRA(x, y));
		}

		public int GetPixelBGRA(int x, int y)
		{
			return lockedPixels[(y % img.Height) * img.Width + (x % img.Width)];
		}
		#endregion

		/// <summary>
		/// Draws an image into a new 32bpp ARGB bitmap of the given size, at the pixel size
		/// whatever the image's resolution. The edges are scaled from the image's own edge pixels,
		/// not blended with the transparency around it.
		/// </summary>
		private static Bitmap ToArgb(Image source, int width, int height)
		{
			Bitmap b = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(b);
			ImageAttributes edges = new ImageAttributes();
			edges.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
			g.DrawImage(source, new Rectangle(0, 0, width, height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, edges);
			edges.Dispose();
			g.Dispose();
			return b;
		}
	}
}
