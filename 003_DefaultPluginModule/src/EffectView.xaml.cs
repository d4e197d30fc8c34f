/*
 * Hosts any number of clock controls, one per configuration key, inside the plugin panel, and
 * drives them from host commands and a settings model. On Loaded the embedded config.json is
 * parsed into an EffectConfigInfo whose callbacks route each edited value to the control for the
 * current key and rebuild all controls on request. refreshEffect keeps the "default" control,
 * ensures one control per multi-config head and pushes each item's stored value into it. A 30 ms
 * System.Timers.Timer, running only between "start" and "stop", calls each control's OnTimer on
 * the dispatcher, and the view's z-index follows the highest z-index among its controls.
 */
using EffectConfigModule;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Text;
using System.Timers;
using System.IO;
using DefaultPluginModule.Shaders;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using DefaultPluginModule.ViewModel;
using CydeRel;

namespace DefaultPluginModule
{
	/// <summary>
	/// EffectView.xaml 的交互逻辑
	/// </summary>
	public partial class EffectView : UserControl
    {
        public EffectConfigInfo _effectConfig = new EffectConfigInfo();
        public MultiConfigWindow? _configWindow = null;

        /// <summary>
        /// Checked on the timer thread; Start and Stop flip it together with the timer, so repeated
        /// commands do nothing.
        /// </summary>
        bool _start = false;

        double _timeTick = 0;

        public System.Timers.Timer _timer;
        bool _bCurFloatWindow = false;
        //读取文件保存位置大小的
        public Thickness _thickness = new Thickness(0.0, 0.0, 0.0, 0.0);
        //特效窗口重启之后的位置
        public Thickness _diythickness = new Thickness(0.0, 0.0, 0.0, 0.0);
        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so the loop over _pluginDict and each OnTimer
        /// call are queued onto the dispatcher, the same thread where the dictionary is changed.
        /// </summary>
        private void OnTimer(object? sender, ElapsedEventArgs? e)
        {
            if (_start)
            {
                Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    foreach (var plugin in _pluginDict)
                    {
                        plugin.Value.OnTimer();
                    }
                }); 
            }
        }

        private void Start()
        {
            if (!_start)
            {
                _start = !_start;
                _timer.Start();
                this.Visibility = Visibility.Visible;
            }
        }

        private void Stop()
        {
            if (_start)
            {
                _start = !_start;
                _timer.Stop();
                // Hidden keeps the view's layout space while it is not drawn, unlike Collapsed.
                this.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// With no items a message box is shown instead. Any open config window is closed and a
        /// fresh one is bound to _effectConfig on every call, so at most one window is open from
        /// here.
        /// </summary>
        void ShowConfig()
        {
            if (_effectConfig == null || _effectConfig.items.Count == 0)
            {
                System.Windows.MessageBox.Show("此特效没设置选项");
                return;
            }

            if (_configWindow != null)
            {
                _configWindow.Close();
                _configWindow = null;
            }

            if (_configWindow == null)
            {
                _configWindow = new MultiConfigWindow();
                _configWindow.SetDataContext(_effectConfig);
            }


            _configWindow.Closing += (s, e) =>
            {
            };
            _configWindow.Show();
        }
        private DefaultPluginModule.ViewModel.EffectViewModel vm;
        int _monitorIndex;
        double _mainDpi = 1;
        double _curDpi = 1;
        Dictionary<string, DefaultPluginModuleCtrl> _pluginDict = new Dictionary<string, DefaultPluginModuleCtrl>();
        string _dllPath = "";
        string _defaultCfgPath = "";
        /// <summary>
        /// The timer is created and wired here but stays idle until a "start" command. vm is the
        /// shared EffectViewModel singleton, so DPI and floating-window values written by "init"
        /// are seen by every clock control's font-size handling.
        /// </summary>
        public EffectView(int monitorIndex, string dllPath)
        {
            this._monitorIndex = monitorIndex;
            this.InitializeComponent();

            _dllPath = dllPath;
            _timer = new System.Timers.Timer(30);//创建定时器实例
            _timer.Elapsed += new ElapsedEventHandler(OnTimer);//定时器初始化
            vm = EffectViewModel.Instance;

            this.Loaded += new RoutedEventHandler(this.EffectView_Loaded);
            this.Unloaded += new RoutedEventHandler(this.EffectView_Unloaded);
            
        }

        private void EffectView_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A missing "command" key or a value of the wrong boxed type throws, and the catch below
        /// drops the rest of the command. Example: an int-boxed "MainDpi" fails the (double) unbox,
        /// so isFloatWindow and CurDpi are not applied either.
        /// </summary>
        internal void NotifyEffect(Dictionary<string, object> cfg)
        {
            try
            {
                if (cfg == null || cfg.Count == 0)
                {
                    return;
                }

                string sCmd = cfg["command"].ToString();
                switch (sCmd)
                {
                    case "init":
                        //获取特效的工作目录
                        if (cfg.ContainsKey("infos"))
                        {
                            // Loaded reads this path only if "init" arrives before it; a later
                            // "init" stores the path without loading it.
                            _defaultCfgPath = cfg["infos"].ToString();
                        }

                        if (cfg.ContainsKey("MainDpi"))
                        {
                            vm.MainDpi = (double)cfg["MainDpi"];
                        }

                        if (cfg.ContainsKey("isFloatWindow"))
                        {
                            vm.bCurFloatWindow = (bool)cfg["isFloatWindow"];
                        }

                        if (cfg.ContainsKey("CurDpi"))
                        {
                            vm.CurDpi = (double)cfg["CurDpi"];
                        }
                        break;
                    case "start":
                        Start();

                        break;
                    case "stop":
                        Stop();
                        break;
                    case "exit":
                        Stop();
                        break;
                    case "config":
                        ShowConfig();
                        break;
                    case "saveconfig":
                        //保存多套配置使用的
                        EffectConfigTool.SaveMultiConfig(_effectConfig, "", false);
                        if (cfg.ContainsKey("path"))
                        {
                            string path = cfg["path"].ToString();
                            if (!string.IsNullOrEmpty(path))
                            {
                                //保存多套配置使用的
                                EffectConfigTool.SaveMultiConfig(_effectConfig, path, true);
                            }
                        }
                        break;
                    case "switch":  //多套配置切换按钮,界面元素重新加载切换配置部分
                        if (cfg.ContainsKey("path"))
                        {
                            _defaultCfgPath = cfg["path"].ToString();
                            // Loads the chosen set into the model before every control is rebuilt
                            // from it.
                            _effectConfig.LoadConfigPath(_defaultCfgPath);
                            //刷新界面元素
                            refreshEffect();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                 return;
            }
        }




        void SetPluginPosition()
        {
        }

        /// <summary>
        /// Values edited in the config window go to the control of the currently selected set; an
        /// empty key means the "default" set.
        /// </summary>
        void OnConfigValueChange(string key, string value)
        {
            string cfgKey = _effectConfig.curConfigKey;
            if (string.IsNullOrEmpty(cfgKey))
            {
                cfgKey = "default";
            }

            OnValueChange(cfgKey, key, value);
        }


        /// <summary>
        /// Starting at −1 guarantees the first zIndex recomputation applies a value, since the
        /// computed maximum is never below 0.
        /// </summary>
        public int _curZIndex = -1;
        public void SetZIndex(int zIndex)
        {
            _curZIndex = zIndex;
            this.SetValue(Panel.ZIndexProperty, zIndex);
        }


        internal void MouseEvent(List<int> mouseEvent)
        {
            try
            {
                if(mouseEvent != null)
                {
                    int length = mouseEvent.Count;
                }
            }
            catch(Exception e)
            {

            }
        }



        /// <summary>
        /// Reads the embedded config.json as UTF-8, parses it into the multi-set model and
        /// registers the value, refresh and add/remove/switch callbacks. With a path saved by
        /// "init" the model loads it; otherwise refreshEffect builds the controls from defaults.
        /// Any exception ends the handler silently, keeping whatever was set up so far.
        /// </summary>
        private void EffectView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string sPackUrl = @"pack://application:,,,/DefaultPluginModule;Component/Resources/config.json";

                string cfginfo = "";
                Stream st = Application.GetResourceStream(new Uri(sPackUrl, UriKind.RelativeOrAbsolute)).Stream;
                using (StreamReader sr = new StreamReader(st, Encoding.UTF8))
                {
                    //文件的编码是utf-8
                    cfginfo = sr.ReadToEnd();
     
                    //装载配置页面所需要的配置项
                    _effectConfig = EffectConfigTool.EffectMultiConfigParseString(cfginfo, _dllPath, "DefaultPluginModule_v1.0", _monitorIndex, 1);

                    //有配置文件采用配置文件的，没有采用默认的
                    _effectConfig.SetConfigAction(OnConfigValueChange, refreshEffect);
                    _effectConfig.SetMultiConfigAction(OnAddCfg, OnRemoveCfg, OnSwtichCfg);

                    if (!string.IsNullOrEmpty(_defaultCfgPath))
                    {
                        _effectConfig.LoadConfigPath(_defaultCfgPath);
                    }
                    else
                    {
                        refreshEffect();
                    }

                }
            }
            catch
            {

            }
        }




        #region 模仿
        /// <summary>
        /// A key that already has a control is ignored; a new control is added to the dictionary
        /// and the panel, then receives every configured value.
        /// </summary>
        private void InsertNewPlugin(string key)
        {

            if (_pluginDict.ContainsKey(key))
            {
                return;
            }

            DefaultPluginModuleCtrl defaultPluginModuleCtrl = new DefaultPluginModuleCtrl();
            _pluginDict.Add(key, defaultPluginModuleCtrl);

            plugin.Children.Add(defaultPluginModuleCtrl);

            RefreshPlugin(key);

        }

        private void RemovePlugin(string key)
        {

            if (_pluginDict.ContainsKey(key))
            {
                plugin.Children.Remove(_pluginDict[key]);
                _pluginDict.Remove(key);
                return;
            }
        }

        /// <summary>
        /// Removes every control except the one under "default" from the panel and the dictionary;
        /// the default control stays displayed and keeps its state, so a later insert for that key
        /// is skipped.
        /// </summary>
        private void ResetPlugin()
        {
            Dictionary<string, DefaultPluginModuleCtrl> newPlugins = new Dictionary<string, DefaultPluginModuleCtrl>();
            foreach (var pair in _pluginDict)
            {
                if (pair.Key != "default")
                {
                    plugin.Children.Remove(pair.Value);
                }
                else
                {
                    newPlugins.Add(pair.Key, pair.Value);
                }
            }
            _pluginDict.Clear();
            _pluginDict = newPlugins;
        }

        /// <summary>
        /// Values for a key with no control are dropped. After a zIndex change the view takes the
        /// highest z-index of all its controls, floored at 0: controls at 2 and 5 give 5, a single
        /// control at −3 gives 0; SetZIndex runs only when that differs from the current value.
        /// </summary>
        private void OnValueChange(string cfgKey, string key, string value)
        {
            if (_pluginDict.ContainsKey(cfgKey))
            {
                _pluginDict[cfgKey].OnValueChange(key, value);
                if (string.Compare(key, "zIndex", true) == 0)
                {
                    //需要Zindex比较
                    int iMaxZIndex = 0;
                    foreach (var pair in _pluginDict)
                    {
                        iMaxZIndex = Math.Max(pair.Value.GetZIndex(), iMaxZIndex);
                    }
                    if (_curZIndex != iMaxZIndex)
                    {
                        SetZIndex(iMaxZIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Feeds each config item's value for this set, falling back to the item's default, through
        /// OnValueChange in item order.
        /// </summary>
        public void RefreshPlugin(string key)
        {
            foreach (var item in _effectConfig.items)
            {
                string value = _effectConfig.GetMultiValue(key, item.key, item.defaultValue);
                OnValueChange(key, item.key, value);
            }
        }

        /// <summary>
        /// Rebuilds from the model: non-default controls are dropped, then one control per head
        /// item is ensured and refreshed, so the surviving default control is fed all its values
        /// again.
        /// </summary>
        private void refreshEffect(object? obj = null)
        {
            ResetPlugin();
            foreach (var cfg in _effectConfig.vMultiConfigHeadItem)
            {
                InsertNewPlugin(cfg.key);
                RefreshPlugin(cfg.key);
            }
        }

        /// <summary>
        /// Model callback for a newly added set: creates and fills its control.
        /// </summary>
        private void OnAddCfg(string key)
        {
            InsertNewPlugin(key);
        }

        /// <summary>
        /// Model callback for a removed set: detaches its control without recomputing the view's
        /// z-index.
        /// </summary>
        private void OnRemoveCfg(string key)
        {
            RemovePlugin(key);
        }

        private void OnSwtichCfg(string obj)
        {
            //不作特殊处理
        }

        #endregion

        /// <summary>
        /// Re-runs layout for every control after the view resizes, queued on the dispatcher.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                foreach (var pair in _pluginDict)
                {
                    pair.Value.RefreshPostion();
                }
            });
        }
    }
}
