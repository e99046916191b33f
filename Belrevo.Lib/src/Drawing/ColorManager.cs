/*
 * Keeps colour lists and converts between RGB and an HSV form whose hue, saturation and value are
 * integers clamped to 0–255. ColorHandler maps hue's 0–360° circle onto 0–255 and truncates at
 * each scaling, so a Color → HSV → Color round trip can shift a colour slightly. ColorManager
 * holds a fixed-length HSV array, converting Colors through ColorHandler whenever it compares,
 * finds or returns them. UpdateValue treats it as a recent-first list keyed by hue and saturation.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Belrevo.Lib.Drawing
{
    /// <summary>
    /// Add skips colours already present by Color.Equals, which also compares whether a colour is
    /// named, so Color.Red and Color.FromArgb(255, 0, 0) are both kept; the indexer setter does no
    /// such check.
    /// </summary>
    public class ColorCollection : CollectionBase
    {
        public ColorCollection() { }

        public Color this[int idx]
        {
            get { return (Color)InnerList[idx]; }
            set { InnerList[idx] = value; }
        }

        public void Add(Color c)
        {
            if (InnerList.Contains(c))
                return;
            InnerList.Add(c);
        }

        public bool Contains(Color c) => InnerList.Contains(c);
    }

    /// <summary>
    /// Each channel is clamped to 0–255 in the constructor and setters, e.g. new RGB(300, -5, 10)
    /// holds (255, 0, 10).
    /// </summary>
    public struct RGB
    {
        private int red, green, blue;

        public int Red
        {
            get { return red; }
            set { red = Math.Min(Math.Max(value, 0), 255); }
        }
        public int Green
        {
            get { return green; }
            set { green = Math.Min(Math.Max(value, 0), 255); }
        }
        public int Blue
        {
            get { return blue; }
            set { blue = Math.Min(Math.Max(value, 0), 255); }
        }

        public RGB(int R, int G, int B)
        {
            red = Math.Min(Math.Max(R, 0), 255); green = Math.Min(Math.Max(G, 0), 255); blue = Math.Min(Math.Max(B, 0), 255);
        }

        public override string ToString() => string.Format("({0}, {1}, {2})", Red, Green, Blue);
    }

    /// <summary>
    /// Hue uses the same 0–255 scale as saturation and value, not degrees. GetHashCode goes through
    /// the converted colour, so equal values hash alike, and every hue with saturation 0 and the
    /// same value shares one hash.
    /// </summary>
    public struct HSV
    {
        private int hue, saturation, val;

        public int Hue
        {
            get { return hue; }
            set { hue = Math.Min(Math.Max(value, 0), 255); }
        }
        public int Saturation
        {
            get { return saturation; }
            set { saturation = Math.Min(Math.Max(value, 0), 255); }
        }
        public int Value
        {
            get { return val; }
            set { val = Math.Min(Math.Max(value, 0), 255); }
        }


        public HSV(int H, int S, int V)
        {
            hue = Math.Min(Math.Max(H, 0), 255); saturation = Math.Min(Math.Max(S, 0), 255); val = Math.Min(Math.Max(V, 0), 255);
        }

        public override string ToString() => string.Format("({0}, {1}, {2})", Hue, Saturation, Value);

        public static bool operator ==(HSV hsv1, HSV hsv2) => hsv1.Hue == hsv2.Hue && hsv1.Saturation == hsv2.Saturation && hsv1.Value == hsv2.Value;

        public static bool operator !=(HSV hsv1, HSV hsv2) => hsv1.Hue != hsv2.Hue || hsv1.Saturation != hsv2.Saturation || hsv1.Value != hsv2.Value;

        public override bool Equals(object o)
        {
            try
            {
                // Unboxing throws for null or a non-HSV object, and the catch turns that into
                // false.
                return this == (HSV)o;
            }
            catch { return false; }
        }

        public override int GetHashCode() => ColorHandler.HSVtoColor(this).ToArgb();
    }

    public class ColorHandler
    {
        public static HSV ColorToHSV(Color c) => RGBtoHSV(new RGB(c.R, c.G, c.B));

        public static RGB HSVtoRGB(int H, int S, int V) => HSVtoRGB(new HSV(H, S, V));

        public static Color HSVtoColor(HSV hsv)
        {
            RGB rgb = HSVtoRGB(hsv);
            return Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        }

        public static Color HSVtoColor(int H, int S, int V) => HSVtoColor(new HSV(H, S, V));

        /// <summary>
        /// Hue is scaled to degrees and wrapped with % 360, so 255 becomes 0°. Saturation 0 gives a
        /// grey of brightness V. Otherwise floor(H / 60) picks sector 0–5, with f, p, q and t
        /// giving the channels. Example: hue 0 or 255 at full saturation and value gives (255, 0,
        /// 0). Channels are truncated, not rounded, when scaled back to 0–255.
        /// </summary>
        public static RGB HSVtoRGB(HSV HSV)
        {
            double H, S, V;
            double R = 0.0, G = 0.0, B = 0.0;

            H = ((double)HSV.Hue / 255) * 360 % 360;
            S = (double)HSV.Saturation / 255;
            V = (double)HSV.Value / 255;

            if (S == 0)
            {
                R = V;
                G = V;
                B = V;
            }
            else
            {
                double f, p, q, t;

                double fSector = H / 60;
                int iSector = (int)Math.Floor(fSector);
                f = fSector - iSector;

                p = V * (1 - S);
                q = V * (1 - S * f);
                t = V * (1 - S * (1 - f));

                switch (iSector)
                {
                    case 0:
                        R = V;
                        G = t;
                        B = p;
                        break;
                    case 1:
                        R = q;
                        G = V;
                        B = p;
                        break;
                    case 2:
                        R = p;
                        G = V;
                        B = t;
                        break;
                    case 3:
                        R = p;
                        G = q;
                        B = V;
                        break;
                    case 4:
                        R = t;
                        G = p;
                        B = V;
                        break;
                    case 5:
                        R = V;
                        G = p;
                        B = q;
                        break;
                }
            }
            return new RGB((int)(R * 255), (int)(G * 255), (int)(B * 255));
        }

        /// <summary>
        /// Value is the largest normalised channel and saturation is (max − min) / max; black and
        /// greys get hue and saturation 0. Hue is taken from the largest channel, testing red, then
        /// green, then blue, with negative angles wrapped by 360. Example: (255, 0, 255) has red as
        /// max, giving −60° → 300° → 212.5, stored as hue 212 with saturation and value 255.
        /// </summary>
        public static HSV RGBtoHSV(RGB RGB)
        {
            double R, G, B;
            double H, S, V;
            double max, min, delta;
            double dHue;
            double dSaturation;
            double dValue;

            R = (double)RGB.Red / 255;
            G = (double)RGB.Green / 255;
            B = (double)RGB.Blue / 255;

            min = Math.Min(Math.Min(R, G), B);
            max = Math.Max(Math.Max(R, G), B);

            dValue = max;
            delta = max - min;

            if (max != 0 && delta != 0)
            {
                dSaturation = delta / max;

                if (R == max)
                    dHue = (G - B) / delta;
                else if (G == max)
                    dHue = 2 + (B - R) / delta;
                else
                    dHue = 4 + (R - G) / delta;
            }
            else
            {
                dSaturation = 0;
                dHue = 0;
            }

            dHue *= 60;
            if (dHue < 0)
                dHue += 360;

            H = (dHue / 360) * 255;
            S = (dSaturation) * 255;
            V = (dValue) * 255;

            return new HSV((int)H, (int)S, (int)V);
        }
    }

    /// <summary>
    /// Colour arguments are converted to HSV before comparison, so matches are on the truncated HSV
    /// values and ignore alpha.
    /// </summary>
    public class ColorManager
    {
        private HSV[] hsvColors;

        public ColorManager(int size)
        {
            // Every slot starts as white, which converts to HSV (0, 0, 255).
            hsvColors = new HSV[size];
            HSV hsvWhite = ColorHandler.ColorToHSV(Color.White);

            for (int i = 0; i < hsvColors.Length; i++)
                hsvColors[i] = hsvWhite;
        }

        public ColorManager(Color[] colors)
        {
            hsvColors = new HSV[colors.Length];
            for (int i = 0; i < hsvColors.Length; i++)
                hsvColors[i] = ColorHandler.ColorToHSV(colors[i]);
        }

        public HSV this[int idx]
        {
            get => hsvColors[idx];
            set { hsvColors[idx] = value; }
        }

        public int Count() => hsvColors.Length;

        public Color GetColor(int idx) => ColorHandler.HSVtoColor(this[idx]);

        public Color[] ToColors()
        {
            Color[] colors = new Color[hsvColors.Length];
            for (int i = 0; i < hsvColors.Length; i++)
                colors[i] = ColorHandler.HSVtoColor(hsvColors[i]);
            return colors;
        }

        public bool Contains(Color c) => Contains(ColorHandler.ColorToHSV(c));

        public bool Contains(HSV hsv)
        {
            for (int i = 0; i < hsvColors.Length; i++)
                if (hsvColors[i] == hsv) return true;
            return false;
        }

        public bool ContainsHSComponent(Color c) => ContainsHSComponent(ColorHandler.ColorToHSV(c));

        /// <summary>
        /// Value is ignored, so darker or lighter shades of a stored hue and saturation count as
        /// present.
        /// </summary>
        public bool ContainsHSComponent(HSV hsv)
        {
            for (int i = 0; i < hsvColors.Length; i++)
                if (hsvColors[i].Hue == hsv.Hue && hsvColors[i].Saturation == hsv.Saturation) return true;
            return false;
        }

        public void UpdateValue(Color c) => UpdateValue(ColorHandler.ColorToHSV(c));

        /// <summary>
        /// The first entry sharing hsv's hue and saturation only gets its value replaced. Otherwise
        /// every entry moves one slot toward the end, the last one drops off, and hsv goes in at
        /// index 0. Example: on a fresh manager, UpdateValue(Color.Black), HSV (0, 0, 0), matches
        /// white slot 0 and sets its value to 0.
        /// </summary>
        public void UpdateValue(HSV hsv)
        {
            for (int i = 0; i < hsvColors.Length; i++)
            {
                if (hsvColors[i].Hue == hsv.Hue && hsvColors[i].Saturation == hsv.Saturation)
                {
                    // Assigning through the array element changes the stored struct; through the
                    // indexer it would target a returned copy and not compile.
                    hsvColors[i].Value = hsv.Value;
                    return;
                }
            }
            // Copying from the end downward reads each slot before it is overwritten; the write to
            // index 0 needs at least one slot.
            for (int i = hsvColors.Length - 1; i > 0; i--)
                this[i] = this[i - 1];
            this[0] = hsv;
        }

        public int GetIdx(Color c) => GetIdx(ColorHandler.ColorToHSV(c));

        /// <summary>
        /// First index whose HSV equals hsv exactly, or -1.
        /// </summary>
        public int GetIdx(HSV hsv)
        {
            for (int i = 0; i < hsvColors.Length; i++)
                if (hsvColors[i] == hsv) return i;
            return -1;
        }
    }
}
