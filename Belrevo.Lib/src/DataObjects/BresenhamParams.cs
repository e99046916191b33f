using System;

using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.DataObjects
{
    /// <summary>
    /// The Bresenham class provides the necessary fields and methods to perform Bresenham's
    /// algorithm for drawing optimal straight lines.  This isn't a drawing class, just a
    /// helper for rasterization.
    /// </summary>
    public class BresenhamParams
    {
        /// <summary>
        /// True if the X-axis is the longest axis in the delta from start to end.
        /// </summary>
        public bool X_Major;

        /// <summary>
        /// The change in the minor-axis per unit change in the major-axis.
        /// </summary>
        public double MinorDelta;

        /// <summary>
        /// The current position along the minor-axis
        /// </summary>
        public double MinorCord;

        /// <summary>
        /// The current position along the major-axis
        /// </summary>
        public int MajorCord;

        /// <summary>
        /// Change in the major-axis we're drawing along per unit.
        /// NOTE This does not count the number of units in the major-axis!
        /// If you want to know how many units to move, use the Start/End together
        /// with this value to track.
        /// </summary>
        public int MajorDelta;

        /// <summary>
        /// The beginning of the line along the major-axis.
        /// </summary>
        public int MajorStart;

        /// <summary>
        /// The end of the line along the major-axis.
        /// </summary>
        public int MajorEnd;

        /// <summary>
        /// The change in the X dimension from the starting point of the line to the ending point.
        /// </summary>
        public int DeltaX;

        /// <summary>
        /// The change in the Y dimension from the starting point of the line to the ending point.
        /// </summary>
        public int DeltaY;

        /// <summary>
        /// Create the Bresenham class from the given line.
        /// </summary>
        public BresenhamParams(Line line)
        {
            DeltaX = line.DeltaX;
            DeltaY = line.DeltaY;

            //X_Major is true if the line is going more right than it is going down.
            X_Major = Math.Abs(DeltaX) > Math.Abs(DeltaY);
            // Ties go to the Y axis: when |DeltaX| equals |DeltaY| the else branch runs, including
            // a zero-length line where both are 0.
            if (X_Major)
            {
                //We want to handle divide-by-zero here
                if (DeltaY == 0)
                    MinorDelta = 0.0;
                else
                    MinorDelta = DeltaY / (double)Math.Abs(DeltaX);

                // |DeltaX| is never 0 here because it is strictly larger than |DeltaY|, so this
                // integer division gives +1 or -1. Example: DeltaX = 10, DeltaY = -4 gives
                // MinorDelta -0.4 and MajorDelta 1.
                MajorDelta = DeltaX / (Math.Abs(DeltaX));

                MajorStart = line.Pt1.X;
                MajorEnd = line.Pt2.X;
                // MinorCord is a double so the fractional MinorDelta can accumulate; the major
                // coordinate stays an int.
                MinorCord = line.Pt1.Y;
            }
            else
            {
                if (DeltaX == 0)
                    MinorDelta = 0.0;
                else
                    MinorDelta = DeltaX / (double)Math.Abs(DeltaY);

                // DeltaY can only be 0 here when DeltaX is 0 as well, so a zero-length line gets
                // both MinorDelta and MajorDelta of 0.
                if (DeltaY == 0)
                    MajorDelta = 0;
                else
                    MajorDelta = DeltaY / (Math.Abs(DeltaY));


                MajorStart = line.Pt1.Y;
                MajorEnd = line.Pt2.Y;
                MinorCord = line.Pt1.X;
            }

            MajorCord = MajorStart;
        }
    }
}
