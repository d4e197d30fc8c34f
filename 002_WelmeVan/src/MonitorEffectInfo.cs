/*
 * Holds the playback state of one monitor and drives what it shows: an effect package, a video, a
 * web page, a saved design, a still image or an entry from a play list. Each Run method that takes
 * an item resets the shared state fields, picks the module DLL, and then either hands the monitor
 * to MainVM.UpdataMoitor when nothing runs or switches the running effect in place. RunEffect
 * launches the effect through an EffectService when bMultiprocess is set, or through an
 * EffectWindow otherwise, and the service's RunEffectSuccend event brings plugins back through
 * RunLastPluginList. Plugin on/off states live in several dictionaries (current, design, default
 * and a temporary snapshot) that the plugin methods copy between, often on background tasks. A
 * one-second timer counts down the auto-switch span and moves to the next play list item on the UI
 * dispatcher.
 */
using GalnoRel;
using RenvaNia;
using RalvaZa;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Pipes;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CydeRel;

namespace WelmeVan
{
    /// <summary>
    /// Every property setter goes through the base class Set with the property's own name.
    /// </summary>
    public class MonitorEffectInfo : ColkFx.UI.ViewModelBase
    {
        /// <summary>
        ///是否多进程，多进程要使用效果服务
        /// </summary>
        private bool _bMultiprocess = true;

        /// <summary>
        /// Defaults to true. RunEffect, StopEffect, SetEffectDllPath and ShowConfig branch on it
        /// between the EffectService and the in-process EffectWindow, while ShowDesign,
        /// SaveConfigToDefault and SwitchEffect act only when it is true.
        /// </summary>
        public bool bMultiprocess
        {
            get { return _bMultiprocess; }
            set { Set(nameof(bMultiprocess), ref _bMultiprocess, value); }
        }

        /// <summary>
        /// Service Name
        /// </summary>
        private string _sGuid = "";

        /// <summary>
        /// RunEffect fills it with a new GUID in "N" format (32 hex digits, no hyphens) the first
        /// time a service is created, and it is passed to both the service and the single-process
        /// window.
        /// </summary>
        public string sGuid
        {
            get { return _sGuid; }
            set { Set(nameof(sGuid), ref _sGuid, value); }
        }

        /// <summary>
        ///显示器下标
        /// </summary>
        private int _iMonitorIndex;

        /// <summary>
        /// Passed to the EffectService and EffectWindow constructors and to SetWindowToDeskTop, so
        /// it decides which monitor the effect is placed on.
        /// </summary>
        public int iMonitorIndex
        {
            get { return _iMonitorIndex; }
            set { Set(nameof(iMonitorIndex), ref _iMonitorIndex, value); }
        }

        /// <summary>
        ///效果服务
        /// </summary>
        public EffectService service;

        /// <summary>
        ///用户方案ID
        /// </summary>
        private long _iUserDesignId;

        /// <summary>
        /// A non-zero value, or a non-empty sUserDesignPath, marks a design run: RunEffect then
        /// replays the last design, and RunLastPluginList uses PluginDesign instead of the live
        /// plugin states.
        /// </summary>
        public long iUserDesignId
        {
            get { return _iUserDesignId; }
            set { Set(nameof(iUserDesignId), ref _iUserDesignId, value); }
        }

        private string _sUserDesignPath = "";

        public string sUserDesignPath
        {
            get { return _sUserDesignPath; }
            set { Set(nameof(sUserDesignPath), ref _sUserDesignPath, value); }
        }

        /// <summary>
        ///0效果包，1视频，2网站,3方案,4静止图片,5静止图片资源
        /// </summary>
        private int _iPlayType;

        /// <summary>
        /// RunLocalPackage, RunVideo, RunWebSit, RunDesign and RunStaticImage set this to 0, 1, 2,
        /// 3 and 4. Code 5 appears only as a play list item type.
        /// </summary>
        public int iPlayType
        {
            get { return _iPlayType; }
            set { Set(nameof(iPlayType), ref _iPlayType, value); }
        }

        private string _sPlayName = "";

        public string sPlayName
        {
            get { return _sPlayName; }
            set { Set(nameof(sPlayName), ref _sPlayName, value); }
        }

        /// <summary>
        ///是否开始效果
        /// </summary>
        private bool _bStartEffect;

        /// <summary>
        /// Every Run method sets it to true before calling MainVM.UpdataMoitor, and each reads it
        /// to choose between starting afresh and switching the running effect in place.
        /// StartAutoSwitch and SwitchEffectDll do nothing while it is false.
        /// </summary>
        public bool bStartEffect
        {
            get { return _bStartEffect; }
            set { Set(nameof(bStartEffect), ref _bStartEffect, value); }
        }

        #region 帮助判断状态的变量

        /// <summary>
        ///当前效果包key
        /// </summary>
        private string _sCurIdentifyKey = "";

        /// <summary>
        /// Identifies the loaded module. RunEffect and RunWebSit compare it exactly with
        /// "WebEffectModule_v1.0", while the other checks look for a module name anywhere in it,
        /// ignoring case.
        /// </summary>
        public string sCurIdentifyKey
        {
            get { return _sCurIdentifyKey; }
            set { Set(nameof(sCurIdentifyKey), ref _sCurIdentifyKey, value); }
        }

        /// <summary>
        ///当前效果包Dll路径
        /// </summary>
        private string _sEffectDll = "DefaultEffectModule.dll";

        /// <summary>
        /// Defaults to a bare file name. SetEffectDllPath falls back to the same name when neither
        /// the requested path nor the current path exists.
        /// </summary>
        public string sEffectDll
        {
            get { return _sEffectDll; }
            set { Set(nameof(sEffectDll), ref _sEffectDll, value); }
        }

        /// <summary>
        ///当前效果包名称
        /// </summary>
        private string _sEffectName = "DefaultEffect";

        public string sEffectName
        {
            get { return _sEffectName; }
            set { Set(nameof(sEffectName), ref _sEffectName, value); }
        }

        /// <summary>
        ///视频播放模块路径
        /// </summary>
        private string _sVideoPath = "";

        public string sVideoPath
        {
            get { return _sVideoPath; }
            set { Set(nameof(sVideoPath), ref _sVideoPath, value); }
        }

        /// <summary>
        ///当前网站存储的路径
        /// </summary>
        private string _sWebPath = "";

        public string sWebPath
        {
            get { return _sWebPath; }
            set { Set(nameof(sWebPath), ref _sWebPath, value); }
        }

        /// <summary>
        ///网站信息结构的json字符串
        /// </summary>
        private string _sWebInfo = "";

        /// <summary>
        /// Holds the web item serialized to JSON and then Base64-encoded by RunWebSit. For the web
        /// module, RunEffect passes this to the service instead of sConfigInfo.
        /// </summary>
        public string sWebInfo
        {
            get { return _sWebInfo; }
            set { Set(nameof(sWebInfo), ref _sWebInfo, value); }
        }

        /// <summary>
        ///附着效果包的数据json
        /// </summary>
        private string _sConfigInfo = "";

        /// <summary>
        /// The argument for service.Run in the non-web cases: a design's config path, a video path,
        /// or empty for a plain package.
        /// </summary>
        public string sConfigInfo
        {
            get { return _sConfigInfo; }
            set { Set(nameof(sConfigInfo), ref _sConfigInfo, value); }
        }

        /// <summary>
        ///是否本次运行为方案
        /// </summary>
        private bool _bCurRunDesign;

        /// <summary>
        /// Drives the cleanup at the start of RunLocalPackage, RunVideo, RunStaticImage and
        /// RunWebSit, which restore DefaultPluginDesign and stop the effect when leaving a design.
        /// </summary>
        public bool bCurRunDesign
        {
            get { return _bCurRunDesign; }
            set { Set(nameof(bCurRunDesign), ref _bCurRunDesign, value); }
        }

        /// <summary>
        ///是否有插件方案
        /// </summary>
        private bool _bHavePluginInfo;

        /// <summary>
        /// RunDesign sets it only when the design folder has a plugin list file. Together with a
        /// design id, it makes RunLastPluginList apply PluginDesign.
        /// </summary>
        public bool bHavePluginInfo
        {
            get { return _bHavePluginInfo; }
            set { Set(nameof(bHavePluginInfo), ref _bHavePluginInfo, value); }
        }

        /// <summary>
        ///方案附属的插件方案目录
        /// </summary>
        private string _sPluinDesignDir = "";

        /// <summary>
        /// The folder handed to SwitchPluginConfig for every enabled plugin. RunDesign points it at
        /// the design's plugin subfolder, and SwitchPluginGroup points it at the group folder.
        /// </summary>
        public string sPluinDesignDir
        {
            get { return _sPluinDesignDir; }
            set { Set(nameof(sPluinDesignDir), ref _sPluinDesignDir, value); }
        }

        /// <summary>
        ///是否显示方案设置
        /// </summary>
        private bool _bShowDesignBtn;

        public bool bShowDesignBtn
        {
            get { return _bShowDesignBtn; }
            set { Set(nameof(bShowDesignBtn), ref _bShowDesignBtn, value); }
        }

        /// <summary>
        ///当前正在运行的插件的数量
        /// </summary>
        private int _runningPluginCount;

        /// <summary>
        /// RefreshPluginCount recomputes it from vPluginPowerInfo after plugin changes.
        /// </summary>
        public int RunningPluginCount
        {
            get { return _runningPluginCount; }
            set { Set(nameof(RunningPluginCount), ref _runningPluginCount, value); }
        }

        #endregion 帮助判断状态的变量

        /// <summary>
        ///存储组内的播放队列
        /// </summary>
        private ObservableCollection<LocalPlayListItem> _vPlayList = new ObservableCollection<LocalPlayListItem>();

        /// <summary>
        /// RunPlayList removes an entry when its target no longer exists, except for effect
        /// packages. StartAutoSwitch refuses to run while this list is empty.
        /// </summary>
        public ObservableCollection<LocalPlayListItem> vPlayList
        {
            get { return _vPlayList; }
            set { Set(nameof(vPlayList), ref _vPlayList, value); }
        }

        /// <summary>
        ///插件功率状态
        /// </summary>
        private Dictionary<string, bool> _vPluginPowerInfo = new Dictionary<string, bool>();

        /// <summary>
        /// The power states this monitor last sent to the service, keyed by plugin identify key.
        /// SwitchPlugin writes it; the running count, the snapshot and RunLastPluginList read it.
        /// </summary>
        public Dictionary<string, bool> vPluginPowerInfo
        {
            get { return _vPluginPowerInfo; }
            set { Set(nameof(vPluginPowerInfo), ref _vPluginPowerInfo, value); }
        }

        /// <summary>
        ///缓存当前方案插件配置
        /// </summary>
        public Dictionary<string, bool> PluginDesign = new Dictionary<string, bool>();

        /// <summary>
        ///记录默认插件配置，方案插件关闭后的恢复
        /// </summary>
        private Dictionary<string, bool> _DefaultPluginDesign = new Dictionary<string, bool>();

        /// <summary>
        /// A snapshot of the global plugin list's bPowerOn values, taken by RunDesign when first
        /// entering a design and by SaveConfigToDefault. The non-design Run methods replay it when
        /// leaving a design.
        /// </summary>
        public Dictionary<string, bool> DefaultPluginDesign
        {
            get { return _DefaultPluginDesign; }
            set { Set(nameof(DefaultPluginDesign), ref _DefaultPluginDesign, value); }
        }

        /// <summary>
        ///是否保存上次插件记录
        /// </summary>
        private bool _bSaveLastPluginList;

        public bool bSaveLastPluginList
        {
            get { return _bSaveLastPluginList; }
            set { Set(nameof(bSaveLastPluginList), ref _bSaveLastPluginList, value); }
        }

        /// <summary>
        ///上次插件记录缓存
        /// </summary>
        private Dictionary<string, bool> _lastPluginDesign = new Dictionary<string, bool>();

        /// <summary>
        /// Filled by SaveTempPluginConfig and replayed once by RestoreTempPluginConfig.
        /// CleanTempPluginConfig empties it whenever a design or a plugin list is applied.
        /// </summary>
        public Dictionary<string, bool> LastPluginDesign
        {
            get { return _lastPluginDesign; }
            set { Set(nameof(LastPluginDesign), ref _lastPluginDesign, value); }
        }

        /// <summary>
        ///显示窗口句柄
        /// </summary>
        public IntPtr MoitorHandle = IntPtr.Zero;

        /// <summary>
        ///单进程下的特效窗口对象
        /// </summary>
        public EffectWindow effectWindow;

        /// <summary>
        ///当前正在运行的特效包
        /// </summary>
        public LocalPackageItem curPackageItem;

        /// <summary>
        ///上次使用的视频播放类型
        /// </summary>
        private int _ilastVideoType;

        /// <summary>
        ///方案列表时显示的名字
        /// </summary>
        private string _sCurPlayListKey = "";

        /// <summary>
        /// The key of the play list entry now running; GetNextPlayListItem uses it to find the next
        /// entry. Every direct Run method clears it, so RunPlayList sets it only after its Run call
        /// returns.
        /// </summary>
        public string sCurPlayListKey
        {
            get { return _sCurPlayListKey; }
            set { Set(nameof(sCurPlayListKey), ref _sCurPlayListKey, value); }
        }

        private string _sCurPlayListName = "";

        public string sCurPlayListName
        {
            get { return _sCurPlayListName; }
            set { Set(nameof(sCurPlayListName), ref _sCurPlayListName, value); }
        }

        private bool _bStartAutoSwitch;

        public bool bStartAutoSwitch
        {
            get { return _bStartAutoSwitch; }
            set { Set(nameof(bStartAutoSwitch), ref _bStartAutoSwitch, value); }
        }

        private int _iAutoSwitchLeftSec;

        public int iAutoSwitchLeftSec
        {
            get { return _iAutoSwitchLeftSec; }
            set { Set(nameof(iAutoSwitchLeftSec), ref _iAutoSwitchLeftSec, value); }
        }

        private bool _bRandomSwitch;

        public bool bRandomSwitch
        {
            get { return _bRandomSwitch; }
            set { Set(nameof(bRandomSwitch), ref _bRandomSwitch, value); }
        }

        /// <summary>
        /// Starts at 1 minute with a zero hour part, so a fresh instance switches every minute.
        /// </summary>
        private int _iAutoSwitchMinuteSpan = 1; //自动切换间隔分钟

        public int iAutoSwitchMinuteSpan
        {
            get { return _iAutoSwitchMinuteSpan; }
            set { Set(nameof(iAutoSwitchMinuteSpan), ref _iAutoSwitchMinuteSpan, value); }
        }

        private int _iAutoSwitchHourSpan; //自动切换间隔小时

        public int iAutoSwitchHourSpan
        {
            get { return _iAutoSwitchHourSpan; }
            set { Set(nameof(iAutoSwitchHourSpan), ref _iAutoSwitchHourSpan, value); }
        }

        /// <summary>
        /// The auto-switch span in minutes. For example, 2 hours and 15 minutes give 2 * 60 + 15 =
        /// 135.
        /// </summary>
        public int GetCurSwitchSpan()
        {
            return iAutoSwitchHourSpan * 60 + iAutoSwitchMinuteSpan;
        }

        /// <summary>
        /// The base tick for the countdown. StartAutoSwitch sets it to the current tick, and each
        /// completed span moves it to the tick returned by CheckIntervalLeft.
        /// </summary>
        private ulong _curTick;
        /// <summary>
        /// Created by the first StartAutoSwitch and reused after that, so its Elapsed handler is
        /// attached only once.
        /// </summary>
        private Timer _autoSwitchTimer;

        /// <summary>
        /// Starts the countdown only when an effect runs and the play list is not empty; otherwise
        /// it just clears bStartAutoSwitch. Calling it again restarts the span from now.
        /// </summary>
        public void StartAutoSwitch()
        {
            if (!bStartEffect)
            {
                bStartAutoSwitch = false;
                return;
            }
            if (vPlayList.Count == 0)
            {
                bStartAutoSwitch = false;
                return;
            }
            if (_autoSwitchTimer == null)
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler
                // marshals the actual switch onto the UI dispatcher.
                _autoSwitchTimer = new System.Timers.Timer();
                _autoSwitchTimer.AutoReset = true;
                _autoSwitchTimer.Interval = 1000;
                _autoSwitchTimer.Elapsed += OnSwichTimer;
            }
            // Resetting the base tick makes a restarted auto-switch wait a full span instead of
            // only the remainder.
            _curTick = TimeHelp.GetTickCount64();
            bStartAutoSwitch = true;
            _autoSwitchTimer.Start();
        }

        /// <summary>
        /// The timer object is kept so the next StartAutoSwitch can reuse it.
        /// </summary>
        public void StopAutoSwitch()
        {
            _autoSwitchTimer?.Stop();
            bStartAutoSwitch = false;
        }

        /// <summary>
        ///自动切换定时器回调，每秒调用一次
        /// </summary>
        private void OnSwichTimer(object source, System.Timers.ElapsedEventArgs e)
        {
            // Any exception in a tick is dropped, and the timer keeps firing.
            try
            {
                int iLeftSec = 0;
                // The span in milliseconds, computed in int arithmetic. For example, 135 minutes
                // give 8,100,000 ms; the value fits for spans up to 35791 minutes.
                var allMs = GetCurSwitchSpan() * 60000;
                // A zero return is treated as "span not over yet", with iLeftSec filled in for the
                // countdown display. A non-zero return is taken as the new base tick.
                var tmpTick = TimeHelp.CheckIntervalLeft(_curTick, (ulong)allMs, ref iLeftSec);
                if (tmpTick == 0)
                {
                    iAutoSwitchLeftSec = iLeftSec;
                    return;
                }
                // After a switch, the display shows the full span again, for example 135 * 60 =
                // 8100 seconds.
                iAutoSwitchLeftSec = GetCurSwitchSpan() * 60;
                _curTick = tmpTick;

                //切换播放列表
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // With an empty list, auto-switching stops, and GetNextPlayListItem returns
                    // null, so RunPlayList does nothing.
                    if (vPlayList.Count == 0)
                    {
                        bStartAutoSwitch = false;
                        StopAutoSwitch();
                    }
                    RunPlayList(GetNextPlayListItem());
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null for an empty list and the only entry for a one-entry list, so the branches
        /// below always have at least two entries.
        /// </summary>
        private LocalPlayListItem GetNextPlayListItem()
        {
            if (vPlayList.Count == 0)
            {
                return null;
            }
            if (vPlayList.Count == 1)
            {
                return vPlayList[0];
            }
            if (bRandomSwitch)
            {
                // When the drawn entry is the one already playing, the entry before it is taken,
                // or the entry after it when it sits at index 0. For example, with the current
                // entry drawn at index 2 the result is index 1.
                int index = AssistTools.Instance.Rand(vPlayList.Count);
                if (vPlayList[index].EffectKey == sCurPlayListKey)
                {
                    if (index == 0)
                    {
                        return vPlayList[index + 1];
                    }
                    return vPlayList[index - 1];
                }
                return vPlayList[index];
            }
            else
            {
                int index = 0;
                // When nothing from the list is playing, or the last entry is playing, the order
                // starts over at index 0.
                if (string.IsNullOrEmpty(sCurPlayListKey))
                {
                    return vPlayList[0];
                }
                if (vPlayList[vPlayList.Count - 1].EffectKey == sCurPlayListKey)
                {
                    return vPlayList[0];
                }
                // Sequential order finds the current key and takes the next entry. With keys A, B,
                // C and B playing, the result is C. A key that is not found leaves index at 0, so
                // the result is index 1.
                for (int i = 0; i < vPlayList.Count; i++)
                {
                    if (vPlayList[i].EffectKey == sCurPlayListKey)
                    {
                        index = i;
                        break;
                    }
                }
                index++;
                if (index >= vPlayList.Count)
                {
                    index = 0;
                }
                return vPlayList[index];
            }
        }

        /// <summary>
        /// Leaves iMonitorIndex at 0.
        /// </summary>
        public MonitorEffectInfo()
        {
        }

        public MonitorEffectInfo(int monitorIndex)
        {
            iMonitorIndex = monitorIndex;
        }

        #region 运行效果包

        /// <summary>
        /// Handles the service's RunEffectSuccend event. Plugins come back after every reported
        /// run, whatever the run code.
        /// </summary>
        private void RunEffectSuccendCallBack(int runCode)
        {
            //运行完毕后再添加插件
            RunLastPluginList();
        }

        /// <summary>
        /// Launches the effect described by the state fields. In multi-process mode the argument
        /// depends on the case: sWebInfo for the web module, sConfigInfo plus a replay of the last
        /// design for design runs, and sConfigInfo otherwise.
        /// </summary>
        public void RunEffect()
        {
            if (bMultiprocess)
            {
                if (service == null)
                {
                    // Only the first call creates the service and subscribes the callback; later
                    // calls reuse it, so the handler is attached once.
                    sGuid = Guid.NewGuid().ToString("N");
                    service = new EffectService(sGuid, iMonitorIndex);
                    service.RunEffectSuccend += RunEffectSuccendCallBack;
                }
                // An exact comparison, unlike the case-insensitive substring checks elsewhere.
                if (sCurIdentifyKey == "WebEffectModule_v1.0")
                {
                    bShowDesignBtn = false;
                    service.Run(sEffectDll, sWebInfo);
                }
                else if (iUserDesignId != 0 || !string.IsNullOrEmpty(sUserDesignPath))
                {
                    // When MainVM.bDesignFinish is still false, a background task polls it every
                    // 100 ms, waits another 200 ms and then runs on the UI thread. This way the
                    // design lookup in RefreshLastDesign happens only after the flag is set.
                    if (!MainVM.Instance.bDesignFinish)
                    {
                        Task.Run(() =>
                        {
                            while (!MainVM.Instance.bDesignFinish)
                            {
                                System.Threading.Thread.Sleep(100);
                            }
                            System.Threading.Thread.Sleep(200);
                            ColkFx.UI.Helper.InvokeOnUIAsync(() =>
                            {
                                bShowDesignBtn = true;
                                service.Run(sEffectDll, sConfigInfo);
                                //应用方案
                                RefreshLastDesign(null);
                            });
                        });
                    }
                    else
                    {
                        bShowDesignBtn = true;
                        service.Run(sEffectDll, sConfigInfo);
                        //应用方案
                        RefreshLastDesign(null);
                    }
                }
                else
                {
                    bShowDesignBtn = true;
                    service.Run(sEffectDll, sConfigInfo);
                }
            }
            else
            {
                // Single-process mode: the window is placed on the desktop only when it is
                // created, and later runs reuse it and show it again. Within this class sGuid is
                // assigned only when a service is created, so here it may still be empty; the
                // window then makes its own.
                if (effectWindow == null)
                {
                    effectWindow = new DefaultEffectWindow(sGuid, iMonitorIndex);
                    RenvaNia.MonitorToolFunction.Instance.SetWindowToDeskTop(effectWindow, iMonitorIndex);
                    effectWindow.SetEffect(sEffectDll);
                }
                else
                {
                    effectWindow.SetEffect(sEffectDll);
                    effectWindow.Show();
                }
            }
            // Runs right after the launch in the plain cases. In the waiting design case, it runs
            // before the background task has started the service.
            AssistTools.Instance.RefreshDesktop();
        }

        /// <summary>
        ///刷新上一次方案数据
        /// </summary>
        public void RefreshLastDesign(Object t)
        {
            // Runs on the UI thread. Without a path, the design is found by id in
            // MainVM.vLocalDesignList and the first match is run. With a path, the design is
            // loaded from the file only when that file exists. If neither finds a design, nothing
            // happens.
            ColkFx.UI.Helper.InvokeOnUIAsync(() =>
            {
                if (string.IsNullOrEmpty(sUserDesignPath))
                {
                    foreach (var it in MainVM.Instance.vLocalDesignList)
                    {
                        if (it.iId == iUserDesignId)
                        {
                            RunDesign(it);
                            break;
                        }
                    }
                }
                else
                {
                    if (File.Exists(sUserDesignPath))
                    {
                        RefreshLastDesignNew();
                    }
                }
            });
        }

        /// <summary>
        ///刷新上一次方案数据
        /// </summary>
        public void RefreshLastDesignNew()
        {
            // Reads the design file at sUserDesignPath, builds a LocalDesignItem from it and runs
            // it through RunDesign on the UI thread. Relative file names in the design are joined
            // to the design's folder.
            ColkFx.UI.Helper.InvokeOnUIAsync(() =>
            {
                string strPath = System.IO.Path.GetDirectoryName(sUserDesignPath);
                string strDesignJson = "";
                // Reads the whole file into one buffer and decodes it with Encoding.Default.
                using (FileStream fs = new FileStream(sUserDesignPath, FileMode.Open, FileAccess.Read))
                {
                    byte[] btb = new byte[fs.Length];
                    fs.Read(btb, 0, (int)fs.Length);
                    fs.Close();
                    strDesignJson = Encoding.Default.GetString(btb);
                }
                EffectDesignJson designInfo = new EffectDesignJson();
                designInfo = JsonConvert.DeserializeObject<EffectDesignJson>(strDesignJson);
                // A design that names the plugin module is redirected to the default effect
                // module.
                if (designInfo.sEffectName == "DefaultPluginModule_v1.0")
                {
                    designInfo.sEffectName = "DefaultEffectModule_v1.0";
                }
                // Designs whose effect package is not installed are skipped without a message.
                if (MainVM.Instance.vExitsPackageList.ContainsKey(designInfo.sEffectName))
                {
                    try
                    {
                        LocalDesignItem it = new LocalDesignItem();
                        it.iId = iUserDesignId;
                        // Paths are lowercased here, and the module path comes from the installed
                        // package rather than from the design file. For example, a design in
                        // "D:\Designs\A" with sConfigFile "cfg.json" gets "d:\designs\a\cfg.json".
                        it.designPath = sUserDesignPath.ToLower();
                        it.author = designInfo.author;
                        it.authorEmail = designInfo.email;
                        it.sName = designInfo.sName;
                        it.sDesc = designInfo.sDesc;
                        it.sConfigPath = strPath + "\\" + designInfo.sConfigFile;
                        it.sConfigPath = it.sConfigPath.ToLower();
                        it.sEffectName = designInfo.sEffectName;
                        it.sModelParh = MainVM.Instance.vExitsPackageList[designInfo.sEffectName].GetPackageDllPath().ToLower();
                        it.lCreateTime = designInfo.lCreatTime;
                        it.sThumbFile = strPath + "\\" + designInfo.sThumbFile;
                        it.sDesignRatio = designInfo.sDesignRatio;
                        it.bSavePlugin = designInfo.bSavePlugin;
                        it.iEnergyLevel = designInfo.iEnergyLevel;
                        if (string.IsNullOrEmpty(it.sGroup))
                        {
                            it.sGroup = "UnDefine(未分组)";
                        }

                        //处理效果
                        RunDesign(it);
                    }
                    catch (Exception ex)
                    {
                        // Errors while building or running the item are logged; reading and
                        // parsing the file happen outside this try.
                        LogHelper.LogError(ex.Message.ToString());
                    }
                }
            });
        }

        #endregion 运行效果包

        /// <summary>
        ///停止当前效果
        /// </summary>
        public void StopEffect(bool stopAutoSwitch = true)
        {
            // Multi-process mode also ends automatic switching, unless the effect is only stopped
            // to be started again with another item. It calls Stop rather than StopServer, so the
            // service stays alive and the next RunEffect reuses it.
            // Single-process mode only stops and hides the window and leaves auto-switching as it
            // is.
            if (bMultiprocess)
            {
                if (stopAutoSwitch && bStartAutoSwitch)
                {
                    StopAutoSwitch();
                }
                if (service != null)
                {
                    service.Stop();
                }
            }
            else
            {
                if (effectWindow == null)
                {
                    return;
                }
                effectWindow.Stop();
                effectWindow.Hide();
            }
            AssistTools.Instance.RefreshDesktop();
        }

        /// <summary>
        /// Reloads the current DLL with a new command, but only while an effect runs. The Run
        /// methods use it to hand the module its video path, web info or config path. Errors are
        /// logged.
        /// </summary>
        public void SwitchEffectDll(string command = "")
        {
            try
            {
                if (bStartEffect)
                {
                    SetEffectDllPath(sEffectDll, command);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message.ToString());
            }
        }

        /// <summary>
        ///设置特效的Dll路径（无配置文件）
        /// </summary>
        /// <param name="dllPath"></param>
        public void SetEffectDllPath(string dllPath, string command = "")
        {
            // The fallback order is: the requested path if it exists, else the current sEffectDll
            // if it exists, else the bare default name. For example, a missing "x.dll" combined
            // with a missing current DLL leaves "DefaultEffectModule.dll".
            if (string.IsNullOrEmpty(dllPath) || !File.Exists(dllPath))
            {
                if (string.IsNullOrEmpty(sEffectDll) || !File.Exists(sEffectDll))
                {
                    sEffectDll = "DefaultEffectModule.dll";
                }
            }
            else
            {
                sEffectDll = dllPath;
            }
            // Nothing is sent while the service or window has not been created yet. The
            // single-process window does not receive the command.
            if (bMultiprocess)
            {
                if (service != null)
                {
                    service.SetNewEffect(sEffectDll, command);
                }
            }
            else
            {
                if (effectWindow != null)
                {
                    effectWindow.SetEffect(sEffectDll);
                }
            }
        }

        /// <summary>
        ///显示这个特效的效果包配置界面
        /// </summary>
        public void ShowConfig()
        {
            // Does nothing while neither a service nor a window exists.
            if (bMultiprocess)
            {
                if (service != null)
                {
                    service.ShowConfig();
                }
            }
            else
            {
                if (effectWindow != null)
                {
                    effectWindow.ShowConfig();
                }
            }
        }

        /// <summary>
        ///显示这个特效的效果包设计界面
        /// </summary>
        public void ShowDesign()
        {
            // Only multi-process mode has a design view; in single-process mode this does nothing.
            if (bMultiprocess)
            {
                if (service != null)
                {
                    service.ShowDesign();
                }
            }
        }

        /// <summary>
        ///警告高级插件设置为默认设置，本次不保存方案设置，并且不运行上次方案的插件设置
        /// </summary>
        public void SaveConfigToDefault()
        {
            // Copies the global list's current on/off states into DefaultPluginDesign, overwriting
            // by key, so that leaving a design later restores these states. Keys missing from the
            // list keep their old values.
            if (bMultiprocess)
            {
                foreach (var it in MainVM.Instance.vLocalPluginList)
                {
                    DefaultPluginDesign[it.sIdentifyKey] = it.bPowerOn;
                }
                if (service != null)
                {
                    service.SaveConfigToDefault();
                }
            }
        }

        public void SwitchEffect(string Path, int iRes)
        {
            // Only multi-process mode switches content inside a running module. In single-process
            // mode this call has no effect, so the in-place switches in RunVideo, RunStaticImage,
            // RunDesign and RunPlayList do nothing there.
            if (bMultiprocess)
            {
                if (service != null)
                {
                    service.SwitchEffect(Path, iRes);
                }
            }
        }

        /// <summary>
        ///停止效果服务
        /// </summary>
        public void StopServer()
        {
            // The service field stays set afterwards, so a later RunEffect reuses this object
            // instead of creating another.
            if (service != null)
            {
                service.StopServer();
            }
        }

        /// <summary>
        ///运行效果包
        /// </summary>
        /// <param name="it"></param>
        public void RunLocalPackage(LocalPackageItem it)
        {
            try
            {
                if (it == null)
                {
                    return;
                }
                // Leaving a design first restores the default plugin states and stops the effect
                // while keeping auto-switch. It also clears bStartEffect, so the start path below
                // is taken.
                if (bCurRunDesign)
                {
                    //还原之前的插件配置
                    SwitchDesignByPluginList(DefaultPluginDesign, null);
                    StopEffect(false);
                    bStartEffect = false;
                    sVideoPath = "";
                    sConfigInfo = "";
                }
                // The common reset for a plain package: play type 0, no design, no play list
                // entry. RunPlayList sets the play list key again after this returns.
                iPlayType = 0;
                sPlayName = it.sName;
                iUserDesignId = 0;
                sUserDesignPath = "";
                bCurRunDesign = false;
                sCurPlayListKey = "";
                sCurPlayListName = "";
                // A different package loads its DLL. If nothing runs, the monitor is handed to
                // MainVM.UpdataMoitor; otherwise the DLL is swapped in place with an argument
                // chosen by module type.
                if (sCurIdentifyKey != it.sIdentifyKey)
                {
                    sCurIdentifyKey = it.sIdentifyKey;
                    curPackageItem = it;
                    sEffectDll = it.GetPackageDllPath();
                    sEffectName = it.sName;
                    sConfigInfo = "";
                    if (!bStartEffect)
                    {
                        // This always yields true, since the branch is reached only while the flag
                        // is false.
                        bStartEffect = !bStartEffect;
                        if (sCurIdentifyKey.IndexOf("VideoEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bShowDesignBtn = true;
                        }
                        else if (sCurIdentifyKey.IndexOf("WebEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bShowDesignBtn = false;
                        }
                        else
                        {
                            bShowDesignBtn = true;
                        }
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        // Video and web modules get their stored path or web info; other packages
                        // get an empty command.
                        if (sCurIdentifyKey.IndexOf("VideoEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bShowDesignBtn = true;
                            SwitchEffectDll(sVideoPath);
                        }
                        else if (sCurIdentifyKey.IndexOf("WebEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            bShowDesignBtn = false;
                            SwitchEffectDll(sWebInfo);
                        }
                        else
                        {
                            bShowDesignBtn = true;
                            SwitchEffectDll("");
                        }
                    }
                }
                else if (!bStartEffect)
                {
                    // The same package that is not running, for example after leaving a design, is
                    // only restarted. When it already runs, nothing more happens.
                    sConfigInfo = "";
                    bStartEffect = !bStartEffect;
                    MainVM.Instance.UpdataMoitor(this);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message.ToString());
            }
        }

        /// <summary>
        ///处理视频
        /// </summary>
        /// <param name="it"></param>
        public void RunVideo(LocalVideoItem it)
        {
            try
            {
                // An id of 0 counts as no video.
                if (it == null || it.iId == 0)
                {
                    return;
                }
                if (bCurRunDesign)
                {
                    //还原之前的插件配置
                    SwitchDesignByPluginList(DefaultPluginDesign, null);
                    StopEffect(false);
                    bStartEffect = false;
                    sVideoPath = it.sPath;
                    sConfigInfo = it.sPath;
                }
                // Clears the config argument whatever the design branch set; the branches below
                // set it again.
                sConfigInfo = "";
                iPlayType = 1;
                sPlayName = it.sName;
                iUserDesignId = 0;
                sUserDesignPath = "";
                bShowDesignBtn = true;
                bCurRunDesign = false;
                sCurPlayListKey = "";
                sCurPlayListName = "";
                // A full reload happens when the video module is not loaded or the player type has
                // changed since the last load. Otherwise the new file is switched inside the
                // running module.
                if (sCurIdentifyKey.IndexOf("VideoEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) == -1
                    || MainVM.Instance.iPlayVideoType != _ilastVideoType
                    )
                {
                    sConfigInfo = sVideoPath = it.sPath;
                    curPackageItem = MainVM.Instance.GetLocalPackageItem("VideoEffectModule_v1.0");
                    sCurIdentifyKey = curPackageItem.sIdentifyKey;
                    // Player type 0 uses videoeffectmodule.dll and any other value uses
                    // mpveffectmodule.dll, both from the application folder.
                    if (MainVM.Instance.iPlayVideoType == 0)
                    {
                        sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "videoeffectmodule.dll";
                    }
                    else
                    {
                        sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "mpveffectmodule.dll";
                    }
                    sEffectName = curPackageItem.sName;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        SwitchEffectDll(it.sPath);
                    }
                    // Recorded only on a reload, so the next call can tell whether the player type
                    // has changed.
                    _ilastVideoType = MainVM.Instance.iPlayVideoType;
                }
                else
                {
                    if (MainVM.Instance.iPlayVideoType == 0)
                    {
                        sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "videoeffectmodule.dll";
                    }
                    else
                    {
                        sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "mpveffectmodule.dll";
                    }
                    sVideoPath = it.sPath;
                    sConfigInfo = it.sPath;
                    // Same module: starts it if stopped, or else switches the video in place
                    // through SwitchEffect with 1 as iRes.
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        //切换
                        SwitchEffect(sVideoPath, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message.ToString());
            }
        }

        public void RunStaticImage(string path)
        {
            try
            {
                // Shows an image through the default effect module. Nothing happens when the path
                // is empty or the file is missing.
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return;
                }
                if (bCurRunDesign)
                {
                    //还原之前的插件配置
                    SwitchDesignByPluginList(DefaultPluginDesign, null);
                    StopEffect(false);
                    bStartEffect = false;
                    sVideoPath = "";
                    sConfigInfo = path;
                }
                iPlayType = 4;
                sPlayName = System.IO.Path.GetFileNameWithoutExtension(path);
                iUserDesignId = 0;
                sUserDesignPath = "";
                bShowDesignBtn = true;
                bCurRunDesign = false;
                sCurPlayListKey = "";
                sCurPlayListName = "";
                // Reloads when a different module is loaded, and switches in place otherwise. In
                // both cases, sConfigInfo holds the image path only during the start or switch
                // call and is empty afterwards.
                if (sCurIdentifyKey.IndexOf("DefaultEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) == -1)
                {
                    sConfigInfo = path;
                    curPackageItem = MainVM.Instance.GetLocalPackageItem("DefaultEffectModule_v1.0");
                    sCurIdentifyKey = curPackageItem.sIdentifyKey;
                    sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "defaulteffectmodule.dll";
                    sEffectName = curPackageItem.sName;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        SwitchEffectDll(path);
                    }
                    // Also records the player type, so a following RunVideo compares against the
                    // type current at this point.
                    _ilastVideoType = MainVM.Instance.iPlayVideoType;
                    sConfigInfo = "";
                }
                else
                {
                    sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "defaulteffectmodule.dll";
                    sConfigInfo = path;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        //切换
                        SwitchEffect(sConfigInfo, 1);
                    }
                    sConfigInfo = "";
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message.ToString());
            }
        }

        /// <summary>
        ///处理网页
        /// </summary>
        /// <param name="it"></param>
        public void RunWebSit(LocalWebItem it)
        {
            try
            {
                if (it == null || it.iId == 0)
                {
                    return;
                }
                if (bCurRunDesign)
                {
                    //还原之前的插件配置
                    SwitchDesignByPluginList(DefaultPluginDesign, null);
                    StopEffect(false);
                    bStartEffect = false;
                    sVideoPath = "";
                    sConfigInfo = "";
                }
                iPlayType = 2;
                sPlayName = it.Title;
                iUserDesignId = 0;
                sUserDesignPath = "";
                bShowDesignBtn = false;
                bCurRunDesign = false;
                sCurPlayListKey = "";
                sCurPlayListName = "";

                // The item's indented JSON is Base64-encoded from its UTF-8 bytes. This gives one
                // plain string that sWebInfo carries to RunEffect or SwitchEffectDll.
                JsonSerializerOptions options = new JsonSerializerOptions
                {
                    WriteIndented = true
                };
                string jsonString = System.Text.Json.JsonSerializer.Serialize(it, options);
                //base64编码 解码
                string webInfoString = System.Convert.ToBase64String(System.Text.UTF8Encoding.UTF8.GetBytes(jsonString));
                // An exact key comparison: any other module, or no module at all, leads to a
                // reload of the web module.
                if (sCurIdentifyKey != ("WebEffectModule_v1.0"))
                {
                    sWebPath = it.EffectPath;
                    sWebInfo = webInfoString;
                    curPackageItem = MainVM.Instance.GetLocalPackageItem("WebEffectModule_v1.0");
                    sCurIdentifyKey = curPackageItem.sIdentifyKey;
                    sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "\\WebEffectModule.dll";
                    sEffectName = curPackageItem.sName;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        SwitchEffectDll(sWebInfo);
                    }
                }
                else
                {
                    sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "\\WebEffectModule.dll";
                    // When the web module is already running, it is stopped and started again
                    // through MainVM.UpdataMoitor with the new info, rather than being switched in
                    // place.
                    if (bStartEffect)
                    {
                        bStartEffect = false;
                        StopEffect(false);
                    }
                    sWebPath = it.EffectPath;
                    sWebInfo = webInfoString;
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        SwitchEffect(sWebInfo, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message.ToString());
            }
        }

        /// <summary>
        ///运行方案前的处理
        /// </summary>
        /// <param name="it"></param>
        public void RunDesign(LocalDesignItem it)
        {
            try
            {
                if (it == null)
                {
                    return;
                }
                // Any saved temporary plugin snapshot is dropped first, even when the design turns
                // out to be unusable.
                CleanTempPluginConfig();
                // Designs whose effect package is not installed are ignored.
                if (!MainVM.Instance.vExitsPackageList.ContainsKey(it.sEffectName))
                {
                    return;
                }
                //备份默认的插件配置
                if (!bCurRunDesign)
                {
                    // Defaults are captured only when entering a design from non-design content.
                    // Moving from one design to another therefore keeps the states from before the
                    // first design.
                    foreach (var pit in MainVM.Instance.vLocalPluginList)
                    {
                        DefaultPluginDesign[pit.sIdentifyKey] = pit.bPowerOn;
                    }
                }

                // Design state: play type 3, design id and path, and the design button shown. An
                // empty name is shown as "无名".
                iPlayType = 3;
                iUserDesignId = it.iId;
                sUserDesignPath = it.designPath;
                bShowDesignBtn = true;
                bCurRunDesign = true;
                sPlayName = it.sName;
                if (string.IsNullOrEmpty(sPlayName))
                {
                    sPlayName = "无名";
                }
                sCurPlayListKey = "";
                sCurPlayListName = "";
                //检查是否存在插件
                string strPluginDir = "";

                string strPath = System.IO.Path.GetDirectoryName(it.designPath);
                //方案引用的效果包
                LocalPackageItem curDesignPackage = MainVM.Instance.vExitsPackageList[it.sEffectName];

                // The plugin list is read from the plugin subfolder of the design folder. Without
                // it, bHavePluginInfo stays false and PluginDesign keeps whatever it held before,
                // which RunLastPluginList then does not apply.
                strPluginDir = strPath + "\\plugin\\";
                sPluinDesignDir = strPluginDir;
                bHavePluginInfo = false;
                if (Directory.Exists(strPluginDir))
                {
                    string strPluginListFile = strPluginDir + "\\pluginList.cfg";
                    if (File.Exists(strPluginListFile))
                    {
                        bHavePluginInfo = true;
                        string jsonString = "";
                        using (var sr = new StreamReader(strPluginListFile))
                        {
                            jsonString = sr.ReadToEnd();
                        }
                        List<PluginLoadInfo> curPluginInfo = new List<PluginLoadInfo>();
                        curPluginInfo = System.Text.Json.JsonSerializer.Deserialize<List<PluginLoadInfo>>(jsonString);
                        //加载配置信息
                        //先设置为false，防止加载的时候遗漏了，一些插件的处理
                        //防止覆盖了全局配置
                        foreach (var t in MainVM.Instance.vLocalPluginList)
                        {
                            // Every known plugin starts off, then the file's entries override. For
                            // example, known plugins A, B, C and a file with only A on give A on,
                            // B off and C off.
                            PluginDesign[t.sIdentifyKey] = false;
                        }
                        //再设置插件配置
                        foreach (var t in curPluginInfo)
                        {
                            PluginDesign[t.sKey] = t.bPowerOn;
                        }
                    }
                }

                //运行效果包
                if (sCurIdentifyKey != it.sEffectName)
                {
                    sCurIdentifyKey = it.sEffectName;
                    curPackageItem = curDesignPackage;
                    sEffectDll = it.sModelParh;
                    sEffectName = curDesignPackage.sName;
                    sConfigInfo = it.sConfigPath;
                    // Not running: the flag is set and this monitor goes to MainVM.UpdataMoitor.
                    // When the service later raises RunEffectSuccend, RunLastPluginList applies
                    // PluginDesign as long as iUserDesignId is non-zero and the design has a
                    // plugin list.
                    if (!bStartEffect)
                    {
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        // When a different module is running, the DLL is swapped with the argument
                        // each module expects. For video, the DLL is also recomputed from the
                        // player type, and the design's config path is treated as the video path.
                        if (sCurIdentifyKey.IndexOf("VideoEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            if (MainVM.Instance.iPlayVideoType == 0)
                            {
                                sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "videoeffectmodule.dll";
                            }
                            else
                            {
                                sEffectDll = AppDomain.CurrentDomain.BaseDirectory + "mpveffectmodule.dll";
                            }
                            sVideoPath = sConfigInfo;
                            SwitchEffectDll(sConfigInfo);
                        }
                        else if (sCurIdentifyKey.IndexOf("WebEffectModule_v1.0", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            // The web module takes sWebInfo, as in RunEffect.
                            SwitchEffectDll(sWebInfo);
                        }
                        else
                        {
                            SwitchEffectDll(sConfigInfo);
                        }
                    }
                }
                else
                {
                    // Same module: starts it, or else switches its config in place and then
                    // applies the design's plugins on a background task.
                    if (!bStartEffect)
                    {
                        sConfigInfo = it.sConfigPath;
                        bStartEffect = !bStartEffect;
                        MainVM.Instance.UpdataMoitor(this);
                    }
                    else
                    {
                        sConfigInfo = it.sConfigPath;
                        SwitchEffect(sConfigInfo, 1);
                        //运行方案效果包配置
                        if (bCurRunDesign && bHavePluginInfo)
                        {
                            SwitchDesignByPluginList(PluginDesign);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message.ToString());
            }
        }

        /// <summary>
        ///运行播放列表播放内容
        /// </summary>
        /// <param name="it"></param>
        public void RunPlayList(LocalPlayListItem it)
        {
            // Dispatches a play list entry by its Type code, which follows the iPlayType codes.
            // The entry's key and name are stored after the Run call, which clears them. A missing
            // target removes the entry from vPlayList, except for type 0, which leaves it in
            // place.
            if (it == null)
            {
                return;
            }
            switch (it.Type)
            {
                case 0:
                    {
                        if (MainVM.Instance.vExitsPackageList.ContainsKey(it.EffectKey))
                        {
                            RunLocalPackage(MainVM.Instance.vExitsPackageList[it.EffectKey]);
                            sCurPlayListKey = it.EffectKey;
                            sCurPlayListName = it.EffectName;
                        }
                    }
                    break;

                case 1:
                    {
                        if (MainVM.Instance.vExitsVideoList.ContainsKey(it.EffectKey))
                        {
                            RunVideo(MainVM.Instance.vExitsVideoList[it.EffectKey]);
                            sCurPlayListKey = it.EffectKey;
                            sCurPlayListName = it.EffectName;
                        }
                        else
                        {
                            vPlayList.Remove(it);
                        }
                    }
                    break;

                case 2:
                    {
                        if (MainVM.Instance.vExitsWebList.ContainsKey(it.EffectKey))
                        {
                            RunWebSit(MainVM.Instance.vExitsWebList[it.EffectKey]);
                            sCurPlayListKey = it.EffectKey;
                            sCurPlayListName = it.EffectName;
                        }
                        else
                        {
                            vPlayList.Remove(it);
                        }
                    }
                    break;

                case 3:
                    {
                        if (MainVM.Instance.vExitsDesignPath.ContainsKey(it.EffectKey))
                        {
                            RunDesign(MainVM.Instance.vExitsDesignPath[it.EffectKey]);
                            sCurPlayListKey = it.EffectKey;
                            sCurPlayListName = it.EffectName;
                        }
                        else
                        {
                            vPlayList.Remove(it);
                        }
                    }
                    break;

                case 4:
                    {
                        // Types 4 and 5 take the image path from Command rather than from a lookup
                        // table.
                        if (File.Exists(it.Command))
                        {
                            RunStaticImage(it.Command);
                            sCurPlayListKey = it.EffectKey;
                            sCurPlayListName = it.EffectName;
                        }
                        else
                        {
                            vPlayList.Remove(it);
                        }
                    }
                    break;

                case 5:
                    {
                        if (File.Exists(it.Command))
                        {
                            // The image is switched in place only when an effect is running and it
                            // is neither the web nor the video module. Otherwise it is started
                            // through RunStaticImage.
                            if (bStartEffect
                              && -1 == sCurIdentifyKey.IndexOf("WebEffectModule", StringComparison.CurrentCultureIgnoreCase)
                              && -1 == sCurIdentifyKey.IndexOf("VideoEffectModule", StringComparison.CurrentCultureIgnoreCase)
                              )
                            {
                                SwitchEffect(it.Command, 1);
                            }
                            else
                            {
                                RunStaticImage(it.Command);
                            }
                            sCurPlayListKey = it.EffectKey;
                            sCurPlayListName = it.EffectName;
                        }
                        else
                        {
                            vPlayList.Remove(it);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        ///根据列表运行插件
        /// </summary>
        /// <param name="pluginOnList"></param>
        public void RunPluginList(Dictionary<string, bool> pluginOnList)
        {
            try
            {
                // Applies every entry, on or off, and then recounts running plugins. Any exception
                // ends the loop without a message.
                foreach (KeyValuePair<string, bool> entry in pluginOnList)
                {
                    SwitchPlugin(entry.Key, entry.Value);
                }
                RefreshPluginCount();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        ///切换插件功能
        /// </summary>
        /// <param name="pluginOnList"></param>
        public void SwitchDesignByPluginList(Dictionary<string, bool> pluginOnList, Action<Object> act = null)
        {
            try
            {
                // Runs on a background task. States are applied; after 100 ms, each enabled plugin
                // loads its config from sPluinDesignDir as it reads at that moment; then the
                // temporary snapshot is dropped and the callback gets null. The call returns
                // before any of this happens.
                Task.Run(() =>
                {
                    RunPluginList(pluginOnList);
                    System.Threading.Thread.Sleep(100);
                    foreach (KeyValuePair<string, bool> entry in pluginOnList)
                    {
                        // Only plugins turned on get a config; plugins turned off are just
                        // switched off.
                        if (entry.Value)
                        {
                            service?.SwitchPluginConfig(entry.Key, sPluinDesignDir);
                        }
                    }
                    CleanTempPluginConfig();
                    act?.Invoke(null);
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        ///保存上次的插件状态
        /// </summary>
        public void SaveTempPluginConfig()
        {
            // Replaces the snapshot with a copy of the current states and marks it saved, even
            // when the copy is empty.
            LastPluginDesign.Clear();
            foreach (KeyValuePair<string, bool> entry in vPluginPowerInfo)
            {
                LastPluginDesign[entry.Key] = entry.Value;
            }
            bSaveLastPluginList = true;
        }

        /// <summary>
        ///清除上次插件状态
        /// </summary>
        public void CleanTempPluginConfig()
        {
            // Clears the snapshot and its flag, and does nothing when nothing was saved.
            if (bSaveLastPluginList)
            {
                if (LastPluginDesign.Count > 0)
                {
                    LastPluginDesign.Clear();
                }
                bSaveLastPluginList = false;
            }
        }

        /// <summary>
        ///恢复上次插件状态
        /// </summary>
        public void RestoreTempPluginConfig()
        {
            // Replays the snapshot once and discards it. An empty snapshot leaves the flag set.
            if (bSaveLastPluginList)
            {
                if (LastPluginDesign.Count > 0)
                {
                    RunPluginList(LastPluginDesign);
                    CleanTempPluginConfig();
                }
            }
        }

        /// <summary>
        ///关闭所有插件
        /// </summary>
        public void CloseAllPlugin()
        {
            // Keys are collected first, so SwitchPlugin's writes to vPluginPowerInfo happen
            // outside the loop over it. Plugins that are already off are not sent.
            List<string> iCloseKeyList = new List<string>();
            foreach (KeyValuePair<string, bool> entry in vPluginPowerInfo)
            {
                if (entry.Value)
                {
                    iCloseKeyList.Add(entry.Key);
                }
            }
            foreach (var it in iCloseKeyList)
            {
                SwitchPlugin(it, false);
            }
            RefreshPluginCount();
        }

        public void RefreshPluginCount()
        {
            // Counts entries marked on. For example, {A: on, B: off, C: on} gives 2, and an empty
            // dictionary gives 0.
            if (vPluginPowerInfo.Count == 0)
            {
                RunningPluginCount = 0;
                return;
            }
            int count = 0;
            foreach (KeyValuePair<string, bool> entry in vPluginPowerInfo)
            {
                if (entry.Value)
                {
                    count++;
                }
            }
            RunningPluginCount = count;
        }

        /// <summary>
        ///运行插件
        /// </summary>
        /// <param name="key"></param>
        public void SwitchPlugin(string key, bool bPower)
        {
            try
            {
                // The global plugin list is updated later on the UI dispatcher, while the
                // per-monitor state and the service call happen at once on the calling thread,
                // which may be a background task. The count is not refreshed here; RunPluginList
                // and CloseAllPlugin do that.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    foreach (var it in MainVM.Instance.vLocalPluginList)
                    {
                        if (it.sIdentifyKey == key)
                        {
                            it.bPowerOn = bPower;
                        }
                    }
                });
                vPluginPowerInfo[key] = bPower;
                LocalPluginItem pluginItem = MainVM.Instance.GetPluginItem(key);
                if (pluginItem != null)
                {
                    service?.RunPlugin(pluginItem, bPower);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        ///运行插件
        /// </summary>
        /// <param name="key"></param>
        public void SwitchPlugin(string key)
        {
            try
            {
                // Toggles the stored state, and a plugin never seen before is turned on. Unlike
                // the other overload, it leaves MainVM's plugin list untouched.
                bool bPower = false;
                if (vPluginPowerInfo.ContainsKey(key))
                {
                    bPower = !vPluginPowerInfo[key];
                    vPluginPowerInfo[key] = bPower;
                }
                else
                {
                    bPower = true;
                    vPluginPowerInfo[key] = bPower;
                }
                LocalPluginItem it = MainVM.Instance.GetPluginItem(key);
                if (it != null)
                {
                    service?.RunPlugin(it, bPower);
                }
                RefreshPluginCount();
            }
            catch (Exception ex)
            {
            }
        }

        public bool GetPluginPower(string key)
        {
            // Unknown keys count as off.
            return vPluginPowerInfo.ContainsKey(key) && vPluginPowerInfo[key];
        }

        /// <summary>
        ///重新启动上次插件
        /// </summary>
        public void RunLastPluginList()
        {
            // A design (non-zero iUserDesignId) with a plugin list reapplies PluginDesign in the
            // background. Otherwise only plugins marked on are sent again, and plugins marked off
            // are not sent at all.
            if (iUserDesignId != 0 && bHavePluginInfo)
            {
                SwitchDesignByPluginList(PluginDesign);
                return;
            }
            foreach (KeyValuePair<string, bool> entry in vPluginPowerInfo)
            {
                if (entry.Value)
                {
                    LocalPluginItem it = MainVM.Instance.GetPluginItem(entry.Key);
                    if (it != null)
                    {
                        service?.RunPlugin(it, true);
                    }
                }
            }
        }

        public void ShowPluginConfig(string key)
        {
            // Does nothing without a service.
            service?.ShowPluginConfig(key);
        }

        public void ShowPluginConfig(int index)
        {
            // The index counts only plugins that are on, in dictionary order. With {A: on, B: off,
            // C: on}, index 1 opens C. An index beyond the plugins that are on finds nothing.
            if (index >= vPluginPowerInfo.Count)
            {
                return;
            }
            int count = 0;
            foreach (KeyValuePair<string, bool> entry in vPluginPowerInfo)
            {
                if (entry.Value)
                {
                    if (index == count)
                    {
                        ShowPluginConfig(entry.Key);
                        return;
                    }
                    count++;
                }
            }
        }

        /// <summary>
        ///保存插件组到主目录
        /// </summary>
        /// <param name="key"></param>
        public void SavePluginGrpup(string key)
        {
            try
            {
                // Forwards to the service. Without a service nothing happens, and exceptions are
                // dropped.
                service?.SavePluginGroup(key);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        ///加载插件组
        /// </summary>
        /// <param name="pluginGroupItem"></param>
        public void SwitchPluginGroup(LocalPluginGroupItem pluginGroupItem)
        {
            try
            {
                // Loads a plugin group file, points the config folder at the group and builds
                // PluginDesign the same way RunDesign does. It then applies it in the background
                // and afterwards makes the result the new default plugin setup through
                // SaveConfigToDefault.
                if (pluginGroupItem == null)
                {
                    return;
                }
                string strPluginListFile = pluginGroupItem.sPluginPath;
                if (File.Exists(strPluginListFile))
                {
                    string jsonString = "";
                    using (var sr = new StreamReader(strPluginListFile))
                    {
                        jsonString = sr.ReadToEnd();
                    }
                    List<PluginLoadInfo> curPluginInfo = new List<PluginLoadInfo>();
                    curPluginInfo = System.Text.Json.JsonSerializer.Deserialize<List<PluginLoadInfo>>(jsonString);
                    sPluinDesignDir = pluginGroupItem.sFullPath;
                    //加载配置信息
                    //先设置为false，防止加载的时候遗漏了，一些插件的处理
                    //防止覆盖了全局配置
                    foreach (var it in MainVM.Instance.vLocalPluginList)
                    {
                        PluginDesign[it.sIdentifyKey] = false;
                    }
                    //再设置插件配置
                    foreach (var it in curPluginInfo)
                    {
                        PluginDesign[it.sKey] = it.bPowerOn;
                    }

                    // The callback runs on the background task after the plugin configs have been
                    // sent.
                    SwitchDesignByPluginList(PluginDesign, (it) =>
                    {
                        //保存当前方案为默认配置
                        this.SaveConfigToDefault();
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message.ToString());
            }
        }
    }
}
