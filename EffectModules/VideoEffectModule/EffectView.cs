using CydeRel;
using EffectConfigModule;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VideoEffectModule
{
    /// <summary>
    /// VideoEffectModule_v1.0 (also built as the mpveffectmodule.dll stand-in): plays the video its
    /// command or a switch names, or the one a design's config file holds, filling the monitor and
    /// looping.
    /// </summary>
    public class EffectView : UserControl
    {
        const string ConfigJson = @"{
  ""VideoPath"": { ""type"": ""folderSelect"", ""text"": ""视频"", ""value"": """" },
  ""Volume"": { ""type"": ""slider"", ""text"": ""音量"", ""value"": 0, ""min"": 0, ""max"": 100, ""tick"": 1 }
}";
        MediaElement _media = new MediaElement { Stretch = Stretch.UniformToFill, LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual };
        EffectConfigInfo _effectConfig;
        MultiConfigWindow _configWindow;
        bool _start;

        public EffectView(int monitorIndex, string dllPath)
        {
            _media.MediaEnded += (s, e) =>
            {
                _media.Position = TimeSpan.Zero;
                _media.Play();
            };
            Content = _media;
            _effectConfig = EffectConfigTool.EffectConfigParseString(ConfigJson, dllPath, "VideoEffectModule_v1.0", monitorIndex, EffectConfigInfo.TYPE_VIDEO);
            _effectConfig.SetConfigAction(OnValueChange, o => Refresh());
        }

        internal void NotifyEffect(Dictionary<string, object> cfg)
        {
            switch (cfg["command"].ToString())
            {
                case "init":
                    if (cfg.ContainsKey("infos")) Load(cfg["infos"].ToString());
                    break;
                case "start":
                    _start = true;
                    Visibility = Visibility.Visible;
                    _media.Play();
                    break;
                case "stop":
                case "exit":
                    _start = false;
                    _media.Pause();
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
        /// A .cfg is a saved config (a design's); anything else is the video itself.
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
                _effectConfig.items.FirstOrDefault(it => it.key == "VideoPath")?.SetValue(path);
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
                    case "VideoPath":
                        if (File.Exists(value) && _media.Source?.LocalPath != value)
                        {
                            _media.Source = new Uri(value);
                            if (_start) _media.Play();
                        }
                        break;
                    case "Volume":
                        _media.Volume = double.Parse(value) / 100;
                        break;
                }
            }
            catch
            {
            }
        }
    }
}
