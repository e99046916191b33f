#region Using directives

using System.Collections;
using System.Drawing;
using System.Drawing.Printing;

using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.DataObjects;

#endregion

namespace Belrevo.Lib.Drawing.Print
{
	public class PrintData
	{
		// Project Document
		private ProjectDocument doc;

		// Print & Page Info
		private System.Drawing.Printing.PrintDocument printDocument;
		private PrinterSettings printerSettings;
		private PageSettings pageSettings;
    
		// Watching Printing Process
		private bool stillPrinting;

		// Image & Material Watch
		private ArrayList printImages;
		private int printImageIdx;
		private Bitmap currentPrintImage;

		private Point currentOffset;

		// Get Last Print page count.
		private int lastPageCount;

		// Color Setting
		private int colorOption;
		private bool printBgMaterial;

		// Layer Setting
		private bool printMerged;

		// Page Setting
		private bool useMargins;
		private bool fitToPage;

		// Vector / Filling stuff
		private int outline;

		/// <summary>
		/// Print settings of a document; the print document prints the images Prepare makes.
		/// </summary>
		public PrintData(ProjectDocument doc)
		{
			this.doc = doc;
			printImages = new ArrayList();
			printDocument = new System.Drawing.Printing.PrintDocument();
			printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
		}

		#region Properties
		public int ColorOption
		{
			get { return colorOption; }
			set { colorOption = value; }
		}

		public bool PrintBgMaterial
		{
			get { return printBgMaterial; }
			set { printBgMaterial = value; }
		}

		public bool PrintMerged
		{
			get { return printMerged; }
			set { printMerged = value; }
		}

		public bool UseMargins
		{
			get { return useMargins; }
			set { useMargins = value; }
		}

		public bool FitToPage
		{
			get { return fitToPage; }
			set { fitToPage = value; }
		}

		public int LastPageCount
		{
			get{ return lastPageCount; } // Get Last Print page count.
		}

		#region PrintDialog Properties
		public System.Drawing.Printing.PrintDocument PrintDocument
		{
			get { return printDocument; }
			set { printDocument = value; }
		}

		public PrinterSettings PrinterSettings
		{
			get { return printerSettings; }
			set { printerSettings = value; }
		}

		public PageSettings PageSettings
		{
			get { return pageSettings; }
			set { pageSettings = value; }
		}
		#endregion

		#endregion

		#region Helper Functions
		/// <summary>
		/// Disposes and clears images from an earlier run that may not have printed, then builds
		/// the list for the current colour, layer and outline settings.
		/// </summary>
		public void Prepare()
		{
			// Clean up, in case the document wasn't printed.
			foreach(Bitmap bmp in printImages)
				bmp.Dispose();
			printImages.Clear();

			// Print parameters.
			if (printMerged) 
			{
				// Only outline 0 produces images; any other outline or colour option leaves the
				// list empty.
				if (colorOption == 0 && outline == 0) 
					printImages.Add(doc.BuildMergedImage(printBgMaterial));
				else if (colorOption == 1 && outline == 0) 
				{
					// Option 1 means greyscale: the merged image is converted in place before it
					// is queued.
					Bitmap b = doc.BuildMergedImage(printBgMaterial);

					PrintImageTools.MakeGreyscale(b);

					printImages.Add(b);
				}
			} 
			else 
			{
				// Not printing the Merged image, but the Layers themselves.
				if (colorOption == 0 && outline == 0) 
				{
					// Add all layer bitmaps to the printing array.
					Bitmap[] imgs = doc.BuildImageArray(printBgMaterial);
					for (int idx = 0; idx < imgs.Length; idx++)
						printImages.Add( imgs[idx] );
				} 
				else if (colorOption == 1 && outline == 0) 
				{
					// Add all layer bitmaps to the printing array in greyscale.
					foreach(Bitmap bmp in doc.BuildImageArray(printBgMaterial))
					{
						// Each layer bitmap is converted in place, so the queued bitmaps are the
						// greyscale ones.
						PrintImageTools.MakeGreyscale(bmp);
						printImages.Add(bmp);
					}
				}
			}
		}

		/// <summary>
		/// Prints the prepared images in order at their size (a stencil pixel is 1/96 inch), an
		/// image larger than the page going on over as many pages as it needs, left to right
		/// then top to bottom. With FitToPage each image is scaled to fit one page.
		/// </summary>
		private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			if (!stillPrinting)
			{
				stillPrinting = true;
				printImageIdx = 0;
				currentOffset = new Point(0, 0);
				lastPageCount = 0;
			}
			lastPageCount++;

			if (printImages.Count == 0)
			{
				e.HasMorePages = false;
				stillPrinting = false;
				return;
			}

			currentPrintImage = (Bitmap)printImages[printImageIdx];
			Rectangle area = useMargins ? e.MarginBounds : e.PageBounds;
			// Page units are hundredths of an inch.
			float scale = (float)(100.0 / MetricConverter.PixelsPerInch);
			bool imageDone = true;

			if (fitToPage)
			{
				scale = System.Math.Min((float)area.Width / currentPrintImage.Width, (float)area.Height / currentPrintImage.Height);
				e.Graphics.DrawImage(currentPrintImage, area.X, area.Y, currentPrintImage.Width * scale, currentPrintImage.Height * scale);
			}
			else
			{
				// The part of the image that fits on this page, in image pixels.
				int pageWidth = (int)(area.Width / scale);
				int pageHeight = (int)(area.Height / scale);
				Rectangle part = Rectangle.Intersect(new Rectangle(currentOffset, new Size(pageWidth, pageHeight)),
					new Rectangle(0, 0, currentPrintImage.Width, currentPrintImage.Height));
				e.Graphics.DrawImage(currentPrintImage, new RectangleF(area.X, area.Y, part.Width * scale, part.Height * scale), part, GraphicsUnit.Pixel);

				currentOffset.X += pageWidth;
				if (currentOffset.X >= currentPrintImage.Width)
				{
					currentOffset.X = 0;
					currentOffset.Y += pageHeight;
				}
				imageDone = currentOffset.Y >= currentPrintImage.Height;
			}

			if (imageDone)
			{
				printImageIdx++;
				currentOffset = new Point(0, 0);
			}

			e.HasMorePages = printImageIdx < printImages.Count;
			if (!e.HasMorePages) stillPrinting = false;
		}
		#endregion
	}
}
