using CydeRel;
using EffectConfigModule;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DefaultEffectModule
{
    /// <summary>
    /// DefaultEffectModule_v1.0: a static image filling the monitor, flipped and tinted as its
    /// config says. The command or a switch names the image, or a design's config file.
    /// </summary>
    public class EffectView : UserControl
    {
        const string ConfigJson = @"{
  ""ImagePath"": { ""type"": ""folderSelect"", ""text"": ""图片"", ""value"": """" },
  ""FlipX"": { ""type"": ""checkbox"", ""text"": ""水平翻转"", ""value"": false },
  ""FlipY"": { ""type"": ""checkbox"", ""text"": ""垂直翻转"", ""value"": false },
  ""Color"": { ""type"": ""color"", ""text"": ""颜色"", ""value"": ""#00000000"" }
}";
        Image _image = new Image { Stretch = Stretch.UniformToFill, RenderTransformOrigin = new Point(0.5, 0.5) };
        ScaleTransform _flip = new ScaleTransform();
        Border _tint = new Border();
        EffectConfigInfo _effectConfig;
        MultiConfigWindow _configWindow;

        public EffectView(int monitorIndex, string dllPath)
        {
            _image.RenderTransform = _flip;
            var grid = new Grid();
            grid.Children.Add(_image);
            grid.Children.Add(_tint);
            Content = grid;
            _effectConfig = EffectConfigTool.EffectConfigParseString(ConfigJson, dllPath, "DefaultEffectModule_v1.0", monitorIndex, EffectConfigInfo.TYPE_PROGRAM);
            _effectConfig.SetConfigAction(OnValueChange, o => Refresh());
            Refresh();
        }

        internal void NotifyEffect(Dictionary<string, object> cfg)
        {
            switch (cfg["command"].ToString())
            {
                case "init":
                    if (cfg.ContainsKey("infos")) Load(cfg["infos"].ToString());
                    break;
                case "start":
                    Visibility = Visibility.Visible;
                    break;
                case "stop":
                case "exit":
                    Visibility = Visibility.Hidden;
                    break;
                case "config":
                case "design":
                    _configWindow?.Close();
                    _configWindow = new MultiConfigWindow();
                    _configWindow.SetDataContext(_effectConfig);
                    _configWindow.Show();
                    break;
                case "saveconfig":
                    EffectConfigTool.SaveConfig(_effectConfig, cfg.ContainsKey("path") ? cfg["path"].ToString() : "");
                    break;
                case "switch":
                    if (cfg.ContainsKey("path")) Load(cfg["path"].ToString());
                    break;
            }
        }

        /// <summary>
        /// A .cfg is a saved config (a design's); anything else is the image itself.
        /// </summary>
        void Load(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (path.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase))
            {
                _effectConfig.LoadConfigPath(path);
            }
            else
            {
                _effectConfig.items.FirstOrDefault(it => it.key == "ImagePath")?.SetValue(path);
            }
            Refresh();
        }

        void Refresh()
        {
            foreach (var it in _effectConfig.items)
            {
                OnValueChange(it.key, it.GetValue());
            }
        }

        void OnValueChange(string key, string value)
        {
            try
            {
                switch (key)
                {
                    case "ImagePath":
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
                        _flip.ScaleX = bool.Parse(value) ? -1 : 1;
                        break;
                    case "FlipY":
                        _flip.ScaleY = bool.Parse(value) ? -1 : 1;
                        break;
                    case "Color":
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
