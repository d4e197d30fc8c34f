// Replacement for the outside picker library's ColorPicker.Models.ColorSpaceHelper: the six colour-space conversions.
// Ranges: r, g, b, s, v and l in 0..1; h in degrees, 0..360.
using System;

namespace ColorPicker.Models
{
    public static class ColorSpaceHelper
    {
        public static Tuple<double, double, double> RgbToHsv(double r, double g, double b)
        {
            double max = Math.Max(r, Math.Max(g, b));
            double min = Math.Min(r, Math.Min(g, b));
            return new Tuple<double, double, double>(Hue(r, g, b, max, min), max == 0 ? 0 : (max - min) / max, max);
        }

        public static Tuple<double, double, double> RgbToHsl(double r, double g, double b)
        {
            double max = Math.Max(r, Math.Max(g, b));
            double min = Math.Min(r, Math.Min(g, b));
            double l = (max + min) / 2;
            double s = max == min ? 0 : (max - min) / (1 - Math.Abs(2 * l - 1));
            return new Tuple<double, double, double>(Hue(r, g, b, max, min), s, l);
        }

        public static Tuple<double, double, double> HsvToRgb(double h, double s, double v)
        {
            double c = v * s;
            return FromChroma(h, c, v - c);
        }

        public static Tuple<double, double, double> HsvToHsl(double h, double s, double v)
        {
            double l = v * (1 - s / 2);
            double sl = (l == 0 || l == 1) ? 0 : (v - l) / Math.Min(l, 1 - l);
            return new Tuple<double, double, double>(h, sl, l);
        }

        public static Tuple<double, double, double> HslToRgb(double h, double s, double l)
        {
            double c = (1 - Math.Abs(2 * l - 1)) * s;
            return FromChroma(h, c, l - c / 2);
        }

        public static Tuple<double, double, double> HslToHsv(double h, double s, double l)
        {
            double v = l + s * Math.Min(l, 1 - l);
            double sv = v == 0 ? 0 : 2 * (1 - l / v);
            return new Tuple<double, double, double>(h, sv, v);
        }

        static double Hue(double r, double g, double b, double max, double min)
        {
            double d = max - min;
            if (d == 0) return 0;
            double h;
            if (max == r) h = (g - b) / d % 6;
            else if (max == g) h = (b - r) / d + 2;
            else h = (r - g) / d + 4;
            h *= 60;
            return h < 0 ? h + 360 : h;
        }

        static Tuple<double, double, double> FromChroma(double h, double c, double m)
        {
            double hp = (h % 360 + 360) % 360 / 60;
            double x = c * (1 - Math.Abs(hp % 2 - 1));
            double r = 0, g = 0, b = 0;
            if (hp < 1) { r = c; g = x; }
            else if (hp < 2) { r = x; g = c; }
            else if (hp < 3) { g = c; b = x; }
            else if (hp < 4) { g = x; b = c; }
            else if (hp < 5) { r = x; b = c; }
            else { r = c; b = x; }
            return new Tuple<double, double, double>(r + m, g + m, b + m);
        }
    }
}
