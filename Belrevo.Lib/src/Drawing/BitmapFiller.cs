/*
 * Fills connected areas of a bitmap and traces their outlines, working on raw 32-bit pixel memory
 * through pointers. The public FloodFill overloads copy part of the image into a scratch bitmap
 * and pass the copy to DoFloodFill with a solid colour or a MaterialItem. They then draw the
 * result back, optionally clipped to a Region. FindFillPath locks the bitmap and lets TestArea
 * mark the edge pixels of the area matching the seed colour; BuildPath then walks those edges into
 * one closed GraphicsPath figure. LinearFloodFill4 is a recursive scanline fill that writes pixels
 * and widens a shared bounds array, and SetFgColor recolours every non-transparent pixel in place.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.Drawing
{
    public partial class BitmapFiller
    {
        /// <summary>
        /// The private constructor keeps outside code from creating instances with new; the methods
        /// here are static.
        /// </summary>
        private BitmapFiller()
        {
        }

        /// <summary>
        /// The scratch bitmap has the rectangle's size. The image's top-left Width×Height pixels
        /// are drawn into it at the rectangle's location, unscaled. DoFloodFill runs on the copy
        /// with pt, so pt is taken in the copy's coordinates, and the whole copy is then drawn back
        /// onto the image at (0, 0).
        /// </summary>
        public static void FloodFill(Bitmap image, Point pt, Color c, Rectangle boundingRect)
        {
            Bitmap b = new Bitmap(boundingRect.Width, boundingRect.Height);
            Graphics g = Graphics.FromImage(b);
            g.DrawImage(image, boundingRect, 0, 0, boundingRect.Width, boundingRect.Height, GraphicsUnit.Pixel);
            DoFloodFill(b, pt, c);
            g.Dispose();
            g = Graphics.FromImage(image);
            g.DrawImage(b, 0, 0);
            g.Dispose();
            b.Dispose();
        }

        /// <summary>
        /// Region-limited fill. Outside the region the copy is first painted black when the image
        /// is white at pt and white otherwise, so the fill cannot run out of the region and back
        /// in, and only pixels inside the region are written back. A null region falls back to the
        /// rectangle-only overload.
        /// </summary>
        public static void FloodFill(Bitmap image, Point pt, Color c, Rectangle boundingRect, Region boundingRegion)
        {
            if (boundingRegion == null)
                FloodFill(image, pt, c, boundingRect);
            else
            {
                Bitmap b = new Bitmap(boundingRect.Width, boundingRect.Height);
                Graphics g = Graphics.FromImage(b);

                // Excluding the region from the default infinite clip leaves everything outside
                // the region as the clip area (libgdiplus cannot Xor a path into that clip).
                g.SetClip(boundingRegion, CombineMode.Exclude);
                // pt is read from the original image here but is applied to the copy by
                // DoFloodFill; GetPixel throws ArgumentOutOfRangeException when pt lies outside
                // the image.
                if (image.GetPixel(pt.X, pt.Y).ToArgb() == Color.White.ToArgb()) g.Clear(Color.Black);
                else g.Clear(Color.White);
                // The image is drawn inside the region only, so the outside keeps that colour.
                g.SetClip(boundingRegion, CombineMode.Replace);

                g.DrawImage(image, boundingRect, 0, 0, boundingRect.Width, boundingRect.Height, GraphicsUnit.Pixel);
                g.Dispose();

                DoFloodFill(b, pt, c);

                g = Graphics.FromImage(image);
                g.SetClip(boundingRegion, CombineMode.Intersect);
                g.DrawImage(b, 0, 0);
                g.Dispose();
                g = null;
                b.Dispose();
            }
        }

        /// <summary>
        /// Same copy, fill and draw-back sequence as the colour overload, with the MaterialItem
        /// handed to DoFloodFill in place of a colour.
        /// </summary>
        public static void FloodFill(Bitmap image, Point pt, MaterialItem material, Rectangle boundingRect)
        {
            Bitmap b = new Bitmap(boundingRect.Width, boundingRect.Height);
            Graphics g = Graphics.FromImage(b);
            g.DrawImage(image, boundingRect, 0, 0, boundingRect.Width, boundingRect.Height, GraphicsUnit.Pixel);

            DoFloodFill(b, pt, material);

            g.Dispose();
            g = Graphics.FromImage(image);
            g.DrawImage(b, 0, 0);
            g.Dispose();
            b.Dispose();
        }

        /// <summary>
        /// Material version of the region-limited fill: a null region goes to the rectangle-only
        /// material overload, and the surround colour is still chosen from whether the seed pixel
        /// is white.
        /// </summary>
        public static void FloodFill(Bitmap image, Point pt, MaterialItem material, Rectangle boundingRect, Region boundingRegion)
        {
            if (boundingRegion == null)
                FloodFill(image, pt, material, boundingRect);
            else
            {
                Bitmap b = new Bitmap(boundingRect.Width, boundingRect.Height);
                Graphics g = Graphics.FromImage(b);

                // Same outside-region preparation as the colour overload.
                g.SetClip(boundingRegion, CombineMode.Exclude);
                if (image.GetPixel(pt.X, pt.Y).ToArgb() == Color.White.ToArgb()) g.Clear(Color.Black);
                else g.Clear(Color.White);
                g.SetClip(boundingRegion, CombineMode.Replace);

                g.DrawImage(image, boundingRect, 0, 0, boundingRect.Width, boundingRect.Height, GraphicsUnit.Pixel);
                g.Dispose();

                DoFloodFill(b, pt, material);

                g = Graphics.FromImage(image);
                g.SetClip(boundingRegion, CombineMode.Intersect);
                g.DrawImage(b, 0, 0);
                g.Dispose();
                g = null;
                b.Dispose();
            }
        }

        /// <summary>
        /// Outlines the area that is 4-connected to pt and exactly matches pt's colour. Columns are
        /// scanned left to right, each top to bottom, so tracing starts at the leftmost marked edge
        /// pixel, topmost within its column. Only that one contour is traced and closed, and if
        /// nothing was marked the returned path is empty. pt must lie inside the image, and the
        /// bitmap is unlocked only after all pointer reads are done.
        /// </summary>
        public unsafe static GraphicsPath FindFillPath(Bitmap image, Point pt)
        {
            GraphicsPath path = new GraphicsPath();
            DataObjects.UnsafeBitmap bmp = new DataObjects.UnsafeBitmap(image);
            bmp.LockBitmap();
            // Both grids are indexed [x, y] with one entry per pixel.
            bool[,] edges = new bool[image.Width, image.Height];
            bool[,] testedArea = new bool[image.Width, image.Height];
            DataObjects.PixelData* p = bmp.PixelAt(pt.X, pt.Y);

            TestArea(bmp, pt, edges, testedArea, Color.FromArgb(p->alpha, p->red, p->green, p->blue), image.Width, image.Height);
            testedArea = null;
            bool pathFound = false;

            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    if (edges[x, y])
                    {
                        BuildPath(path, new Point(x, y), edges, image.Width, image.Height);
                        pathFound = true;
                        // CloseFigure adds the segment from the last traced point back to the
                        // first.
                        path.CloseFigure();
                        break;
                    }
                }
                if (pathFound) break;
            }
            bmp.UnlockBitmap();
            return path;
        }

        /// <summary>
        /// Walks the marked edge pixels from pt into a chain of points, then adds a line between
        /// each consecutive pair. At each step it takes the first unvisited edge neighbour in the
        /// fixed order up, left, right, down, up-left, up-right, down-left, down-right. For
        /// example, at (5,5) with unvisited edges at (5,4) and (4,5) it moves to (5,4). When no
        /// neighbour remains, the walk ends if the current point touches the start in any of the
        /// eight directions; otherwise it backs off along the chain.
        /// </summary>
        private static void BuildPath(GraphicsPath path, Point pt, bool[,] edges, int maxWidth, int maxHeight)
        {
            Point source = pt;
            // Fresh visited grid per call: 1 means the walk has stood on that pixel, so it is
            // never entered again.
            int[,] pointStatus = new int[maxWidth, maxHeight];
            bool pathReady = false;
            ArrayList items = new ArrayList();
            items.Add(pt);

            while (!pathReady)
            {
                pointStatus[pt.X, pt.Y] = 1;
                if ((pt.Y - 1 >= 0) && (pointStatus[pt.X, pt.Y - 1] == 0) && edges[pt.X, pt.Y - 1])
                {
                    items.Add(new Point(pt.X, pt.Y - 1));
                    pt.Y = pt.Y - 1;
                }
                else if ((pt.X - 1 >= 0) && (pointStatus[pt.X - 1, pt.Y] == 0) && (edges[pt.X - 1, pt.Y]))
                {
                    items.Add(new Point(pt.X - 1, pt.Y));
                    pt.X = pt.X - 1;
                }
                else if ((pt.X + 1 < maxWidth) && (pointStatus[pt.X + 1, pt.Y] == 0) && (edges[pt.X + 1, pt.Y]))
                {
                    items.Add(new Point(pt.X + 1, pt.Y));
                    pt.X = pt.X + 1;
                }
                else if ((pt.Y + 1 < maxHeight) && (pointStatus[pt.X, pt.Y + 1] == 0) && (edges[pt.X, pt.Y + 1]))
                {
                    items.Add(new Point(pt.X, pt.Y + 1));
                    pt.Y = pt.Y + 1;
                }
                else if ((pt.X - 1 >= 0) && (pt.Y - 1 >= 0) && (pointStatus[pt.X - 1, pt.Y - 1] == 0) && edges[pt.X - 1, pt.Y - 1])
                {
                    items.Add(new Point(pt.X - 1, pt.Y - 1));
                    pt.X = pt.X - 1;
                    pt.Y = pt.Y - 1;
                }
                else if ((pt.X + 1 < maxWidth) && (pt.Y - 1 >= 0) && (pointStatus[pt.X + 1, pt.Y - 1] == 0) && edges[pt.X + 1, pt.Y - 1])
                {
                    items.Add(new Point(pt.X + 1, pt.Y - 1));
                    pt.X = pt.X + 1;
                    pt.Y = pt.Y - 1;
                }
                else if ((pt.X - 1 >= 0) && (pt.Y + 1 < maxHeight) && (pointStatus[pt.X - 1, pt.Y + 1] == 0) && edges[pt.X - 1, pt.Y + 1])
                {
                    items.Add(new Point(pt.X - 1, pt.Y + 1));
                    pt.X = pt.X - 1;
                    pt.Y = pt.Y + 1;
                }
                else if ((pt.X + 1 < maxWidth) && (pt.Y + 1 < maxHeight) &&  (pointStatus[pt.X + 1, pt.Y + 1] == 0) && (edges[pt.X + 1, pt.Y + 1]))
                {
                    items.Add(new Point(pt.X + 1, pt.Y + 1));
                    pt.X = pt.X + 1;
                    pt.Y = pt.Y + 1;
                }
                else
                {
                    // Being 8-adjacent to the start means the chain has come round, so the loop
                    // ends and the caller's CloseFigure supplies the final segment.
                    if (((pt.X - 1) == source.X) && ((pt.Y - 1) == source.Y)) break;
                    else if ((pt.X == source.X) && ((pt.Y - 1) == source.Y)) break;
                    else if (((pt.X + 1) == source.X) && ((pt.Y - 1) == source.Y)) break;
                    else if (((pt.X - 1) == source.X) && (pt.Y == source.Y)) break;
                    else if (((pt.X + 1) == source.X) && (pt.Y == source.Y)) break;
                    else if (((pt.X - 1) == source.X) && ((pt.Y + 1) == source.Y)) break;
                    else if ((pt.X == source.X) && ((pt.Y + 1) == source.Y)) break;
                    else if (((pt.X + 1) == source.X) && ((pt.Y + 1) == source.Y)) break;
                    else
                    {
                        // Dead end: resume from the last recorded point and drop it from the
                        // chain.
                        pt = (Point)items[items.Count - 1];
                        items.RemoveAt(items.Count - 1);
                    }
                }
            }
            // A chain of n points yields n − 1 segments; a single point yields none.
            for (int i = 0; i < items.Count - 1; i++)
                path.AddLine((Point)items[i], (Point)items[i + 1]);
        }

        /// <summary>
        /// Recursive scanline search over pixels exactly matching testColor and connected to pt
        /// through left/right and up/down links. It finds the matching run on row Y by walking left
        /// and right from pt, and every pixel it looks at in those walks gets testedArea set. Then,
        /// for each column of the run plus one past its right end, it checks the rows above and
        /// below. A non-matching neighbour marks an edge; a matching untested one starts a new scan
        /// there.
        /// </summary>
        private unsafe static void TestArea(DataObjects.UnsafeBitmap source, Point pt, bool[,] edges, bool[,] testedArea, Color testColor, int maxWidth, int maxHeight)
        {
            if (testedArea[pt.X, pt.Y]) return;
            testedArea[pt.X, pt.Y] = true;

            // If a walk reaches the image border without a mismatch, startX stays 0 or endX stays
            // maxWidth − 1, and no edge is marked on that side.
            int startX = 0;
            int endX = maxWidth - 1;
            int Y = pt.Y;

            DataObjects.PixelData* pxLine;
            pxLine = source.PixelAt(pt.X, pt.Y);
            for (int x = pt.X; x >= 0; x--)
            {
                testedArea[x, Y] = true;
                if (!ComparePixelDataToColor(pxLine, testColor))
                {
                    // The left border is marked on the last matching pixel (x + 1), while the
                    // right walk marks the first non-matching pixel itself. Example: matching
                    // pixels at x = 3..6 with pt.X = 5 give edges at 3 and 7, startX 3 and endX 6.
                    edges[x + 1, Y] = true;
                    startX = x + 1;
                    break;
                }
                pxLine--;
            }

            pxLine = source.PixelAt(pt.X, pt.Y);
            for (int x = pt.X; x < maxWidth; x++)
            {
                testedArea[x, Y] = true;
                if (!ComparePixelDataToColor(pxLine, testColor))
                {
                    edges[x, Y] = true;
                    endX = x - 1;
                    break;
                }
                pxLine++;
            }

            // The range goes to endX + 1, capped at the last column, so the column just right of
            // the run is checked too; in the example above that is x = 3..7.
            for (int x = startX; x <= Math.Min(endX + 1, maxWidth - 1); x++)
            {
                if (Y - 1 >= 0)
                {
                    pxLine = source.PixelAt(x, Y - 1);
                    // A non-matching pixel above marks the current row's pixel at x, whereas a
                    // non-matching pixel below marks that lower pixel itself.
                    if (!ComparePixelDataToColor(pxLine, testColor))
                        edges[x, Y] = true;
                    else if (!testedArea[x, Y - 1])
                        TestArea(source, new Point(x, Y - 1), edges, testedArea, testColor, maxWidth, maxHeight);
                }
                if (Y + 1 < maxHeight)
                {
                    pxLine = source.PixelAt(x, Y + 1);
                    if (!ComparePixelDataToColor(pxLine, testColor))
                        edges[x, Y + 1] = true;
                    else if (!testedArea[x, Y + 1])
                        TestArea(source, new Point(x, Y + 1), edges, testedArea, testColor, maxWidth, maxHeight);
                }
            }
        }

        /// <summary>
        /// Exact match on all four channels, alpha included, so colours differing only in
        /// transparency do not match.
        /// </summary>
        public unsafe static bool ComparePixelDataToColor(DataObjects.PixelData* pData, Color c) => pData->blue == c.B && pData->green == c.G && pData->red == c.R && pData->alpha == c.A;

        public unsafe static bool ComparePixelDataToPixelData(DataObjects.PixelData* pData1, DataObjects.PixelData* pData2) => pData1->blue == pData2->blue && pData1->green == pData2->green && pData1->red == pData2->red && pData1->alpha == pData2->alpha;

        /// <summary>
        /// Recursive scanline fill from (x, y). It writes fillColor west and east along the row
        /// until the row ends, a pixel differs from the four bytes at startcolor, or a pixel is
        /// already checked. It then recurses into each matching unchecked pixel directly above or
        /// below the filled span. fillBounds holds {minX, minY, maxX, maxY} shared by all calls and
        /// is only widened from whatever the caller put there. The start pixel is written without a
        /// colour test.
        /// </summary>
        private unsafe static void LinearFloodFill4(byte* scan0, int x, int y, Size bmpsize, int stride, byte* startcolor, int[] fillBounds, int fillColor, bool[,] pixelsChecked)
        {
            int* pixelcoords = (int*)(scan0 + CoordsToIndex(x, y, stride));
            fillBounds[1] = Math.Min(fillBounds[1], y);
            fillBounds[3] = Math.Max(fillBounds[3], y);

            int xwest = x;
            int* pixelwest = pixelcoords;
            for (; ; )
            {
                *pixelwest = fillColor;
                // pixelsChecked is what keeps filled pixels from being entered again: when
                // fillColor equals the start colour, a written pixel still passes CheckPixel.
                pixelsChecked[xwest, y] = true;
                xwest--;
                pixelwest -= 1;
                if ((xwest < 0) || !CheckPixel((byte*)pixelwest, startcolor) || pixelsChecked[xwest, y])
                    break;
            }
            // The loop leaves xwest one past the last written pixel, so it steps back; xeast is
            // corrected the same way below.
            xwest++;
            fillBounds[0] = Math.Min(fillBounds[0], xwest);

            int xeast = x;
            int* pixeleast = pixelcoords;
            for (; ; )
            {
                *pixeleast = fillColor;
                pixelsChecked[xeast, y] = true;
                xeast++;
                pixeleast += 1;
                if (xeast >= bmpsize.Width || !CheckPixel((byte*)pixeleast, startcolor) || pixelsChecked[xeast, y])
                    break;
            }
            xeast--;
            fillBounds[2] = Math.Max(fillBounds[2], xeast);

            pixelwest = (int*)(scan0 + CoordsToIndex(xwest, y, stride));
            for (int i = xwest; i <= xeast; i++)
            {
                // The row bounds are tested first, and && short-circuits, so neighbour bytes are
                // only read inside the bitmap.
                if ((y > 0) && CheckPixel((scan0 + CoordsToIndex(i, y - 1, stride)), startcolor) && !pixelsChecked[i, y - 1])
                    LinearFloodFill4(scan0, i, y - 1, bmpsize, stride, startcolor, fillBounds, fillColor, pixelsChecked);

                if ((y < bmpsize.Height - 1) && CheckPixel((scan0 + CoordsToIndex(i, y + 1, stride)), startcolor) && !pixelsChecked[i, y + 1])
                    LinearFloodFill4(scan0, i, y + 1, bmpsize, stride, startcolor, fillBounds, fillColor, pixelsChecked);

                pixelwest += 1;
            }
        }

        /// <summary>
        /// Same scanline fill as the colour overload, except each written pixel takes
        /// material.GetPixelBGRA at its own (x, y), so the value depends on the pixel's position in
        /// the bitmap.
        /// </summary>
        private unsafe static void LinearFloodFill4(byte* scan0, int x, int y, Size bmpsize, int stride, byte* startcolor, int[] fillBounds, MaterialItem material, bool[,] pixelsChecked)
        {
            int* pixelcoords = (int*)(scan0 + CoordsToIndex(x, y, stride));
            fillBounds[1] = Math.Min(fillBounds[1], y);
            fillBounds[3] = Math.Max(fillBounds[3], y);

            int xwest = x;
            int* pixelwest = pixelcoords;
            for (; ; )
            {
                *pixelwest = material.GetPixelBGRA(xwest, y);
                pixelsChecked[xwest, y] = true;
                xwest--;
                pixelwest -= 1;
                if ((xwest < 0) || !CheckPixel((byte*)pixelwest, startcolor) || pixelsChecked[xwest, y])
                    break;
            }
            xwest++;
            fillBounds[0] = Math.Min(fillBounds[0], xwest);

            int xeast = x;
            int* pixeleast = pixelcoords;
            for (; ; )
            {
                *pixeleast = material.GetPixelBGRA(xeast, y);
                pixelsChecked[xeast, y] = true;
                xeast++;
                pixeleast += 1;
                if (xeast >= bmpsize.Width || !CheckPixel((byte*)pixeleast, startcolor) || pixelsChecked[xeast, y])
                    break;
            }
            xeast--;
            fillBounds[2] = Math.Max(fillBounds[2], xeast);

            pixelwest = (int*)(scan0 + CoordsToIndex(xwest, y, stride));
            for (int i = xwest; i <= xeast; i++)
            {
                if ((y > 0) && CheckPixel((scan0 + CoordsToIndex(i, y - 1, stride)), startcolor) && !pixelsChecked[i, y - 1])
                    LinearFloodFill4(scan0, i, y - 1, bmpsize, stride, startcolor, fillBounds, material, pixelsChecked);

                if ((y < bmpsize.Height - 1) && CheckPixel((scan0 + CoordsToIndex(i, y + 1, stride)), startcolor) && !pixelsChecked[i, y + 1])
                    LinearFloodFill4(scan0, i, y + 1, bmpsize, stride, startcolor, fillBounds, material, pixelsChecked);

                pixelwest += 1;
            }
        }

        /// <summary>
        /// Byte offset of pixel (x, y) for 4-byte pixels with rows stride bytes apart; e.g. stride
        /// 40 and (3, 2) give 80 + 12 = 92.
        /// </summary>
        private static int CoordsToIndex(int x, int y, int stride) => (stride * y) + x * 4;

        /// <summary>
        /// Packs blue into the low byte and alpha into the high byte. Written through an int* on a
        /// little-endian machine, the bytes land in B, G, R, A order. E.g. B=1, G=2, R=3, A=255
        /// gives 0xFF030201, which is negative as an int whenever A ≥ 128.
        /// </summary>
        private static int BGRA(byte B, byte G, byte R, byte A) => (B + (G << 8) + (R << 16) + (A << 24));

        private unsafe static DataObjects.PixelData* PixelAt(byte* pBase, int stride, int x, int y)
        {
            // stride here is the row length in bytes, not in pixels.
            return (DataObjects.PixelData*)(pBase + y * stride + x * sizeof(DataObjects.PixelData));
        }

        /// <summary>
        /// Each test !(a &lt; b || a &gt; b) is plain byte equality, and match stays true only if
        /// all four bytes agree; all four are compared even after a mismatch.
        /// </summary>
        private unsafe static bool CheckPixel(byte* px, byte* startcolor)
        {
            bool match = true;
            for (byte i = 0; i < 4; i++)
                match &= !(px[i] < startcolor[i] || px[i] > startcolor[i]);
            return match;
        }

        /// <summary>
        /// Every pixel with alpha above zero takes c's channels, alpha included, so a
        /// half-transparent edge pixel becomes as opaque as c, while fully transparent pixels are
        /// left alone. The lock is read/write in Format32bppArgb, so the changes reach the bitmap
        /// on UnlockBits.
        /// </summary>
        public unsafe static void SetFgColor(Bitmap bitmap, Color c)
        {
            GraphicsUnit gUnits = GraphicsUnit.Pixel;
            RectangleF bounds = bitmap.GetBounds(ref gUnits);
            Rectangle lockBoundsRectangle = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
            // Row length in bytes comes from the width, rounded up to a multiple of 4 (10 becomes
            // 12); PixelAt uses it to find each row's start.
            int bitmapStride = (int)bounds.Width * sizeof(DataObjects.PixelData);
            if (bitmapStride % 4 != 0) bitmapStride = 4 * (bitmapStride / 4 + 1);

            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(lockBoundsRectangle, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Byte* pStartRow = (byte*)(bitmapData.Scan0.ToPointer());
            for (int y = 0; y < bitmap.Height; y++)
            {
                DataObjects.PixelData* p1 = PixelAt(pStartRow, bitmapStride, 0, y);
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (p1->alpha > 0)
                    {
                        p1->blue = c.B;
                        p1->green = c.G;
                        p1->red = c.R;
                        p1->alpha = c.A;
                    }
                    p1++;
                }
            }
            bitmap.UnlockBits(bitmapData);
            bitmapData = null;
            pStartRow = null;
        }
        /// <summary>
        /// Same in-place recolouring, but each visible pixel takes material.GetPixelColor at its
        /// own (x, y). All GetPixelColor calls fall between material.Lock and material.Unlock, and
        /// the colour is fetched for every pixel, transparent ones included, before the alpha test.
        /// </summary>
        public unsafe static void SetFgColor(Bitmap bitmap, MaterialItem material)
        {
            GraphicsUnit gUnits = GraphicsUnit.Pixel;
            RectangleF bounds = bitmap.GetBounds(ref gUnits);
            Rectangle lockBoundsRectangle = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
            int bitmapStride = (int)bounds.Width * sizeof(DataObjects.PixelData);
            if (bitmapStride % 4 != 0) bitmapStride = 4 * (bitmapStride / 4 + 1);

            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(lockBoundsRectangle, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Byte* pStartRow = (byte*)(bitmapData.Scan0.ToPointer());

            material.Lock();
            for (int y = 0; y < bitmap.Height; y++)
            {
                DataObjects.PixelData* p1 = PixelAt(pStartRow, bitmapStride, 0, y);
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color c = material.GetPixelColor(x, y);
                    if (p1->alpha > 0)
                    {
                        p1->blue = c.B;
                        p1->green = c.G;
                        p1->red = c.R;
                        p1->alpha = c.A;
                    }
                    p1++;
                }
            }
            material.Unlock();

            bitmap.UnlockBits(bitmapData);
            bitmapData = null;
            pStartRow = null;
        }
    }
}
