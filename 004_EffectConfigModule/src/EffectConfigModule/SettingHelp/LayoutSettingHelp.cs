/*
 * Turns a JSON layout description into a size and a margin for an element inside a parent of known
 * size. The result is either applied to the element directly or handed back through ref
 * parameters. Every method deserializes a layoutInfo, picks one of three sizing modes from
 * sizeRatioType, then centres the result in the parent and shifts it by a ratio or pixel offset.
 * The FrameworkElement overloads only read the parent's ActualWidth and ActualHeight and forward
 * to the Size-based overloads, and the Ex variants add an overall scale factor and a final point
 * offset. SetLayouChange reports its outcome as a string, the others as a bool.
 */
using CydeRel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace EffectConfigModule.SettingHelp
{
    //布局设置
    public class LayoutSettingHelp
    {
        //设置布局发生变化
        public static string SetLayouChange(string value, FrameworkElement element)
        {
            // Any exception, such as malformed JSON, a null parent or a parent that is not a
            // FrameworkElement, is caught and its full text is returned instead of "success".
            try
            {
                // Null or empty input is reported with a fixed message and leaves the element
                // untouched.
                if (string.IsNullOrEmpty(value)) return "value is null";
                layoutInfo info = System.Text.Json.JsonSerializer.Deserialize<layoutInfo>(value);
                // A JSON literal null deserializes to null; the method then changes nothing but
                // still returns "success".
                if (info != null)
                {
                    FrameworkElement ParentFm = (FrameworkElement)element.Parent;
                    // Before the parent has been laid out its ActualWidth and ActualHeight are 0,
                    // so ratio-based sizes and the centring offset come out as 0.
                    Size totalSize = new Size(ParentFm.ActualWidth, ParentFm.ActualHeight);
                    Size curSize = new Size(element.ActualWidth, element.ActualHeight);
                    Size newSize = new Size(0, 0);
                    // Mode 1 sizes from the width and derives the height, mode 2 sizes from the
                    // height and derives the width, and any other value sets both independently.
                    switch (info.sizeRatioType)
                    {
                        case 1:
                            // With sizeUnitType 0 the ratio is in thousandths of the parent:
                            // widthRatio 500 on a 1920-wide parent gives 960. Any other unit type
                            // takes the pixel value as is.
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Width = totalSize.Width * info.widthRatio * 0.001;
                            }
                            else
                            {
                                newSize.Width = info.widthPixel;
                            }
                            // A positive whRatio adds whRatio percent to the width, while a zero
                            // or negative one subtracts |whRatio| thousandths. Width 200 with
                            // whRatio 50 gives height 300, and with whRatio -200 it gives 160.
                            // Below -1000 the height would be negative, which WPF's Size rejects
                            // with an exception that ends in the catch.
                            if (info.whRatio > 0)
                            {
                                newSize.Height = newSize.Width * (1 + info.whRatio / 100.0f);
                            }
                            else
                            {
                                newSize.Height = newSize.Width * (1 - Math.Abs(info.whRatio) / 1000.0f);
                            }
                            break;
                        case 2:
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Height = totalSize.Height * info.heightRatio * 0.001;
                            }
                            else
                            {
                                newSize.Height = info.heightPixel;
                            }
                            // Same rule as the width-driven case with the axes swapped: height 100
                            // with hwRatio 20 gives width 120.
                            if (info.hwRatio > 0)
                            {
                                newSize.Width = newSize.Height * (1 + info.hwRatio / 100.0f);
                            }
                            else
                            {
                                newSize.Width = newSize.Height * (1 - Math.Abs(info.hwRatio) / 1000.0f);
                            }
                            break;
                        default:
                            // Both sides are taken independently, either as thousandths of the
                            // matching parent side or as plain pixels.
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Width = totalSize.Width * info.widthRatio * 0.001;
                                newSize.Height = totalSize.Height * info.heightRatio * 0.001;
                            }
                            else
                            {
                                newSize.Width = info.widthPixel;
                                newSize.Height = info.heightPixel;
                            }
                            break;
                    }
                    // The comparison is against the rendered ActualWidth/ActualHeight; Width and
                    // Height are written only when the computed size differs from them.
                    if (curSize != newSize)
                    {
                        element.Width = newSize.Width;
                        element.Height = newSize.Height;
                    }
                    // Left/Top alignment makes the Left and Top margins act as an absolute offset
                    // from the parent's top-left corner.
                    if (element.HorizontalAlignment != HorizontalAlignment.Left) element.HorizontalAlignment = HorizontalAlignment.Left;
                    if (element.VerticalAlignment != VerticalAlignment.Top) element.VerticalAlignment = VerticalAlignment.Top;
                    // Right and Bottom margins of minus the parent size widen the layout slot, so
                    // a large Left or Top offset does not shrink the room left for the set Width
                    // and Height.
                    Thickness newMargin = new Thickness(0, 0, -totalSize.Width, -totalSize.Height);
                    // defMargin is the Left/Top offset that centres the element: a 200-wide
                    // element in a 1000-wide parent gives 400.
                    Point defMargin = new Point((totalSize.Width - newSize.Width) / 2, (totalSize.Height - newSize.Height) / 2);
                    // With posUnitType 0 the ratio moves the element in five-hundredths of the
                    // centring offset. horRatio 250 gives 400 + 0.5 × 400 = 600, 500 puts the
                    // right edge on the parent's right edge, and -500 puts the left edge on the
                    // parent's left edge.
                    if (info.posUnitType == 0)
                    {
                        newMargin.Left = defMargin.X + info.horRatio / 500.0f * defMargin.X;
                        newMargin.Top = defMargin.Y + (info.verRatio / 500.0f) * defMargin.Y;
                    }
                    else
                    {
                        // Pixel offsets are measured from the centred position, not from the
                        // parent's corner.
                        newMargin.Left = defMargin.X + info.horPixel;
                        newMargin.Top = defMargin.Y + info.verPixel;
                    }
                    // The margin is assigned only when it actually changes.
                    if (newMargin != element.Margin)
                    {
                        element.Margin = newMargin;
                    }
                }
                return "success";
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        //获取新的布局信息
        public static bool GetNewLayouInfo(string value, Size totalSize, Size curSize, ref Size newSize, ref Thickness newMargin)
        {
            // Same computation as SetLayouChange, but no element is touched: the result goes to
            // newSize and newMargin, and any exception gives false.
            try
            {
                // Null or empty input gives false and leaves both ref values as passed.
                if (string.IsNullOrEmpty(value)) return false;
                layoutInfo info = System.Text.Json.JsonSerializer.Deserialize<layoutInfo>(value);
                // A JSON null skips the computation yet returns true, leaving newSize and
                // newMargin as the caller passed them.
                if (info != null)
                {
                    // newSize is reset here, so the caller's incoming value never feeds into the
                    // result; totalSize alone drives the ratio modes.
                    newSize = new Size(0, 0);
                    switch (info.sizeRatioType)
                    {
                        case 1:
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Width = totalSize.Width * info.widthRatio * 0.001;
                            }
                            else
                            {
                                newSize.Width = info.widthPixel;
                            }
                            if (info.whRatio > 0)
                            {
                                newSize.Height = newSize.Width * (1 + info.whRatio / 100.0f);
                            }
                            else
                            {
                                newSize.Height = newSize.Width * (1 - Math.Abs(info.whRatio) / 1000.0f);
                            }
                            break;
                        case 2:
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Height = totalSize.Height * info.heightRatio * 0.001;
                            }
                            else
                            {
                                newSize.Height = info.heightPixel;
                            }
                            if (info.hwRatio > 0)
                            {
                                newSize.Width = newSize.Height * (1 + info.hwRatio / 100.0f);
                            }
                            else
                            {
                                newSize.Width = newSize.Height * (1 - Math.Abs(info.hwRatio) / 1000.0f);
                            }
                            break;
                        default:
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Width = totalSize.Width * info.widthRatio * 0.001;
                                newSize.Height = totalSize.Height * info.heightRatio * 0.001;
                            }
                            else
                            {
                                newSize.Width = info.widthPixel;
                                newSize.Height = info.heightPixel;
                            }
                            break;
                    }
                    // The margin assumes the element is aligned Left and Top, as SetLayouChange
                    // arranges; this method does not set alignment itself.
                    newMargin = new Thickness(0, 0, -totalSize.Width, -totalSize.Height);
                    Point defMargin = new Point((totalSize.Width - newSize.Width) / 2, (totalSize.Height - newSize.Height) / 2);
                    if (info.posUnitType == 0)
                    {
                        newMargin.Left = defMargin.X + info.horRatio / 500.0f * defMargin.X;
                        newMargin.Top = defMargin.Y + (info.verRatio / 500.0f) * defMargin.Y;
                    }
                    else
                    {
                        newMargin.Left = defMargin.X + info.horPixel;
                        newMargin.Top = defMargin.Y + info.verPixel;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        //获取新的布局信息
        public static bool GetNewLayouInfo(string value, FrameworkElement element, ref Size newSize, ref Thickness newMargin)
        {
            try
            {
                // Reads the parent's rendered size and forwards to the Size-based overload; a null
                // parent or one that is not a FrameworkElement throws here and gives false.
                FrameworkElement ParentFm = (FrameworkElement)element.Parent;
                Size totalSize = new Size(ParentFm.ActualWidth, ParentFm.ActualHeight);
                Size curSize = new Size(element.ActualWidth, element.ActualHeight);
                return GetNewLayouInfo(value, totalSize, curSize, ref newSize, ref newMargin);
            }
            catch (Exception)
            {
                return false;
            }
        }
        //获取新的布局信息
        public static bool GetNewLayouInfoEx(string value, Size totalSize, Size curSize, double sizeRatio,Point offset, ref Size newSize, ref Thickness newMargin)
        {
            // Extends GetNewLayouInfo with a global scale and a final offset, applied in that
            // order after the three sizing modes.
            try
            {
                if (string.IsNullOrEmpty(value)) return false;
                layoutInfo info = System.Text.Json.JsonSerializer.Deserialize<layoutInfo>(value);
                if (info != null)
                {
                    newSize = new Size(0, 0);
                    switch (info.sizeRatioType)
                    {
                        case 1:
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Width = totalSize.Width * info.widthRatio * 0.001;
                            }
                            else
                            {
                                newSize.Width = info.widthPixel;
                            }
                            if (info.whRatio > 0)
                            {
                                newSize.Height = newSize.Width * (1 + info.whRatio / 100.0f);
                            }
                            else
                            {
                                newSize.Height = newSize.Width * (1 - Math.Abs(info.whRatio) / 1000.0f);
                            }
                            break;
                        case 2:
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Height = totalSize.Height * info.heightRatio * 0.001;
                            }
                            else
                            {
                                newSize.Height = info.heightPixel;
                            }
                            if (info.hwRatio > 0)
                            {
                                newSize.Width = newSize.Height * (1 + info.hwRatio / 100.0f);
                            }
                            else
                            {
                                newSize.Width = newSize.Height * (1 - Math.Abs(info.hwRatio) / 1000.0f);
                            }
                            break;
                        default:
                            if (info.sizeUnitType == 0)
                            {
                                newSize.Width = totalSize.Width * info.widthRatio * 0.001;
                                newSize.Height = totalSize.Height * info.heightRatio * 0.001;
                            }
                            else
                            {
                                newSize.Width = info.widthPixel;
                                newSize.Height = info.heightPixel;
                            }
                            break;
                    }
                    // sizeRatio scales both sides by 1 + |sizeRatio|, dividing when it is negative
                    // and multiplying otherwise. For a 200-wide size, 0.5 gives 300, -0.5 gives
                    // about 133, and 0 leaves it unchanged.
                    if (sizeRatio < 0)
                    {
                        newSize.Width = newSize.Width / (1 + Math.Abs(sizeRatio));
                        newSize.Height = newSize.Height / (1 + Math.Abs(sizeRatio));
                    }
                    else
                    {
                        newSize.Width = newSize.Width * (1 + Math.Abs(sizeRatio));
                        newSize.Height = newSize.Height * (1 + Math.Abs(sizeRatio));
                    }
                    newMargin = new Thickness(0, 0, -totalSize.Width, -totalSize.Height);
                    // Centring uses the scaled size, so the scaled element is still centred in the
                    // parent before any ratio or pixel shift.
                    Point defMargin = new Point((totalSize.Width - newSize.Width) / 2, (totalSize.Height - newSize.Height) / 2);
                    if (info.posUnitType == 0)
                    {
                        newMargin.Left = defMargin.X + info.horRatio / 500.0f * defMargin.X;
                        newMargin.Top = defMargin.Y + (info.verRatio / 500.0f) * defMargin.Y;
                    }
                    else
                    {
                        newMargin.Left = defMargin.X + info.horPixel;
                        newMargin.Top = defMargin.Y + info.verPixel;
                    }
                    // offset is added last, so it moves the element by plain pixels regardless of
                    // posUnitType or sizeRatio.
                    newMargin.Left = newMargin.Left + offset.X;
                    newMargin.Top = newMargin.Top + offset.Y;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        //获取新的布局信息
        public static bool GetNewLayouInfoEx(string value, FrameworkElement element,double sizeRatio, Point offset, ref Size newSize, ref Thickness newMargin)
        {
            try
            {
                // Same forwarding as the non-Ex overload, with sizeRatio and offset passed through
                // unchanged.
                FrameworkElement ParentFm = (FrameworkElement)element.Parent;
                Size totalSize = new Size(ParentFm.ActualWidth, ParentFm.ActualHeight);
                Size curSize = new Size(element.ActualWidth, element.ActualHeight);
                return GetNewLayouInfoEx(value, totalSize, curSize, sizeRatio,offset, ref newSize, ref newMargin);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
