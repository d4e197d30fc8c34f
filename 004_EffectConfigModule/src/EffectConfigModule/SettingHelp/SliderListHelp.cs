/*
 * Parses comma-separated number strings into WPF value types: points, 3D and 4D points,
 * thicknesses, rects, colours and sizes. Numeric components are multiplied by an optional ratio.
 * Every converter starts from an all-zero value, splits on commas, and fills components in order
 * only when enough parts are present. Instead of throwing, each returns the zero or partly filled
 * value. GetDoubleVal does the per-component parsing for every converter except the colour one, so
 * a single unparsable component becomes 0 while the others keep their values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
namespace EffectConfigModule.SettingHelp
{
    //数值列表相关处理类
    public class SliderListHelp
    {
        //字符串获取数值 带缩放系数
        public static double GetDoubleVal(string val, double ratio = 1)
        {
            // double.Parse follows the current culture; null or unparsable text gives 0, unscaled.
            // For example, "1.5" with ratio 2 gives 3.
            try
            {
                return double.Parse(val) * ratio;
            }
            catch 
            {

            }
            return 0;
        }
        //字符串转成point数据
        public static Point ValsToPoint(string value, double ratio = 1)
        {
            Point p = new Point(0, 0);
            try
            {
                // A null value throws here and is caught, returning (0,0). Parts past the second
                // are ignored, and fewer than two leave both at 0; "3,4" with ratio 10 gives
                // (30,40).
                string[] strs = value.Split(",");
                if (strs.Length >= 2)
                {
                    p.X = GetDoubleVal(strs[0], ratio);
                    p.Y = GetDoubleVal(strs[1], ratio);
                }
            }
            catch 
            {
                
            }
            return p;
        }
        //字符串转成3D point数据
        public static Point3D ValsToPoint3D(string value, double ratio = 1)
        {
            Point3D p = new Point3D(0, 0,0);
            try
            {
                string[] strs = value.Split(",");
                // Needs at least three parts: "1,2" yields the all-zero point rather than a
                // partial one.
                if (strs.Length >= 3)
                {
                    p.X = GetDoubleVal(strs[0], ratio);
                    p.Y = GetDoubleVal(strs[1], ratio);
                    p.Z = GetDoubleVal(strs[2], ratio);
                }
            }
            catch
            {

            }
            return p;
        }
        /// <summary>
        /// Same pattern with four components filled as X, Y, Z and W, each scaled by ratio.
        /// </summary>
        public static Point4D ValsToPoint4D(string value, double ratio = 1)
        {
            Point4D p = new Point4D(0, 0,0,0);
            try
            {
                string[] strs = value.Split(",");
                if (strs.Length >= 4)
                {
                    p.X = GetDoubleVal(strs[0], ratio);
                    p.Y = GetDoubleVal(strs[1], ratio);
                    p.Z = GetDoubleVal(strs[2], ratio);
                    p.W = GetDoubleVal(strs[3], ratio);
                }
            }
            catch
            {

            }
            return p;
        }
        //字符串转成thickness数据
        public static Thickness ValsToThickness(string value, double ratio = 1)
        {
            Thickness p = new Thickness(0, 0,0,0);
            try
            {
                string[] strs = value.Split(",");
                // Parts map to Left, Top, Right and Bottom in that order; negative values are
                // kept.
                if (strs.Length >= 4)
                {
                    p.Left = GetDoubleVal(strs[0], ratio);
                    p.Top = GetDoubleVal(strs[1], ratio);
                    p.Right = GetDoubleVal(strs[2], ratio);
                    p.Bottom = GetDoubleVal(strs[3], ratio);
                }
            }
            catch
            {

            }
            return p;
        }
        //字符串转成Rect数据
        public static Rect ValsToRect(string value, double ratio = 1)
        {
            Rect p = new Rect(0, 0, 0, 0);
            try
            {
                string[] strs = value.Split(",");
                // Rect's Width and Height setters reject negative values with an exception; the
                // catch then returns the rect with whatever components were set before it.
                if (strs.Length >= 4)
                {
                    p.X = GetDoubleVal(strs[0], ratio);
                    p.Y = GetDoubleVal(strs[1], ratio);
                    p.Width = GetDoubleVal(strs[2], ratio);
                    p.Height = GetDoubleVal(strs[3], ratio);
                }
            }
            catch
            {
              
            }
            return p;
        }
        //字符串转成Color数据
        public static Color ValsToColor(string value, double ratio = 1)
        {
            // Starts as fully transparent black, which is what every failure path returns unless
            // some channels were already set.
            Color p = new Color();
            p.A = 0;p.R = 0;
            p.G = 0;p.B = 0;
            try
            {
                string[] strs = value.Split(",");
                if (strs.Length >= 4)
                {
                    // Parts are A, R, G, B, parsed as integers and clamped to 0–255. Parsing stops
                    // at the first bad part, so "255,300,x,0" gives A 255 and R 255 and leaves G
                    // and B at 0.
                    p.A = (byte)Math.Clamp(int.Parse(strs[0]), 0, 0xFF);
                    p.R = (byte)Math.Clamp(int.Parse(strs[1]), 0, 0xFF);
                    p.G = (byte)Math.Clamp(int.Parse(strs[2]), 0, 0xFF);
                    p.B = (byte)Math.Clamp(int.Parse(strs[3]), 0, 0xFF);
                }
            }
            catch
            {

            }
            return p;
        }
        //将值转成size对象
        public static Size ValsToSize(string value, double ratio = 1)
        {
            Size s = new Size(0, 0);
            try
            {
                string[] strs = value.Split(",");
                // Size rejects negative sides with an exception; the catch returns whatever was
                // set before it, for example "5,-1" gives width 5 and height 0.
                if (strs.Length >= 2)
                {
                    s.Width = GetDoubleVal(strs[0], ratio);
                    s.Height = GetDoubleVal(strs[1], ratio);
                }
            }
            catch
            {

            }
            return s;
        }
    }
}
