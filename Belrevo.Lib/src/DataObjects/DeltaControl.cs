/*
 * Steps an integer position from a start value to an end value one unit at a time, using a
 * Bresenham-style integer error term and calling virtual hooks on each step. DeltaControl keeps
 * the state for each axis in two DeltaInfo values. Callers must call SetFrom before SetTo, because
 * SetTo reads the current value. They then call Next until it returns false, reading Major and
 * Minor as they go. DeltaControlLine maps the two axes onto X and Y for a line between two points.
 * DeltaControlPair advances two other controls together, stepping the shorter one in proportion to
 * the longer.
 */
using System;

namespace Belrevo.Lib.DataObjects
{
    /// <summary>
    /// Per-axis stepping state: the current position, the unit step of -1 or +1, the total
    /// distance, and the steps still remaining.
    /// </summary>
    public struct DeltaInfo
    {
        public int
            current,
            delta,
            len,
            togo;

        public DeltaInfo(int current, int delta, int len, int togo)
        {
            this.current = current;
            this.delta = delta;
            this.len = len;
            this.togo = togo;
        }
    }

    public class DeltaControl
    {
        protected DeltaInfo major, minor;

        /// <summary>
        /// Accumulates minor.len on each step; when it passes major.len, a minor step is due and
        /// major.len is subtracted.
        /// </summary>
        protected int errorTerm;

        /// <summary>
        /// When set, the next Next call skips the error test, so two minor steps never come in a
        /// row.
        /// </summary>
        protected bool minorLast;

        public DeltaControl()
        {
            DeltaInfo d = new DeltaInfo(0, 0, 0, 0);
            major = d;
            minor = d;
            errorTerm = 0;
        }

        public virtual void SetFrom(int majorValue, int minorValue)
        {
            major.current = majorValue;
            minor.current = minorValue;
        }

        public virtual void SetTo(int majorValue, int minorValue)
        {
            SetTo(majorValue, ref major);
            SetTo(minorValue, ref minor);

            // Starting at half the major length centres the minor steps. For a move of 4 major by
            // 2 minor, this starts at 2, and the minor steps fall after the second and fourth
            // major steps.
            errorTerm = (major.len + 1) / 2;
            // The first call to Next takes a major step.
            minorLast = true;
        }

        public virtual void SetTo(int inValue, ref DeltaInfo outValue)
        {
            int d = inValue - outValue.current;
            // A zero distance still gets +1, but togo is 0, so that axis never moves.
            outValue.delta = (d < 0) ? -1 : 1;
            outValue.togo = outValue.len = Math.Abs(d);
        }


        public int Major
        {
            get { return major.current; }
        }

        public int Minor
        {
            get { return minor.current; }
        }

        /// <summary>
        /// Moves exactly one axis per call that returns true. Going from (0,0) to (4,2) gives
        /// (1,0),(2,0),(2,1),(3,1),(4,1),(4,2), which is six true calls, matching Length.
        /// </summary>
        public virtual bool Next()
        {
            if (minorLast)
                minorLast = false;
            else
            {
                errorTerm += minor.len;
                if (errorTerm > major.len && minor.togo > 0)
                {
                    minor.current += minor.delta;
                    MinorChange(minor.current);

                    errorTerm -= major.len;
                    --minor.togo;

                    minorLast = true;
                    return true;
                }
            }

            // Returns false once the major axis is exhausted, without taking a further minor step.
            if (major.togo == 0)
                return false;
            else
            {
                major.current += major.delta;
                --major.togo;
                MajorChange(major.current);
                return true;
            }
        }

        public virtual int Length
        {
            get { return minor.len + major.len; }
        }

        /// <summary>
        /// Hooks for subclasses; each runs after the matching current value has been updated.
        /// </summary>
        protected virtual void MajorChange(int current)
        {
        }

        protected virtual void MinorChange(int current)
        {
        }
    }

    /// <summary>
    /// bresenham based control for line drawing x-major optimized
    /// </summary>
    public class DeltaControlLine : DeltaControl
    {
        protected long pMajor, pMinor;

        /// <summary>
        /// Static, so it is shared by every instance and overwritten by each use of the three-point
        /// constructor.
        /// </summary>
        public static System.Drawing.Point Offset;

        public int X = 0;

        public int Y = 0;

        private bool xMajor = true;

        public DeltaControlLine(System.Drawing.Point from, System.Drawing.Point to)
        {
            this.Init(from, to);
        }

        public DeltaControlLine(System.Drawing.Point from, System.Drawing.Point to, System.Drawing.Point offset)
        {
            this.Init(from, to);

            DeltaControlLine.Offset = offset;
            major.current = (int)pMajor;
            minor.current = (int)pMinor;
        }

        protected virtual void Init(System.Drawing.Point from, System.Drawing.Point to)
        {
            System.Drawing.Point sd = from;
            sd.X -= to.X;
            sd.Y -= to.Y;

            // Ties in length go to the Y-major branch.
            if (Math.Abs(sd.X) > Math.Abs(sd.Y))
            {
                this.SetFrom(from.X, from.Y);
                this.SetTo(to.X, to.Y);

                pMajor = from.X;
                pMinor = from.Y;
            }
            else
            {
                this.SetFrom(from.Y, from.X);
                this.SetTo(to.Y, to.X);

                pMajor = from.Y;
                pMinor = from.X;
                xMajor = false;
            }
            // X and Y start at the from point and are then kept up to date by the change hooks.
            X = from.X;
            Y = from.Y;
        }

        protected override void MajorChange(int current)
        {
            pMajor = current;
            if (xMajor)
                X = current;
            else
                Y = current;
        }

        protected override void MinorChange(int current)
        {
            pMinor = current;
            if (xMajor)
                Y = current;
            else
                X = current;
        }
    }

    /// <summary>
    /// control for two deltacontrols, one major , one minor, so minor will only be iterated,
    /// if the line point fits nearest.
    /// </summary>
    public class DeltaControlPair : DeltaControl
    {
        protected DeltaControl pMajor, pMinor;

        /// <summary>
        /// The control with the greater Length becomes the major one; on a tie, b becomes the major
        /// one.
        /// </summary>
        public DeltaControlPair(DeltaControl a, DeltaControl b)
        {
            this.SetFrom(0, 0);

            if (a.Length > b.Length)
            {
                this.SetTo(a.Length, b.Length);
                pMajor = a;
                pMinor = b;
            }
            else
            {
                this.SetTo(b.Length, a.Length);
                pMajor = b;
                pMinor = a;
            }
        }

        /// <summary>
        /// One true Next per major step, so only the major length counts.
        /// </summary>
        public override int Length
        {
            get { return major.len; }
        }

        public override bool Next()
        {
            // Unlike the base class, this has no minorLast guard, so a minor and a major step can
            // happen in the same call. With lengths 6 and 3, the error term starts at 3, and the
            // minor control advances on every second call.
            errorTerm += minor.len;
            if (errorTerm > major.len && minor.togo > 0)
            {
                minor.current += minor.delta;
                MinorChange(minor.current);

                errorTerm -= major.len;
                --minor.togo;
            }

            if (major.togo == 0)
                return false;
            else
            {
                major.current += major.delta;
                --major.togo;
                MajorChange(major.current);
                return true;
            }
        }

        protected override void MajorChange(int current)
        {
            pMajor.Next();
        }

        protected override void MinorChange(int current)
        {
            pMinor.Next();
        }
    }
}
