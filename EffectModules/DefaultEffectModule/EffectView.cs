/*
 * Shows one image scaled to fill the monitor, mirrored and overlaid with a colour as the config
 * says. The base class parses ConfigJson into the config and calls OnValueChange once per item, at
 * construction and after each load or switch, and each of the four keys has a case here.
 */
using CydeRel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EffectModules
{
    /// <summary>
    /// DefaultEffectModule_v1.0: a static image filling the monitor, flipped and tinted as its
    /// config says.
    /// </summary>
    public class EffectView : ConfigEffectView
    {
        const string ConfigJson = @"{
  ""ImagePath"": { ""type"": ""folderSelect"", ""text"": ""图片"", ""value"": """" },
  ""FlipX"": { ""type"": ""checkbox"", ""text"": ""水平翻转"", ""value"": false },
  ""FlipY"": { ""type"": ""checkbox"", ""text"": ""垂直翻转"", ""value"": false },
  ""Color"": { ""type"": ""color"", ""text"": ""颜色"", ""value"": ""#00000000"" }
}";
        /// <summary>
        /// A centre origin lets a -1 scale mirror the image in place instead of moving it off
        /// screen.
        /// </summary>
        Image _image = new Image { Stretch = Stretch.UniformToFill, RenderTransformOrigin = new Point(0.5, 0.5) };
        ScaleTransform _flip = new ScaleTransform();
        Border _tint = new Border();

        public EffectView(int monitorIndex, string dllPath)
            : base(ConfigJson, "ImagePath", "DefaultEffectModule_v1.0", EffectConfigInfo.TYPE_PROGRAM, monitorIndex, dllPath)
        {
            _image.RenderTransform = _flip;
            var grid = new Grid();
            grid.Children.Add(_image);
            // Added after the image, so the tint border is drawn over it.
            grid.Children.Add(_tint);
            Content = grid;
            // Applies the config's starting values now that the controls exist.
            Refresh();
        }

        protected override void OnValueChange(string key, string value)
        {
            try
            {
                switch (key)
                {
                    case "ImagePath":
                        // A missing file keeps the image already shown; OnLoad decodes the whole
                        // file at EndInit instead of on demand.
                        if (File.Exists(value))
                        {
                            var bmp = new BitmapImage();
                            bmp.BeginInit();
                            bmp.CacheOption = BitmapCacheOption.OnLoad;
                            bmp.UriSource = new Uri(value);
                            bmp.EndInit();
                            _image.Source = bmp;
                        }
                        break;
                    case "FlipX":
                        // bool.Parse takes "True" or "false" in any case; -1 mirrors around the
                        // centre.
                        _flip.ScaleX = bool.Parse(value) ? -1 : 1;
                        break;
                    case "FlipY":
                        _flip.ScaleY = bool.Parse(value) ? -1 : 1;
                        break;
                    case "Color":
                        // For example "#80FF0000" puts half-transparent red over the image; a
                        // value the converter rejects throws and is swallowed below, leaving the
                        // old tint.
                        _tint.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
                        break;
                }
            }
            catch
            {
            }
        }
    }
}
