using RenvaNia;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace WelmeVan
{
    /// <summary>
    /// The effect window of one monitor, used in-process (bMultiprocess false) and by RalvaZa.exe.
    /// It loads the effect dll through EffectPluginMgr, shows the view CreateView returns and drives
    /// it with NotifyEffect; plugins are shown over it (in a transparent child window when they
    /// float, since a web or mpv effect draws over WPF content).
    /// </summary>
    public class DefaultEffectWindow : RalvaZa.EffectWindow
    {
        string _guid;
        int _monitorIndex;
        string _dllPath = "";
        EffectPlugItem _effect;
        FrameworkElement _effectView;
        Grid _root = new Grid();
        Window _floatWindow;
        Dictionary<string, EffectPlugItem> _plugins = new Dictionary<string, EffectPlugItem>();
        Dictionary<string, FrameworkElement> _pluginViews = new Dictionary<string, FrameworkElement>();

        public DefaultEffectWindow(string guid, int monitorIndex)
        {
            // The effect modules keep one view per guid: an empty one (single-process mode) gets a new one.
            _guid = string.IsNullOrEmpty(guid) ? Guid.NewGuid().ToString("N") : guid;
            _monitorIndex = monitorIndex;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Background = Brushes.Black;
            Content = _root;
        }

        public override void SetEffect(string dllPath)
        {
            SetEffect(dllPath, "");
        }

        /// <summary>
        /// The same dll only starts again (after Stop and Hide); another dll ends the current view
        /// and starts the new one with command as its infos.
        /// </summary>
        public void SetEffect(string dllPath, string command)
        {
            if (_effect != null && string.Compare(_dllPath, dllPath, true) == 0)
            {
                Start();
                return;
            }
            Notify(_effect, "exit");
            if (_effectView != null)
            {
                _root.Children.Remove(_effectView);
            }
            _dllPath = dllPath;
            _effect = EffectPluginMgr.Instance.LoadEffect(dllPath);
            if (_effect == null)
            {
                LogHelper.LogError("load effect failed: " + dllPath);
                return;
            }
            _effectView = CreateView(_effect);
            if (_effectView != null)
            {
                _root.Children.Insert(0, _effectView);
            }
            Init(_effect, command, false);
            Notify(_effect, "start");
        }

        public override void SwitchEffect(string strPath, int iReserve)
        {
            Notify(_effect, "switch", strPath);
        }
        public override void Start()
        {
            Notify(_effect, "start");
        }
        public override void Stop()
        {
            Notify(_effect, "stop");
        }
        public override void ShowConfig()
        {
            Notify(_effect, "config");
        }
        public override void ShowDesign()
        {
            Notify(_effect, "design");
        }
        /// <summary>
        /// The effect and every running plugin save their current config as the default.
        /// </summary>
        public override void SaveConfigToDefault()
        {
            Notify(_effect, "saveconfig", "");
            foreach (var it in _plugins.Values)
            {
                Notify(it, "saveconfig", "");
            }
        }

        /// <summary>
        /// Loads the plugin dll, places its view and starts it; bPowerOn false stops and removes it.
        /// </summary>
        public void LoadPlugin(string key, string path, string command, bool bPowerOn, bool isFloatWindow)
        {
            if (!bPowerOn)
            {
                if (_plugins.ContainsKey(key))
                {
                    Notify(_plugins[key], "stop");
                    (_pluginViews[key]?.Parent as Panel)?.Children.Remove(_pluginViews[key]);
                    _plugins.Remove(key);
                    _pluginViews.Remove(key);
                }
                return;
            }
            if (_plugins.ContainsKey(key))
            {
                return;
            }
            var item = EffectPluginMgr.Instance.LoadEffect(path);
            if (item == null)
            {
                LogHelper.LogError("load plugin failed: " + path);
                return;
            }
            var view = CreateView(item);
            if (view != null)
            {
                (isFloatWindow ? GetFloatPanel() : _root).Children.Add(view);
            }
            _plugins[key] = item;
            _pluginViews[key] = view;
            Init(item, command, isFloatWindow);
            Notify(item, "start");
        }
        public void ShowPluginConfig(string key)
        {
            if (_plugins.ContainsKey(key)) Notify(_plugins[key], "config");
        }
        public void SwitchPluginConfig(string key, string path)
        {
            if (_plugins.ContainsKey(key)) Notify(_plugins[key], "switch", path);
        }
        public void SavePluginConfig(string key, string path)
        {
            if (_plugins.ContainsKey(key)) Notify(_plugins[key], "saveconfig", path);
        }

        /// <summary>
        /// A transparent window made a child of this one and laid over its whole area, so floating
        /// plugins stay above an effect that draws in its own window.
        /// </summary>
        Grid GetFloatPanel()
        {
            if (_floatWindow == null)
            {
                _floatWindow = new Window
                {
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = Brushes.Transparent,
                    ShowInTaskbar = false,
                    ResizeMode = ResizeMode.NoResize,
                    Content = new Grid()
                };
                var hwnd = new WindowInteropHelper(_floatWindow).EnsureHandle();
                ColkFx.Win32Desktop.Win32.SetParent(hwnd, new WindowInteropHelper(this).EnsureHandle());
                double dpi = AssistTools.Instance.GetDpiFromVisual(this);
                _floatWindow.Show();
                // HWND_TOP with SWP_SHOWWINDOW|SWP_NOACTIVATE, in this window's client pixels.
                ColkFx.Win32Desktop.Win32.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, (int)(ActualWidth * dpi), (int)(ActualHeight * dpi), 0x50);
            }
            return (Grid)_floatWindow.Content;
        }

        FrameworkElement CreateView(EffectPlugItem item)
        {
            try
            {
                return item.createViewMethod.Invoke(null, new object[] { _guid, _monitorIndex, item.pluginPath }) as FrameworkElement;
            }
            catch (Exception ex)
            {
                LogHelper.LogError("CreateView: " + ex.Message);
            }
            return null;
        }

        void Init(EffectPlugItem item, string infos, bool isFloatWindow)
        {
            double curDpi = 1;
            MonitorToolFunction.Instance.GetMonitorDpi(_monitorIndex, ref curDpi);
            Notify(item, "init", null, new Dictionary<string, object>
            {
                ["infos"] = infos ?? "",
                ["MainDpi"] = AssistTools.Instance.GetDpiFromVisual(this),
                ["CurDpi"] = curDpi,
                ["isFloatWindow"] = isFloatWindow
            });
        }

        void Notify(EffectPlugItem item, string command, string path = null, Dictionary<string, object> cfg = null)
        {
            if (item == null)
            {
                return;
            }
            cfg = cfg ?? new Dictionary<string, object>();
            cfg["guid"] = _guid;
            cfg["command"] = command;
            if (path != null)
            {
                cfg["path"] = path;
            }
            try
            {
                item.notifyMethod.Invoke(null, new object[] { cfg });
            }
            catch (Exception ex)
            {
                LogHelper.LogError("NotifyEffect " + command + ": " + ex.Message);
            }
        }
    }
}
