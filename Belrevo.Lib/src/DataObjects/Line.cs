using System;
using System.Drawing;
using System.Windows.Forms;


namespace Belrevo.Lib.DataObjects
{
    public class Line
    {
        public Point Pt1;
        public Point Pt2;
        public Point CenterPt;

        public int DeltaX;
        public int DeltaY;

        public int LengthSquare;
        public double Length;

        public double Slope;
        public double InverseSlope;

        public Line(Point pt1, Point pt2)
        {
            Pt1 = pt1;
            Pt2 = pt2;
            DeltaX = Pt2.X - Pt1.X;
            DeltaY = Pt2.Y - Pt1.Y;
            LengthSquare = DeltaX * DeltaX + DeltaY * DeltaY;
            Length = Math.Sqrt(LengthSquare);
            // When DeltaX is zero, both slopes are stored as 0. GetY then returns Pt1.Y.
            if (DeltaX == 0)
            {
                Slope = 0;
                InverseSlope = 0;
            }
            else
            {
                Slope = (double)DeltaY / (double)DeltaX;
                InverseSlope = -1 / Slope;
            }

            // Integer division truncates toward zero. For (0,0)-(5,-3) the centre is (2,-1).
            CenterPt.X = Pt1.X + DeltaX / 2;
            CenterPt.Y = Pt1.Y + DeltaY / 2;
        }
        public int GetY(int x)
        {
            return CalcY(Pt1, x, Slope);
        }
        public bool IsPerpendicularPoint(Point pt)
        {
            double r;
            int dx = pt.X - Pt1.X;
            int dy = pt.Y - Pt1.Y;
            // r is where pt projects onto the segment, as a fraction of its length from Pt1. The
            // test includes both endpoints. For (0,0)-(10,0), the point (5,7) gives r = 0.5 and
            // returns true.
            r = (dx * DeltaX + dy * DeltaY) / (double)LengthSquare;
            return r <= 1 && r >= 0;
        }
        public static int CalcY(Point pt1, int x, double m)
        {
            // If m = 0 then line is horizontal return pt1.Y;
            // So we can simply calculate y[i].Y = m (x[i].X - x[0].X) + x[0].Y
            if (m == 0.0)
                return pt1.Y;
            else
                return (int)(m * (x - pt1.X) + pt1.Y);
        }
        
        public static double CalcLineDistance(Point pt1, Point pt2)
        {
            // Calculate line distance
            int dx = pt2.X - pt1.X;
            int dy = pt2.Y - pt1.Y; 
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static int CalcLineIntersectionX(Point pt1, Point pt2, double m1, double m2)
        {
            // Calculate the x intersection coordinate of the line consisting of pt1, pt2 and and 
            // line consisting of p3 and perpendicular to pt1-pt2 line.  Rather than performing
            // sqrt calculation, we make use of the fact that we can use the slope ration of m1 : m2
            // to calculate x.   

            if (m1 == 0 && m2 == 0)
                return pt2.X;
            else
            {
                double x1 = pt1.X;
                double y1 = pt1.Y;
                double x2 = pt2.X;
                double y2 = pt2.Y;
                return (int)((m1 * x1 - m2 * x2 + y2 - y1) / (m1 - m2));
            }
        }
        public static int CalcOffset(int cord1, int cord2, int divisor)
        {
            // This moves cord1 further from cord2 by 1/divisor of their gap. For 10, 4 and 2 the
            // result is 13.
            return cord1 + (cord1 - cord2) / divisor;
        }
        public static int CalcOffset(int cord1, int delta)
        {
            return cord1 + delta;
        }

        public static Point CalcOffset(Point pt1, int dx, int dy)
        {
            return new Point(
                CalcOffset(pt1.X, dx),
                CalcOffset(pt1.Y, dy));
        }
        /// <summary>
        /// The result is centred on pt1 and lies across pt1-pt2. Each end is d2 from pt1, so it is
        /// 2*d2 long. For pt1 (0,0), pt2 (3,4) and d2 10, the ratio is 2 and the ends are (-8,6)
        /// and (8,-6).
        /// </summary>
        public static Line CalcPerpLineFromDeltaRatio(Point pt1, Point pt2, double d2)
        {
            // Given 2 points find the delta x and delta y for a line 
            // that is perpendicular to them

            int dx = pt2.X - pt1.X;
            int dy = pt2.Y - pt1.Y;


            double d1 = CalcLineDistance(pt1, pt2);

            double ratio = CalcDistanceRatio(d1, d2);

            // The deltas are swapped and one sign is flipped to turn the direction by 90 degrees.
            // Each is truncated to int separately.
            int pdx = CalcPerpDeltaXFromRatio(dy, ratio);
            int pdy = CalcPerpDeltaYFromRatio(dx, ratio);

            int x = pt1.X + pdx;
            int y = pt1.Y + pdy;

            Point pt3 = new Point(x, y);

            x = pt1.X - pdx;
            y = pt1.Y - pdy;

            Point pt4 = new Point(x, y);

            return new Line(pt3, pt4);
        }
        public static double CalcDistanceRatio(double d1, double d2)
        {
            // Given 2 lines, find the ratio distance 
            return d2 / d1;
        }
        public static int CalcPerpDeltaXFromRatio(double dy, double ratio)
        {
            return (int)(dy * -ratio);
        }
        public static int CalcPerpDeltaYFromRatio(double dx, double ratio)
        {
            return (int)(dx * ratio);
        }
    }
}
