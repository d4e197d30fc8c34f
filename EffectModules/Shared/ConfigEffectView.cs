/*
 * Common base of the image and video views: it builds their EffectConfigInfo from the module's
 * JSON, takes the host's commands and replays config values into the subclass. Every value reaches
 * the view through OnValueChange, whether it comes from the config window, a loaded .cfg or a new
 * path, and Refresh sends all items again after each load.
 */
using CydeRel;
using EffectConfigModule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EffectModules
{
    /// <summary>
    /// What the image and video modules share: their config through EffectConfigModule and the
    /// host's commands. The command or a switch names the file to show, or a design's config file.
    /// </summary>
    public abstract class ConfigEffectView : UserControl
    {
        protected EffectConfigInfo _effectConfig;
        MultiConfigWindow _configWindow;
        /// <summary>
        /// The key of the item that a plain file path from the host is stored in.
        /// </summary>
        readonly string _pathKey;

        protected ConfigEffectView(string configJson, string pathKey, string effectName, int effectType, int monitorIndex, string dllPath)
        {
            _pathKey = pathKey;
            _effectConfig = EffectConfigTool.EffectConfigParseString(configJson, dllPath, effectName, monitorIndex, effectType);
            // Item changes go to OnValueChange; the second action replays all items through
            // Refresh.
            _effectConfig.SetConfigAction(OnValueChange, o => Refresh());
        }

        protected abstract void OnValueChange(string key, string value);

        protected virtual void Start()
        {
            Visibility = Visibility.Visible;
        }

        protected virtual void Stop()
        {
            Visibility = Visibility.Hidden;
        }

        internal void NotifyEffect(Dictionary<string, object> cfg)
        {
            // A cfg without "command" throws here; EffectViewImpl.NotifyEffect catches it.
            switch (cfg["command"].ToString())
            {
                case "init":
                    if (cfg.ContainsKey("infos")) Load(cfg["infos"].ToString());
                    break;
                case "start":
                    Start();
                    break;
                case "stop":
                case "exit":
                    Stop();
                    break;
                case "config":
                case "design":
                    // The config and design commands open the same window; the old one is closed
                    // first so only one edits the config.
                    _configWindow?.Close();
                    _configWindow = new MultiConfigWindow();
                    _configWindow.SetDataContext(_effectConfig);
                    _configWindow.Show();
                    break;
                case "saveconfig":
                    // Without a "path" the empty string is passed on.
                    EffectConfigTool.SaveConfig(_effectConfig, cfg.ContainsKey("path") ? cfg["path"].ToString() : "");
                    break;
                case "switch":
                    if (cfg.ContainsKey("path")) Load(cfg["path"].ToString());
                    break;
            }
        }

        /// <summary>
        /// A .cfg is a saved config (a design's); anything else is the file itself.
        /// </summary>
        void Load(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // For example "D:\x\a.CFG" loads as a config and "D:\x\a.mp4" becomes the value of the
            // _pathKey item; with no such item nothing is set, but Refresh still runs.
            if (path.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase))
            {
                _effectConfig.LoadConfigPath(path);
            }
            else
            {
                _effectConfig.items.FirstOrDefault(it => it.key == _pathKey)?.SetValue(path);
            }
            Refresh();
        }

        protected void Refresh()
        {
            foreach (var it in _effectConfig.items)
            {
                OnValueChange(it.key, it.GetValue());
            }
        }
    }
}
