/*
 * Turns a colour bitmap into a two-colour stencil image and keeps the settings of a stencil
 * document. SingleColorImage converts the source to greyscale, blurs it with a two-pass kernel,
 * builds a local average of the blurred data, then paints each output pixel in the foreground or
 * background colour by comparing the blurred value with that average. ApplyBlur runs
 * ApplyEdgeFilter after it, and RefreshOutputImage must follow either one before OutputImage shows
 * the change. StencilObject holds per-document step state and working bitmaps, and writes four
 * settings to and reads them from a small MEOP XML string.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using Belrevo.Lib.Utilities;


namespace Belrevo.Lib.DataObjects
{
	public class SingleColorImage
	{
		private Color   foregroundColor  = new Color();
		private Color   backgroundColor  = new Color();
		private UnsafeBitmap srcImage    = null;
		private UnsafeBitmap outputImage = null;

		/// <summary>
		/// threshold shifts the cutoff in RefreshOutputImage, blurFactor sets the kernel width in
		/// ApplyBlur and edgeSize goes to the sample average in ApplyEdgeFilter.
		/// </summary>
		private int threshold    = 0;
		private int blurFactor   = 1;
		private int edgeSize     = 1;

		private int [,] greyScaleImageData    = null;   // original bitmap converted to 8 bit greyscaled data array
		private int [,] workGreyScaleImageData= null;   // work area bitmap converted to 8 bit greyscaled data array
		private int [,] blurGreyScaleImageData= null;   // blurred greyscaled data array
		private int [,] avgGreyScaleImageData = null;   // sample averaged greyscaled data array
		private bool negative = false;

		/// <summary>
		/// Copies the source into 32-bit ARGB, then fills the grey, blurred and averaged data and
		/// paints the output once, so a new object is ready to show. LoadImageData must run before
		/// RefreshOutputImage, because it allocates the arrays that RefreshOutputImage reads.
		/// </summary>
		public SingleColorImage(Bitmap srcImage, Color foregroundColor, Color backgroundColor, 
			bool negative, int threshold, int blurFactor, int edgeSize)
		{
			this.threshold  = threshold;
			this.blurFactor = blurFactor;
			this.edgeSize  = edgeSize;
			this.srcImage = new UnsafeBitmap(srcImage);
			this.outputImage = new UnsafeBitmap(new Bitmap(srcImage.Width, srcImage.Height));
			this.foregroundColor = foregroundColor;
			this.backgroundColor = backgroundColor;
			this.negative = negative;
			LoadImageData();
            RefreshOutputImage();
        }

        /// <summary>
        /// Setting Negative, EdgeSize, Blur or Threshold only stores the value; blur and edge size
        /// take effect through ApplyBlur or ApplyEdgeFilter, and none shows until
        /// RefreshOutputImage runs.
        /// </summary>
        public bool Negative
        {
            get { return this.negative; }
            set { this.negative = value; }
        }

        public int EdgeSize
        {
            get { return this.edgeSize; } 
            set { this.edgeSize = value; }
        }

        public int Blur
        {
            get { return this.blurFactor; }
            set { this.blurFactor = value; }
        }

        public int Threshold
        {
            get { return this.threshold; }
            set { this.threshold = value; }
        }

        public Bitmap SrcImage
        {
            get { return this.srcImage.Bitmap; }
        }

        public Bitmap OutputImage
        {
            get { return this.outputImage.Bitmap; }
        }

        public int Width
        {
            get { return this.srcImage.Bitmap.Width; }
        }

        public int Height
        {
            get { return this.srcImage.Bitmap.Height; }
        }

        
        /// <summary>
        /// Reads only the blurred and averaged arrays, so the output reflects the last ApplyBlur or
        /// ApplyEdgeFilter call plus the current threshold and negative settings.
        /// </summary>
        public unsafe void RefreshOutputImage()
        {
            // Swap colors if negative is checked.
            Color fColor, bColor;
            if (!negative)
            {
                fColor = foregroundColor;
                bColor = backgroundColor;
            }
            else // We have negative image, swap colors.
            {
                fColor = backgroundColor;
                bColor = foregroundColor;
            }


            outputImage.LockBitmap();
            for (int y = 0; y < Height; y++)
            {
                // Takes the row start once, then steps the pointer one pixel at a time through the
                // locked 32-bit row.
                PixelData* row = outputImage.PixelAt(0, y);
                for (int x = 0; x < Width; x++)
                {
                    // Foreground when the blurred value is at least average minus threshold plus
                    // 50. Example: with average 120 and threshold 50 the cutoff is 120, so 119
                    // gets the background and 120 the foreground; threshold 70 lowers the cutoff
                    // to 100.
                    int bit = (blurGreyScaleImageData[x, y] < avgGreyScaleImageData[x, y] - threshold + 50)?0:1;
                    if (bit != 0)
                    {
                        row->red    = fColor.R;
                        row->green  = fColor.G;
                        row->blue   = fColor.B;
                        row->alpha  = 255;
                    }
                    else
                    {
                        row->red    = bColor.R;
                        row->green  = bColor.G;
                        row->blue   = bColor.B;
                        row->alpha  = 255;
                    }
                    row++;
                }
            }
            outputImage.UnlockBitmap();
        }

        /// <summary>
        /// The horizontal pass writes a temporary array and the vertical pass reads it into
        /// blurGreyScaleImageData; the average is then rebuilt from the new blur.
        /// </summary>
        public void ApplyBlur(int blurFactor)
        {
            this.blurFactor = blurFactor;
            // Indices run from kernelSize down to 0, so kernelSize must stay below 30, that is |10
            // - blurFactor| at most 14.
            int [] weights = new int[30];
            int [,] blurGrayTempData = new int [Width, Height];

            // The kernel widens as blurFactor moves away from 10: 10 gives 1, 5 gives 11 and 0
            // gives 21.
            int kernelSize  = (Math.Abs((10 - this.blurFactor)) * 2) + 1;
            int weightTotal = 0;
            int offset      = 0;
            int sum         = 0;
            int weightIdx   = 0;
            int lowOffset   = 0;
            int highOffset  = 0;
            
            // A parabola peaking at index kernelSize/2, all of it summed into weightTotal. With
            // kernelSize 11, indices 0 to 6 hold 6, 15, 22, 27, 30, 31, 30.
            for (weightIdx = kernelSize; weightIdx >= 0; weightIdx--)
            {
                weights[weightIdx] = ((kernelSize * kernelSize) / 4) - (Math.Abs((weightIdx - (kernelSize / 2))) * Math.Abs((weightIdx - (kernelSize / 2)))) + 1;
                weightTotal += weights[weightIdx];
            }
            
            // Horizontal pass
            for (int y = (Height - 1); y >= 0; y--)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Offsets run from kernelSize/2 down to 0, adding the pixels that far right
                    // and left times weights[weightIdx], so the outermost pair gets weights[0].
                    offset = kernelSize / 2;
                    sum    = weightIdx = 0;
                    while (offset >= 0)
                    {
                        // Past the left edge the sample falls back to the pixel itself; past the
                        // right edge the offset becomes x - (Width - 1), which reaches back inside
                        // the row, at most to column 0 in a row shorter than the kernel. Example:
                        // Width 100, x 98 and offset 3 give column 97.
                        lowOffset  = ((x - offset) < 0) ? 0 : offset;
                        highOffset = (offset + x) >= Width ? Math.Max(x - (Width - 1), -x) : offset;
                        sum += (greyScaleImageData[x + highOffset, y] + greyScaleImageData[x - lowOffset, y]) * weights[weightIdx];
                        offset--;
                        weightIdx++;
                    }
                    // weightIdx is now kernelSize/2 + 1, so the centre also gets that weight on
                    // top of its two offset-0 terms; integer division truncates.
                    blurGrayTempData[x, y] = (sum + (greyScaleImageData[x, y] * weights[weightIdx])) / weightTotal;
                }
            }
            
            // Vertical pass
            for (int y = (Height - 1); y >= 0; y--)
            {
                for (int x = 0; x < Width; x++)
                {
                    offset = kernelSize / 2;
                    sum    = weightIdx = 0;
                    while (offset >= 0)
                    {
                        // Same edge rule as the horizontal pass, on rows: above the top the pixel
                        // itself is used, below the bottom the sample reaches back up.
                        lowOffset  = ((y - offset) < 0) ? 0 : offset;
                        highOffset = (offset + y) >= Height ? Math.Max(y - (Height - 1), -y) : offset;
                        sum += (blurGrayTempData[x, y + highOffset] + blurGrayTempData[x, y - lowOffset]) * weights[weightIdx];
                        offset--;
                        weightIdx++;
                    }
                    blurGreyScaleImageData[x, y] = (sum + (blurGrayTempData[x, y] * weights[weightIdx])) / weightTotal;
                }
            }
            // The average depends on the blur, so it is rebuilt here.
            ApplyEdgeFilter(edgeSize);
        }


        public void ApplyEdgeFilter(int edgeSize)
        {
            this.edgeSize = edgeSize;
            ImageFilters.RunOptimizedSampleAverage(srcImage.Bitmap.Width, srcImage.Bitmap.Height, blurGreyScaleImageData, avgGreyScaleImageData, this.edgeSize);
        }


        private void LoadImageData()
        {
            int[] levels = new int[256];
            // Convert original image to 8Bits.
            greyScaleImageData = null;
            greyScaleImageData = ImageFilters.GetGreyScaleImageData(srcImage, levels);
            

            // Take snapshot of original for WorkArea
            workGreyScaleImageData  = new int [srcImage.Bitmap.Width, srcImage.Bitmap.Height];
            // Sized to the source so every [x, y] matches the output bitmap.
            blurGreyScaleImageData  = new int [srcImage.Bitmap.Width, srcImage.Bitmap.Height];
            avgGreyScaleImageData   = new int [srcImage.Bitmap.Width, srcImage.Bitmap.Height];
            
            // Must follow the allocations, since ApplyBlur and ApplyEdgeFilter write into these
            // arrays.
            ApplyBlur(blurFactor);
        }
    }

	/// <summary>
	/// Only CurrentStep, Threshold, Blur and ColorInversion pass through XML; Edge, images, flags,
	/// tool indices and SaveFilename are neither saved nor restored by it.
	/// </summary>
	public class StencilObject
	{
		//--------------------------------------
		// Members

		// Tool selection indices for the different stencil steps. We need to remember 
		// these per document because each document may be at different steps and we need 
		// to restore the tool dropdown.
		//
		private int step1ToolIdx		= 0;
		private int step2ToolIdx		= 0;
		private int step4ToolIdx		= 0;

		private int currentStep			= 0;
		private string saveFilename		= "";

		// Step 1 attributes
		private int threshold			= 50;
		/// <summary>
		/// These defaults stay unless XML overrides them; edge is never read from XML.
		/// </summary>
		private int blur				= 5;
		private int edge				= 25;
		private int colorInversion		= 0;

		// Working images.
		private Bitmap sourceImage		= null;
		private Bitmap step1Image		= null;
		private Bitmap step2Image		= null;
		private Bitmap step3Image		= null;
		private Bitmap step4Image		= null;

		bool refreshStep1				= true;
		bool refreshStep2				= true;
		bool refreshStep3				= true;
		bool refreshStep4				= true;


		//--------------------------------------
		// Constructor/Destructor

		public StencilObject()
		{
		}

		/// <summary>
		/// A missing element makes the indexer return null and the access throw; non-numeric text
		/// makes int.Parse throw.
		/// </summary>
		public StencilObject(string xml)
		{
			XmlDocument xmldoc = new XmlDocument();
			// With no resolver, LoadXml fetches nothing external that the text references.
			xmldoc.XmlResolver = null;
			xmldoc.LoadXml(xml);
			currentStep    = int.Parse(xmldoc["MEOP"]["Step"].InnerText);
			threshold      = int.Parse(xmldoc["MEOP"]["Threshold"].InnerText);
			blur           = int.Parse(xmldoc["MEOP"]["Blur"].InnerText);
			colorInversion = int.Parse(xmldoc["MEOP"]["ColorInversion"].InnerText);
		}

		/// <summary>
		/// Each clone is a separate bitmap, so edits to step1Image leave sourceImage and the
		/// caller's bitmap unchanged.
		/// </summary>
		public StencilObject(Bitmap sourceImage)
		{
			this.sourceImage = (Bitmap)sourceImage.Clone();
			this.step1Image  = (Bitmap)this.sourceImage.Clone();
		}


		public StencilObject(string path, string description)
		{
			// Under GDI+ the file stays open while the image lives.
			this.sourceImage  = (Bitmap)Bitmap.FromFile(path);
			// For example "Rose" gives "Rose.me2"; a null description gives ".me2".
			this.saveFilename = "" + description + ".me2";
			this.step1Image   = (Bitmap)this.sourceImage.Clone();
		}


		/// <summary>
		/// Fields are assigned in order, so if a later element fails to parse, the earlier ones are
		/// already changed.
		/// </summary>
		public void UseXml(string xml)
		{
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			xmldoc.LoadXml(xml);
			currentStep			= int.Parse(xmldoc["MEOP"]["Step"].InnerText);
			threshold			= int.Parse(xmldoc["MEOP"]["Threshold"].InnerText);
			blur				= int.Parse(xmldoc["MEOP"]["Blur"].InnerText);
			colorInversion		= int.Parse(xmldoc["MEOP"]["ColorInversion"].InnerText);
		}


		//--------------------------------------
		// Accessors

		public bool RefreshStep1
		{
			get { return refreshStep1; }
			set { refreshStep1 = value; }
		}

		public bool RefreshStep2
		{
			get { return refreshStep2; }
			set { refreshStep2 = value; }
		}

		public bool RefreshStep3
		{
			get { return refreshStep3; }
			set { refreshStep3 = value; }
		}

		public bool RefreshStep4
		{
			get { return refreshStep4; }
			set { refreshStep4 = value; }
		}


		public int Step1ToolIndex
		{
			get { return step1ToolIdx; }
			set { step1ToolIdx = value; }
		}

		public int Step2ToolIndex
		{
			get { return step2ToolIdx; }
			set { step2ToolIdx = value; }
		}

		public int Step4ToolIndex
		{
			get { return step4ToolIdx; }
			set { step4ToolIdx = value; }
		}


		public Bitmap SourceImage
		{
			get { return sourceImage; }
			set { sourceImage = value; }
		}

		public Bitmap Step1Image
		{
			get { return step1Image; }
			set { step1Image = value; }
		}

		public Bitmap Step2Image
		{
			get { return step2Image; }
			set { step2Image = value; }
		}

		public Bitmap Step3Image
		{
			get { return step3Image; }
			set { step3Image = value; }
		}

		public Bitmap Step4Image
		{
			get { return step4Image; }
			set { step4Image = value; }
		}

		public string SaveFilename
		{
			get { return saveFilename; }
			set { saveFilename = value; }
		}

		public int ColorInversion
		{
			get { return colorInversion; }
			set { colorInversion = value; }
		}

		public int Threshold
		{
			get { return threshold; }
			set { threshold = value; }
		}

		public int Blur
		{
			get { return blur; }
			set { blur = value; }
		}

		public int Edge
		{
			get { return edge; }
			set { edge = value; }
		}

		public int CurrentStep
		{
			get { return currentStep; }
			set { currentStep = value; }
		}
		
		
		/// <summary>
		/// Element names match those both XML readers look up, so the values round-trip.
		/// </summary>
		public string ToXmlString()
		{
			string str;

			str = 
				"<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n" +
				"<MEOP version=\"2\">\r\n" +
				"\t<Step>"				+ currentStep + "</Step>\r\n" +
				"\t<Threshold>"		+ threshold.ToString() + "</Threshold>\r\n" +
				"\t<Blur>"				+ blur.ToString() + "</Blur>\r\n" +
				"\t<ColorInversion>"	+ colorInversion.ToString()  + "</ColorInversion>\r\n" +
				"</MEOP>\r\n\t\t\t"
				;

			return str;
		}

	}	// end StencilObject
}
