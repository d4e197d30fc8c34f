/*
 * Exposes conversions among RGB, HSV and HSL under this module's namespace, with each method
 * passing its three components straight to the same-named method of
 * ColorPicker.Models.ColorSpaceHelper and returning that tuple unchanged. The methods keep no
 * state and need no order of calls. Any component ranges, and any handling of out-of-range input,
 * come from the ColorPicker implementation, not from this class.
 */
using System;

namespace EffectConfigModule.ColorHelp
{
    public static class ColorSpaceHelper{
        public static Tuple<double, double, double> RgbToHsv(double r, double g, double b)
        {
            return ColorPicker.Models.ColorSpaceHelper.RgbToHsv(r, g, b);
        }
        public static Tuple<double, double, double> RgbToHsl(double r, double g, double b)
        {
            return ColorPicker.Models.ColorSpaceHelper.RgbToHsl(r, g, b);
        }
        public static Tuple<double, double, double> HsvToRgb(double h, double s, double v)
        {
            return ColorPicker.Models.ColorSpaceHelper.HsvToRgb(h, s, v);
        }
        public static Tuple<double, double, double> HsvToHsl(double h, double s, double v)
        {
            return ColorPicker.Models.ColorSpaceHelper.HsvToHsl(h, s, v);
        }
        public static Tuple<double, double, double> HslToRgb(double h, double s, double l)
        {
            return ColorPicker.Models.ColorSpaceHelper.HslToRgb(h, s, l);
        }
        public static Tuple<double, double, double> HslToHsv(double h, double s, double l)
        {
            return ColorPicker.Models.ColorSpaceHelper.HslToHsv(h, s, l);
        }
    }
}
