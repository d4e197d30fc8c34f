using ColkFx;
using ColkFx.Scheduler;
using ColkFx.UI;
using GalnoRel;
using RenvaNia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WpfToolkit.Controls;
using CydeRel;

namespace WelmeVan
{
    /// <summary>
    /// Holds all state as instance members behind the lazily built Instance singleton; several
    /// setters and commands call back through Instance rather than this, so those members act on
    /// the singleton.
    /// </summary>
    public class MainVM : ViewModelBase
    {
        #region 静态变量
        /// <summary>
        /// Home page addresses of the four image libraries; index i pairs with the i-th name the
        /// constructor adds to ImageLibrayItems, so both lists must keep the same order and length.
        /// </summary>
        private readonly string[] _mainPageAddress = new string[]
        {
            "https://wallhaven.cc/",
            "https://www.wallpapermaiden.com/",
            "https://wall.alphacoders.com/?lang=Chinese",
            "https://wallpaperscraft.com/all/1920x1080/",
        };
        /// <summary>
        /// Returns the one shared MainVM, creating it on first access through lazyVM; the
        /// constructor therefore runs on whichever thread touches Instance first.
        /// </summary>
        public static MainVM Instance
        {
            get
            {
                return lazyVM.Value;
            }
        }

        /// <summary>
        /// System.Lazy built from a factory uses its default thread-safe mode, so only one thread
        /// runs the factory and concurrent first reads of Instance wait for that same constructor
        /// instead of building two view models.
        /// </summary>
        private static readonly System.Lazy<MainVM> lazyVM = new System.Lazy<MainVM>(() =>
        {
            return new MainVM();
        });
        /// <summary>
        /// Scheduler for LoadImageAsync and LoadThumbAsync, created only when the first image load
        /// asks for it and then shared by every later image load.
        /// </summary>
        private static readonly System.Lazy<FxSchedulerBase> LoadImageTask
           = new System.Lazy<FxSchedulerBase>(() =>
           {
               return new FxSchedulerBase(20, ThreadPriority.Normal);
           });
        /// <summary>
        /// Separate scheduler for the bodies of DownloadCCImage, DownloadMaidenImage and
        /// DownloadImage, so downloads queue apart from image decoding; it too is built on first
        /// use.
        /// </summary>
        private static readonly System.Lazy<FxSchedulerBase> DownImageTask
            = new System.Lazy<FxSchedulerBase>(() =>
            {
                return new FxSchedulerBase(2, ThreadPriority.BelowNormal);
            });

        public System.Windows.Forms.ContextMenuStrip _menu = new System.Windows.Forms.ContextMenuStrip();
        public MainWindow _mainWindow = null;
        /// <summary>
        /// Each of these window fields holds at most one open window: the Show methods create a
        /// window only while the field is null, and the window's Closed handler sets the field back
        /// to null so the next request opens a fresh one.
        /// </summary>
        public ConfigWindow _configWindow = null;
        public AboutWindow _aboutWindow = null;
        public UpdataWindow _updataWindow = null;
        #endregion

        /// <summary>
        /// Runs once through lazyVM, and the order matters. The image-library names come first
        /// because LoadExitStyle sets iImgLibSelIndex, whose setter looks the name up in
        /// ImageLibrayItems. Saved settings come next so Init and the loaders see them, and Init
        /// comes last, registering built-ins and starting background loading. Any exception is
        /// logged and leaves the instance partly set up rather than failing Instance.
        /// </summary>
        public MainVM()
        {
            try
            {
                // Four names in the same order as _mainPageAddress; iImgLibSelIndex indexes both.
                ImageLibrayItems.Add("Haven.cc");
                ImageLibrayItems.Add("Papermaiden.com");
                ImageLibrayItems.Add("Alphacoders.com");
                ImageLibrayItems.Add("Paperscraft.com");
                // CheckExistGit is async void, so the constructor goes on while the git check is
                // still running; CheckGiting stays true until it completes.
                CheckExistGit();
                // LoadExitStyle contains no await, so despite being async it finishes all its
                // assignments before Init starts.
                LoadExitStyle();
                Init();
                sVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                fVersion = GetVersion(sVersion);
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.ToString());
            }
        }

        #region 界面
        //界面
        public ItemsControl LocalPackageList;
        /// <summary>
        /// These control references are assigned by the views, not created here; SwichTabCmd binds
        /// and unbinds their ItemsSource on tab changes, so they must be set before the first tab
        /// switch.
        /// </summary>
        public VirtualizingItemsControl LocalVideoList;
        public VirtualizingItemsControl LocalWebsitList;
        public VirtualizingItemsControl LocalWallpaperList;
        public ItemsControl LocalPluginList;
        public ItemsControl LocalDesignList;
        public ItemsControl LocalGitDesignList;
        public WallpaperWebSite wallpaperWebSite;
        public AnalyzeWebsit analyWebsite;

        public MainPage MainPage;
        #endregion

        #region 通用变量

        public static Dictionary<string, BitmapImage> _cacheBitmap = new Dictionary<string, BitmapImage>();

        //默认特效UI显示
        public static BitmapImage _defaultImage = new BitmapImage(new Uri("pack://application:,,,/WelmeVan;Component/Resources/Ui/default.jpg"));

        //扫描
        bool _scaning = false;
        /// <summary>
        /// _scaning and _scanLocalBreak form a stop handshake between RefreshLocalWallpaper and
        /// ScanLocalWallpaper: the refresher sets the break flag and polls until the running scan
        /// clears _scaning.
        /// </summary>
        bool _scanLocalBreak;
        /// <summary>
        /// Scheduler that runs each wallpaper scan queued by RefreshLocalWallpaper, created with 1
        /// and Normal priority when the view model is built.
        /// </summary>
        TaskScheduler _ScanLocalWallpaperTask = TaskService.CreateNewScheduler(1, ThreadPriority.Normal);
        //本地物料库
        public string sVideoIdentifyKey { get => _sVideoIdentifyKey; set => Set("sVideoIdentifyKey", ref _sVideoIdentifyKey, value); }
        /// <summary>
        /// Must equal the identify key of the built-in video package registered in Init.
        /// </summary>
        public string _sVideoIdentifyKey = "VideoEffectModule_v1.0";
        public string sWebIdentifyKey { get => _sWebIdentifyKey; set => Set("sWebIdentifyKey", ref _sWebIdentifyKey, value); }
        public string _sWebIdentifyKey = "WebEffectModule_v1.0";
        /// <summary>
        /// Counter for package ids; each iEffectId++ in Init, LoadLocalEffect and ScanLocalEffect
        /// reads and then writes it through the notifying setter, so ids follow registration order.
        /// </summary>
        public int iEffectId { get => _iEffectId; set => Set("iEffectId", ref _iEffectId, value); }
        private int _iEffectId;
        public int iPluginId { get => _iPluginId; set => Set("iPluginId", ref _iPluginId, value); }
        private int _iPluginId;
        public int iPluginGroupId { get => _iPluginGroupId; set => Set("iPluginGroupId", ref _iPluginGroupId, value); }
        private int _iPluginGroupId;
        public int iWebsitId { get => _iWebsitId; set => Set("iWebsitId", ref _iWebsitId, value); }
        private int _iWebsitId;
        /// <summary>
        /// Index of the visible tab, 0 to 8 as handled by SwichTabCmd; tab 6 is the online library
        /// page that the iImgLibSelIndex setter refreshes.
        /// </summary>
        public int iTabIndex { get => _iTabIndex; set => Set("iTabIndex", ref _iTabIndex, value); }
        private int _iTabIndex = 0;
        public string sMonitorName { get => _sMonitorName; set => Set("sMonitorName", ref _sMonitorName, value); }
        /// <summary>
        /// Matches the name LoadMonitor gives monitor index 0, built from the 1-based index, so the
        /// first monitor starts out selected.
        /// </summary>
        private string _sMonitorName = "显示器1";

        //资源管理器模式
        public bool bExplorerOnlyShowIcon { get => _bExplorerOnlyShowIcon; set => Set("bExplorerOnlyShowIcon", ref _bExplorerOnlyShowIcon, value); }
        private bool _bExplorerOnlyShowIcon = false;

        //特效播放列表
        public int iShowPlayList { get => _iShowPlayList; set => Set("iShowPlayList", ref _iShowPlayList, value); }
        /// <summary>
        /// Holds 0 or 1; ShowPlayListCmd toggles it and clears iShowPluginGroupList, so at most one
        /// of the two panels is open.
        /// </summary>
        private int _iShowPlayList = 0;

        /// <summary>
        /// Holds 0 or 1; ShowPluginGroupListCmd toggles it and clears iShowPlayList.
        /// </summary>
        public int iShowPluginGroupList { get => _iShowPluginGroupList; set => Set("iShowPluginGroupList", ref _iShowPluginGroupList, value); }
        private int _iShowPluginGroupList = 0;

        //是否正在工作
        public bool bVideoScan { set => Set("bVideoScan", ref _bVideoScan, value); get => _bVideoScan; }
        /// <summary>
        /// Set by OnAddVideoItemShell while videos remain to be added and cleared once the
        /// remaining count reaches 0.
        /// </summary>
        private bool _bVideoScan = false;
        public string sAddVideoStateInfo { set => Set("sAddVideoStateInfo", ref _sAddVideoStateInfo, value); get => _sAddVideoStateInfo; }
        private string _sAddVideoStateInfo = "";

        public bool bScanFiles { set => Set("bScanFiles", ref _bScanFiles, value); get => _bScanFiles; }
        private bool _bScanFiles = false;
        public string sScanFilesStateInfo { set => Set("sScanFilesStateInfo", ref _sScanFilesStateInfo, value); get => _sScanFilesStateInfo; }
        private string _sScanFilesStateInfo = "";

        public bool bLocalWallpaperScan { set => Set("bLocalWallpaperScan", ref _bLocalWallpaperScan, value); get => _bLocalWallpaperScan; }
        private bool _bLocalWallpaperScan = false;
        public string sScanLocalWallpaperStateInfo { set => Set("sScanLocalWallpaperStateInfo", ref _sScanLocalWallpaperStateInfo, value); get => _sScanLocalWallpaperStateInfo; }
        private string _sScanLocalWallpaperStateInfo = "";
        #endregion

        #region 数据

        //屏幕监听
        public ObservableCollection<MonitorItem> vMonitorList { set => Set("vMonitorList", ref _vMonitorList, value); get => _vMonitorList; }
        /// <summary>
        /// One MonitorItem per monitor, at the same position as the key of that monitor's entry in
        /// vDictMonitorEffect; LoadMonitor and ReloadCurrentEffect rebuild it.
        /// </summary>
        private ObservableCollection<MonitorItem> _vMonitorList = new ObservableCollection<MonitorItem>();
        //特效设置
        public Dictionary<int, MonitorEffectInfo> vDictMonitorEffect = new Dictionary<int, MonitorEffectInfo>();

        /// <summary>
        /// Setting the color calls Instance.RefreshTaskBarEffect(false), so the taskbar is updated
        /// on each change, including when LoadTasBarConfig restores the saved color.
        /// </summary>
        public System.Windows.Media.Color taskSelectColor
        {
            set
            {
                Set("taskSelectColor", ref _taskSelectColor, value);
                Instance.RefreshTaskBarEffect(false);
            }
            get => _taskSelectColor;
        }
        /// <summary>
        /// Default alpha 0x7f, just under half of 0xff, over white.
        /// </summary>
        private System.Windows.Media.Color _taskSelectColor = System.Windows.Media.Color.FromArgb(0x7f, 0xff, 0xff, 0xff);

        public int iImgFrame { get => _iImgFrame; set => Set("iImgFrame", ref _iImgFrame, value); }
        private int _iImgFrame;
        public bool bUseBgAnimation { set => Set("bUseBgAnimation", ref _bUseBgAnimation, value); get => _bUseBgAnimation; }
        private bool _bUseBgAnimation = true;
        public bool bUseSellAddVideo { set => Set("bUseSellAddVideo", ref _bUseSellAddVideo, value); get => _bUseSellAddVideo; }
        private bool _bUseSellAddVideo = true;
        public bool bShowTransTaskbar { set => Set("bShowTransTaskbar", ref _bShowTransTaskbar, value); get => _bShowTransTaskbar; }
        private bool _bShowTransTaskbar = true;
        public bool bOpenTransTaskbar { set => Set("bOpenTransTaskbar", ref _bOpenTransTaskbar, value); get => _bOpenTransTaskbar; }
        /// <summary>
        /// Unlike the blur, color and maximized setters, this setter does not refresh the taskbar;
        /// LoadTasBarConfig follows it with an explicit RefreshTaskBarEffect call.
        /// </summary>
        private bool _bOpenTransTaskbar;
        /// <summary>
        /// Each assignment refreshes the taskbar through Instance without forcing an update.
        /// </summary>
        public bool bUserTaskbarBlur
        {
            set
            {
                Set("bUserTaskbarBlur", ref _bUserTaskbarBlur, value);
                Instance.RefreshTaskBarEffect(false);
            }
            get => _bUserTaskbarBlur;
        }
        private bool _bUserTaskbarBlur;
        /// <summary>
        /// Each assignment refreshes the taskbar through Instance, like the blur and color setters.
        /// </summary>
        public bool bTaskBarMaximizedStateChanged
        {
            set
            {
                Set("bTaskBarMaximizedStateChanged", ref _bTaskBarMaximizedStateChanged, value);
                Instance.RefreshTaskBarEffect(false);
            }
            get => _bTaskBarMaximizedStateChanged;
        }
        private bool _bTaskBarMaximizedStateChanged;
        public bool bAutoStart { set => Set("bAutoStart", ref _bAutoStart, value); get => _bAutoStart; }
        private bool _bAutoStart = false;
        public bool bShowDownTab { set => Set("bShowDownTab", ref _bShowDownTab, value); get => _bShowDownTab; }
        private bool _bShowDownTab = true;
        /// <summary>
        /// Read by OnDownlaoadFinish to decide whether a finished download becomes the current
        /// wallpaper.
        /// </summary>
        public bool bAutoSwitchByDownFin { set => Set("bAutoSwitchByDownFin", ref _bAutoSwitchByDownFin, value); get => _bAutoSwitchByDownFin; }
        private bool _bAutoSwitchByDownFin = true;
        /// <summary>
        /// Filled by ScanLocalEffect with the Effect folder under the app data path each time it
        /// scans.
        /// </summary>
        public string sEffectPath { get => _sEffectPath; set => Set("sEffectPath", ref _sEffectPath, value); }
        string _sEffectPath = "";
        public string sDesignPath { get => _sDesignPath; set => Set("sDesignPath", ref _sDesignPath, value); }
        string _sDesignPath = "";
        public string sPluginPath { get => _sPluginPath; set => Set("sPluginPath", ref _sPluginPath, value); }
        string _sPluginPath = "";
        public string sPluginGroupPath { get => _sPluginGroupPath; set => Set("sPluginGroupPath", ref _sPluginGroupPath, value); }
        string _sPluginGroupPath = "";
        public string sEffectWebPath { get => _sEffectWebPath; set => Set("sEffectWebPath", ref _sEffectWebPath, value); }
        string _sEffectWebPath = "";

        //特效id
        public LocalPackageItem defaultPackageItem { get => _defaultPackageItem; set => Set("defaultPackageItem", ref _defaultPackageItem, value); }
        /// <summary>
        /// The built-in default package created in Init; LoadMonitor copies its key, item and name
        /// into every new MonitorEffectInfo, so it must be set before LoadMonitor runs.
        /// </summary>
        LocalPackageItem _defaultPackageItem;
        //当前选择的显示器
        public MonitorEffectInfo curMonitorEffectSetting { get => _curMonitorEffectSetting; set => Set("curMonitorEffectSetting", ref _curMonitorEffectSetting, value); }
        /// <summary>
        /// Settings of the monitor chosen in the UI; null until SelectMoitorByName first runs,
        /// which the commands and RefreshPluginPower assume has already happened.
        /// </summary>
        MonitorEffectInfo _curMonitorEffectSetting;
        //更新状态
        public ulong _lastChangeTick = 0;
        /// <summary>
        /// Both fields hold TimeHelp.GetTickCount64 values: _lastChangeTick is stamped by
        /// OnEffectChanged and _lastSaveTick by SaveLastConfig.
        /// </summary>
        public ulong _lastSaveTick = 0;
        //资源库
        public Dictionary<string, int> vExitsPackagePathList = new Dictionary<string, int>();
        /// <summary>
        /// Packages by identify key, the key designs use in sEffectName. The vExitsPackagePathList
        /// beside it holds lowercase package folder paths so ScanLocalEffect skips folders already
        /// loaded from settings.
        /// </summary>
        public Dictionary<string, LocalPackageItem> vExitsPackageList = new Dictionary<string, LocalPackageItem>();

        //本地特效列表
        public ICollectionView LocalPackageCollectionView { set; get; }
        /// <summary>
        /// Package list shown in the UI; Init adds the three built-ins first, and saved and scanned
        /// packages follow.
        /// </summary>
        public ObservableCollection<LocalPackageItem> vLocalPackageList { get => _vLocalPackageList; set => Set("vLocalPackageList", ref _vLocalPackageList, value); }
        private ObservableCollection<LocalPackageItem> _vLocalPackageList = new ObservableCollection<LocalPackageItem>();

        private int iUserDesignId = -1;
        /// <summary>
        /// One counter serves local designs, designs re-added by RefreshDesign, and git designs, so
        /// ids stay distinct across both design lists.
        /// </summary>
        private int iDesignId = 1;
        private int iGitDesignId = 1;
        /// <summary>
        /// Designs by the lowercase path of their design.cfg file; LoadDesignByPath checks it, so a
        /// path listed here is not loaded a second time.
        /// </summary>
        public Dictionary<string, LocalDesignItem> vExitsDesignPath = new Dictionary<string, LocalDesignItem>();
        //设计器设置
        public ICollectionView LocalDesignCollectionView { set; get; }
        public ObservableCollection<LocalDesignItem> vLocalDesignList { get => _vLocalDesignList; set => Set("vLocalDesignList", ref _vLocalDesignList, value); }
        private ObservableCollection<LocalDesignItem> _vLocalDesignList = new ObservableCollection<LocalDesignItem>();

        /// <summary>
        /// Git designs keyed the same way, filled only by LoadGitDesign.
        /// </summary>
        public Dictionary<string, LocalDesignItem> vExitsGitDesignPath = new Dictionary<string, LocalDesignItem>();
        public ICollectionView LocalGitDesignCollectionView { set; get; }
        public ObservableCollection<LocalDesignItem> vGitLocalDesignList { get => _vGitLocalDesignList; set => Set("vGitLocalDesignList", ref _vGitLocalDesignList, value); }
        private ObservableCollection<LocalDesignItem> _vGitLocalDesignList = new ObservableCollection<LocalDesignItem>();


        /// <summary>
        /// Set on the dispatcher once InitializeEffect has added the startup lists.
        /// </summary>
        public bool bDesignFinish;
        //视频特效 要保证唯一性
        private uint iVideoId = 1;

        /// <summary>
        /// Videos by lowercase file path, used for duplicate checks; vRefreshVideoList holds the
        /// same items by iId so the Refresh methods can update an item by its id.
        /// </summary>
        public Dictionary<string, LocalVideoItem> vExitsVideoList = new Dictionary<string, LocalVideoItem>();
        public Dictionary<uint, LocalVideoItem> vRefreshVideoList = new Dictionary<uint, LocalVideoItem>();

        public ICollectionView LocalVideoCollectionView { set; get; }
        public ObservableCollection<LocalVideoItem> vLocalVideoList { get => _vLocalVideoList; set => Set("vLocalVideoList", ref _vLocalVideoList, value); }
        private ObservableCollection<LocalVideoItem> _vLocalVideoList = new ObservableCollection<LocalVideoItem>();

        //Web特效
        public bool bAllFinish = false;
        /// <summary>
        /// Starts at 1 because id 0 marks the add-web placeholder that Init adds and SwichWebCmd
        /// treats as the add button.
        /// </summary>
        private uint iWebId = 1;
        /// <summary>
        /// Pre-incremented before each use, so the first local wallpaper gets id 2.
        /// </summary>
        public long LocalWallpaperId = 1;
        /// <summary>
        /// Web effects by lowercase descriptor JSON path.
        /// </summary>
        public Dictionary<string, LocalWebItem> vExitsWebList = new Dictionary<string, LocalWebItem>();
        public ICollectionView LocalWebSitCollectionView { set; get; }
        public ObservableCollection<LocalWebItem> vLocalWebList { get => _vLocalWebList; set => Set("vLocalWebList", ref _vLocalWebList, value); }
        private ObservableCollection<LocalWebItem> _vLocalWebList = new ObservableCollection<LocalWebItem>();
        public ICollectionView LocalWallpaperCollectionView { set; get; }
        public ObservableCollection<LocalWallpaperItem> vLocalWallpaperList { get => _vLocalWallpaperList; set => Set("vLocalWallpaperList", ref _vLocalWallpaperList, value); }
        private ObservableCollection<LocalWallpaperItem> _vLocalWallpaperList = new ObservableCollection<LocalWallpaperItem>();
        /// <summary>
        /// Adds one video reported by a scan and updates the progress text. All work is posted to
        /// the dispatcher because vLocalVideoList is shown in the UI, and a null v only updates the
        /// progress.
        /// </summary>
        void OnAddVideoItemShell(bool bSuccess, LocalVideoItem v, int leftCount)
        {
            _ = Application.Current.Dispatcher.InvokeAsync(() =>
              {
                  try
                  {
                      if (v != null)
                      {
                          //是否已经存在,如果不存在则添加
                          v.sPath = v.sPath.ToLower();
                          // Lowercased first so the duplicate check matches the lowercase keys
                          // used elsewhere; a path already present is ignored.
                          if (!vExitsVideoList.ContainsKey(v.sPath))
                          {
                              // Ids start at 1 because 0 belongs to the add-video placeholder.
                              v.iId = iVideoId++;
                              vLocalVideoList.Add(v);
                              vExitsVideoList.Add(v.sPath, v);
                              vRefreshVideoList.Add(v.iId, v);
                          }
                      }

                      // leftCount is the number still waiting; for example 3 shows the
                      // remaining-count text and keeps bVideoScan true, while 0 clears both.
                      if (leftCount > 0)
                      {
                          sAddVideoStateInfo = string.Format("添加中, 还剩{0}个视频", leftCount);
                          bVideoScan = true;
                      }
                      else
                      {
                          sAddVideoStateInfo = "";
                          bVideoScan = false;
                      }
                  }
                  catch (Exception ex)
                  {
                      RenvaNia.LogHelper.LogError(ex.Message.ToString());
                  }
              }
            );

        }
        /// <summary>
        /// A video counts as existing only when it is registered and its duration text is set, that
        /// is, once its metadata has been filled; path must be the lowercase key.
        /// </summary>
        public bool IsExistVideoItem(string path)
        {
            return vExitsVideoList.ContainsKey(path) && !string.IsNullOrEmpty(vExitsVideoList[path].sDuration);
        }
        /// <summary>
        /// True when the video is unknown, lacks a duration, or has no thumbnail file on disk;
        /// false only when both the metadata and the thumbnail file are present.
        /// </summary>
        public bool IsNeedScanVideoItem(string path)
        {
            if (IsExistVideoItem(path))
            {
                var sThimPath = vExitsVideoList[path].sThumbPicPath;
                if (string.IsNullOrEmpty(sThimPath) || !File.Exists(sThimPath))
                {
                    return true;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the id of a registered path, or 0, which no real video is given, so 0 means not
        /// found.
        /// </summary>
        public uint GetVideoIndex(string path)
        {
            if (vExitsVideoList.ContainsKey(path))
            {
                return vExitsVideoList[path].iId;
            }
            return 0;
        }
        /// <summary>
        /// Registers v under v.sPath exactly as passed, without lowercasing, so callers must pass
        /// the lowercase path to match keys made elsewhere. For a known path it returns at once
        /// when ignorExist is true; otherwise it copies the metadata onto the existing item, which
        /// keeps its id. Unlike OnAddVideoItemShell it does not post to the dispatcher, so the
        /// caller decides the thread.
        /// </summary>
        public void AddVideoItemNew(LocalVideoItem v, bool ignorExist = true)
        {
            if (vExitsVideoList.ContainsKey(v.sPath))
            {
                if (ignorExist) return;
                vExitsVideoList[v.sPath].sName = v.sName;
                vExitsVideoList[v.sPath].sPath = v.sPath;
                vExitsVideoList[v.sPath].sThumbPicPath = v.sThumbPicPath;
                vExitsVideoList[v.sPath].iVideoWidth = v.iVideoWidth;
                vExitsVideoList[v.sPath].iVideoHeight = v.iVideoHeight;
                vExitsVideoList[v.sPath].lDuration = v.lDuration;
                vExitsVideoList[v.sPath].sDuration = v.sDuration;
                return;
            }
            {
                // A new item gets the next id and is entered into the list and both dictionaries
                // together.
                v.iId = iVideoId++;
                vLocalVideoList.Add(v);
                vExitsVideoList[v.sPath] = v;
                vRefreshVideoList[v.iId] = v;
            }
        }
        /// <summary>
        /// Stores a video's length in seconds plus a formatted copy on the item with that id;
        /// unknown ids are ignored.
        /// </summary>
        public void RefreshVideoDuration(uint index, uint lDuration)
        {
            if (vRefreshVideoList.ContainsKey(index))
            {
                // For 3725 seconds the span is 1 h 2 min 5 s and the text becomes 01:02:05; the
                // colons are escaped because custom TimeSpan formats require it.
                TimeSpan ts = TimeSpan.FromSeconds(lDuration);
                vRefreshVideoList[index].lDuration = lDuration;
                vRefreshVideoList[index].sDuration = ts.ToString("hh\\:mm\\:ss");
            }
        }
        /// <summary>
        /// Stores the pixel size reported for the item with that id; unknown ids are ignored.
        /// </summary>
        public void RefreshVideoSize(uint index, int width, int height)
        {
            if (vRefreshVideoList.ContainsKey(index))
            {
                vRefreshVideoList[index].iVideoWidth = width;
                vRefreshVideoList[index].iVideoHeight = height;
            }
        }
        /// <summary>
        /// Points the item at the thumbnail file derived from its path; whether that file exists is
        /// not checked here.
        /// </summary>
        public void RefreshVideoThumb(uint index)
        {
            if (vRefreshVideoList.ContainsKey(index))
            {
                vRefreshVideoList[index].sThumbPicPath = WelmeVan.Helper.ConverVideoTool.GetThumbnailMd5Path(vRefreshVideoList[index].sPath);
            }
        }
        /// <summary>
        /// Registers packages saved in settings whose module file still exists, lowercasing their
        /// folder path and giving each a fresh id. It runs synchronously from InitializeEffect
        /// before the background scan, so the paths it records let ScanLocalEffect skip the same
        /// folders. Dictionary.Add throws on a repeated key or path, and the outer catch then ends
        /// the whole loop.
        /// </summary>
        void LoadLocalEffect()
        {
            try
            {
                var localPackageList = ViewModel.MainSettingMgr.Instance.GetLocalEffectList();
                if (localPackageList != null)
                {
                    foreach (var lc in localPackageList)
                    {
                        // Saved entries whose module file has gone are dropped here.
                        if (File.Exists(lc.GetPackageDllPath().ToLower()))
                        {
                            var p = lc;
                            //路径统一小写
                            p.sPackagePath = p.sPackagePath.ToLower();
                            p.iId = iEffectId++;
                            // Both the identify key and the path are recorded: the key for design
                            // lookups, the path for the folder scan.
                            vExitsPackageList.Add(p.sIdentifyKey, p);
                            vExitsPackagePathList.Add(lc.sPackagePath, 1);
                            vLocalPackageList.Add(p);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Finds package folders under the Effect folder that are not yet known by path or key and
        /// returns new items for them. It runs on InitializeEffect's background task, so it updates
        /// vExitsPackageList and iEffectId there, while the caller posts the returned list to the
        /// dispatcher. Folders without config.json, with JSON that fails to parse, or without their
        /// named module file are skipped.
        /// </summary>
        List<LocalPackageItem> ScanLocalEffect()
        {
            List<LocalPackageItem> tmpLocalPackageList = new List<LocalPackageItem>();
            sEffectPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\Effect");
            try
            {
                if (Directory.Exists(sEffectPath))
                {
                    string[] files = Directory.GetFileSystemEntries(sEffectPath);
                    foreach (string file in files)
                    {
                        string sPackagePath = file.ToLower();
                        // Lowercased for the check because vExitsPackagePathList keys are
                        // lowercase.
                        if (vExitsPackagePathList.ContainsKey(sPackagePath))
                        {
                            continue;
                        }

                        // Only directories are packages; plain files in the folder are skipped.
                        if (File.Exists(file))
                        {
                            continue;
                        }
                        string sConfigPath = file + "\\config.json";
                        if (!File.Exists(sConfigPath))
                        {
                            continue;
                        }
                        string sJsonString = "";

                        // The whole config is read in one call into a buffer the size of the file
                        // and decoded with Encoding.Default before parsing.
                        using (FileStream f = new FileStream(sConfigPath, FileMode.Open, FileAccess.Read))
                        {
                            byte[] bts = new byte[f.Length];
                            f.Read(bts, 0, (int)f.Length);
                            f.Close();
                            sJsonString = Encoding.Default.GetString(bts);
                        }

                        LocalPackageJson json;
                        try
                        {
                            // A parse failure logs the config path and skips only this folder.
                            json = Newtonsoft.Json.JsonConvert.DeserializeObject<LocalPackageJson>(sJsonString);
                        }
                        catch (Exception ex)
                        {
                            RenvaNia.LogHelper.LogError(sConfigPath + " " + ex.Message.ToString());
                            continue;
                        }
                        string tmpIdentifyKey = json.sIdentifyKey;

                        // The identify key from the JSON, not the folder name, decides duplicates,
                        // so two folders declaring the same key yield one package.
                        if (!vExitsPackageList.ContainsKey(tmpIdentifyKey))
                        {
                            try
                            {
                                // The module named in the config must exist inside the folder.
                                if (File.Exists(file + "\\" + json.sModelName))
                                {
                                    var p = new LocalPackageItem();
                                    p.iId = iEffectId++;
                                    // Menu type 1 matches the built-in default package; the
                                    // built-in video and web packages use 0.
                                    p.iMenuType = 1;
                                    p.iResourceType = (int)Models.Constants.PluginSourceEnum.EffectWallpaper;
                                    p.sIdentifyKey = tmpIdentifyKey;
                                    p.sName = json.sName;
                                    p.sDesc = json.sDesc;
                                    p.sGroup = json.sGroup;
                                    p.sThumbPicPath = file + "\\" + json.sThumbPicName;
                                    p.iOverheadLevel = json.iOverheadLevel;
                                    p.sModelName = json.sModelName.ToLower();
                                    // Kept with the folder's original case, unlike packages loaded
                                    // from settings, which are lowercased.
                                    p.sPackagePath = file;

                                    // Registered at once so designs loaded later in the same
                                    // startup can find this package by key.
                                    vExitsPackageList.Add(p.sIdentifyKey, p);
                                    tmpLocalPackageList.Add(p);
                                }
                            }
                            catch (Exception ex)
                            {
                                RenvaNia.LogHelper.LogError(ex.Message.ToString());
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return tmpLocalPackageList;

        }
        /// <summary>
        /// A malformed config is logged and, like an empty one, gives null.
        /// </summary>
        static T DeserializeOrNull<T>(string sJsonString) where T : class
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(sJsonString);
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
                return null;
            }
        }
        /// <summary>
        /// Builds a design item from path plus design.cfg, or returns null when that file is
        /// missing or already registered, its JSON is unreadable, or it names an effect package
        /// that is not registered. Callers pass a lowercase folder so the lowercased design.cfg
        /// path used as key matches vExitsDesignPath. The result is not registered here; callers
        /// add it to a list and dictionary.
        /// </summary>
        LocalDesignItem LoadDesignByPath(string path)
        {
            var sDesignConfigPath = path + "\\design.cfg";
            // The existence and registration checks use the path as given, while the stored
            // designPath is lowercased; for lowercase input they agree.
            if (File.Exists(sDesignConfigPath) && !vExitsDesignPath.ContainsKey(sDesignConfigPath))
            {
                string sJsonString = "";
                using (FileStream f = new FileStream(sDesignConfigPath, FileMode.Open, FileAccess.Read))
                {
                    byte[] bts = new byte[f.Length];
                    f.Read(bts, 0, (int)f.Length);
                    f.Close();
                    sJsonString = Encoding.Default.GetString(bts);
                }

                var json = DeserializeOrNull<EffectDesignJson>(sJsonString);
                if (json == null)
                {
                    return null;
                }
                // A design naming the old plugin module id is mapped to the default effect id, so
                // it resolves to the built-in default package.
                if (json.sEffectName == "DefaultPluginModule_v1.0")
                {
                    json.sEffectName = "DefaultEffectModule_v1.0";
                }
                // A design whose effect package is not loaded is skipped, so packages must be
                // registered before designs are loaded.
                if (vExitsPackageList.ContainsKey(json.sEffectName))
                {
                    try
                    {
                        var design = new LocalDesignItem();
                        design.iId = iDesignId++;
                        design.designPath = sDesignConfigPath.ToLower();
                        design.author = json.author;
                        design.authorEmail = json.email;
                        design.sName = json.sName;
                        design.sDesc = json.sDesc;
                        design.sConfigPath = path + "\\" + json.sConfigFile;
                        design.sConfigPath = design.sConfigPath.ToLower();
                        design.sEffectName = json.sEffectName;
                        // Copies the package's module path so the design can be run without
                        // another lookup.
                        design.sModelParh = vExitsPackageList[json.sEffectName].GetPackageDllPath().ToLower();
                        design.lCreateTime = json.lCreatTime;
                        design.sThumbFile = path + "\\" + json.sThumbFile;
                        design.sDesignRatio = json.sDesignRatio;
                        design.bSavePlugin = json.bSavePlugin;
                        design.sGroup = json.sGroup;
                        design.iEnergyLevel = json.iEnergyLevel;
                        // An empty group falls back to a fixed undefined-group label so grouping
                        // in the UI always has a value.
                        if (string.IsNullOrEmpty(design.sGroup))
                            design.sGroup = "UnDefine(未分组)";

                        return design;

                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns designs saved in settings whose design.cfg still exists, then any other design
        /// folders under the Design folder. Saved entries are registered first, so LoadDesignByPath
        /// skips those folders during the scan. It runs on the background task after
        /// ScanLocalEffect because each folder design needs its package.
        /// </summary>
        List<LocalDesignItem> LoadDesign()
        {
            List<LocalDesignItem> localDesignList = new List<LocalDesignItem>();

            try
            {
                sDesignPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\Design");
                var designs = ViewModel.MainSettingMgr.Instance.GetLocalDesignList();
                if (designs != null)
                {
                    foreach (var d in designs)
                    {
                        // Saved designs get fresh ids, and their paths are lowercased to match the
                        // dictionary keys.
                        d.iId = iDesignId++;
                        d.designPath = d.designPath.ToLower();
                        d.sConfigPath = d.sConfigPath.ToLower();
                        // A saved design is kept only while its design.cfg exists and its path has
                        // not been seen yet.
                        if (File.Exists(d.designPath) && !vExitsDesignPath.ContainsKey(d.designPath))
                        {
                            localDesignList.Add(d);
                            vExitsDesignPath.Add(d.designPath, d);
                        }
                    }
                }
                // Folder entries are lowercased before LoadDesignByPath, giving the same key form
                // as the saved entries.
                if (Directory.Exists(sDesignPath))
                {
                    string[] files = Directory.GetFileSystemEntries(sDesignPath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        string sdesignPath = files[i].ToLower();
                        var d = LoadDesignByPath(sdesignPath);
                        if (d != null)
                        {
                            localDesignList.Add(d);
                            vExitsDesignPath.Add(d.designPath, d);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return localDesignList;
        }
        /// <summary>
        /// Loads designs from the git sync folder into a new list and vExitsGitDesignPath.
        /// LoadDesignByPath checks vExitsDesignPath, so a path already in the local design list is
        /// not loaded again here. It is called from the SyncGit callback after a successful sync.
        /// </summary>
        internal List<LocalDesignItem> LoadGitDesign()
        {
            List<LocalDesignItem> localDesignList = new List<LocalDesignItem>();

            try
            {
                if (Directory.Exists(DesignGitSync.CurSyncPath))
                {
                    string[] files = Directory.GetFileSystemEntries(DesignGitSync.CurSyncPath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        string sdesignPath = files[i].ToLower();
                        var d = LoadDesignByPath(sdesignPath);
                        if (d != null)
                        {
                            localDesignList.Add(d);
                            vExitsGitDesignPath.Add(d.designPath, d);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return localDesignList;
        }
        /// <summary>
        /// Loads plugins in two stages like packages: saved plugins whose module exists, then
        /// unknown folders under the plugin folder that carry config.json and the named module. A
        /// local path dictionary stops the folder scan from reloading saved plugins, and
        /// vExitsPluginList, which already holds the built-in plugin from Init, stops repeated
        /// identify keys.
        /// </summary>
        List<LocalPluginItem> LoadPlugin()
        {
            List<LocalPluginItem> localPluginList = new List<LocalPluginItem>();
            try
            {
                sPluginPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\plugin");

                var plugins = ViewModel.MainSettingMgr.Instance.GetLocalPluginList();
                Dictionary<string, int> localPackageList = new Dictionary<string, int>();
                if (plugins != null)
                {
                    foreach (var f in plugins)
                    {
                        // Saved plugins whose module file has gone are dropped.
                        if (File.Exists(f.GetPackageDllPath().ToLower()))
                        {
                            var p = f;
                            //路径统一小写
                            p.sPackagePath = p.sPackagePath.ToLower();
                            p.iId = iPluginId++;
                            vExitsPluginList.Add(p.sIdentifyKey, p);
                            localPackageList.Add(f.sPackagePath, 1);
                            localPluginList.Add(p);
                        }
                    }
                }
                if (Directory.Exists(sPluginPath))
                {
                    string[] files = Directory.GetFileSystemEntries(sPluginPath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        string file = files[i];

                        string sPackagePath = file.ToLower();
                        // Saved paths were lowercased when recorded, so the lowercase folder path
                        // matches them.
                        if (localPackageList.ContainsKey(sPackagePath))
                            continue;
                        // Only directories can be plugins; plain files are skipped.
                        if (File.Exists(file)) continue;
                        string sConfigPath = file + "\\config.json";
                        if (!File.Exists(sConfigPath)) continue;

                        string sJsonString = "";
                        using (FileStream f = new FileStream(sConfigPath, FileMode.Open, FileAccess.Read))
                        {
                            byte[] bts = new byte[f.Length];
                            f.Read(bts, 0, (int)f.Length);
                            f.Close();
                            sJsonString = Encoding.Default.GetString(bts);
                        }

                        var json = DeserializeOrNull<LocalPluginJson>(sJsonString);
                        if (json == null)
                        {
                            continue;
                        }

                        string tmpIdentifyKey = json.sIdentifyKey;

                        // The built-in plugin's key is in vExitsPluginList from Init, so a folder
                        // declaring that key is ignored.
                        if (!vExitsPluginList.ContainsKey(tmpIdentifyKey))
                        {
                            try
                            {
                                if (File.Exists(file + "\\" + json.sModelName))
                                {

                                    var p = new LocalPluginItem();
                                    p.iId = iPluginId++;
                                    p.iResourceType = (int)Models.Constants.PluginSourceEnum.EffectWallpaper;
                                    p.sIdentifyKey = tmpIdentifyKey;
                                    p.sName = json.sName;
                                    p.sDesc = json.sDesc;
                                    p.sGroup = json.sGroup;
                                    p.sThumbPicPath = file + "\\" + json.sThumbPicName;
                                    p.iOverheadLevel = json.iOverheadLevel;
                                    p.sModelName = json.sModelName.ToLower();
                                    p.sPackagePath = file;

                                    vExitsPluginList.Add(p.sIdentifyKey, p);
                                    localPackageList.Add(p.sPackagePath, 1);
                                    localPluginList.Add(p);
                                }
                            }
                            catch (Exception ex)
                            {
                                RenvaNia.LogHelper.LogError(ex.Message.ToString());
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return localPluginList;
        }
        /// <summary>
        /// Returns plugin groups saved in settings whose pluginlist.cfg exists, then folders under
        /// pluginGroup that contain a pluginlist.cfg. Both stages key vExitsPluginGroupList by the
        /// lowercase pluginlist.cfg path, so the scan does not add a saved group again. A folder
        /// group takes its name from the folder and its time from the file's creation time.
        /// </summary>
        List<LocalPluginGroupItem> LoadPluginGroup()
        {
            List<LocalPluginGroupItem> localPluginList = new List<LocalPluginGroupItem>();

            try
            {
                sPluginGroupPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\pluginGroup");

                var plugins = ViewModel.MainSettingMgr.Instance.GetLocalPluginGroupList();
                if (plugins != null)
                {
                    foreach (var f in plugins)
                    {
                        // A saved group is kept only while its pluginlist.cfg file exists.
                        if (File.Exists(f.sPluginPath.ToLower()))
                        {
                            var p = f;
                            p.iId = iPluginGroupId++;
                            //路径统一小写
                            p.sFullPath = p.sFullPath.ToLower();
                            p.sPluginPath = p.sPluginPath.ToLower();
                            vExitsPluginGroupList.Add(p.sPluginPath, p);
                            localPluginList.Add(p);
                        }
                    }
                }

                if (Directory.Exists(sPluginGroupPath))
                {
                    string[] files = Directory.GetFileSystemEntries(sPluginGroupPath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        string file = files[i];
                        // Plain files are skipped; only sub-folders can be groups.
                        if (!Directory.Exists(file)) continue;
                        string sPackagePath = file.ToLower();
                        string sConfigPath = sPackagePath + "\\pluginlist.cfg";

                        if (!vExitsPluginGroupList.ContainsKey(sConfigPath))
                        {
                            if (File.Exists(sConfigPath))
                            {
                                var p = new LocalPluginGroupItem();
                                p.iId = iPluginGroupId++;
                                //路径统一小写
                                p.sFullPath = sPackagePath.ToLower();
                                p.sPluginPath = sConfigPath.ToLower();
                                // For a folder ending in \mygroup the group is named mygroup.
                                p.sName = Path.GetFileName(sPackagePath);

                                var fileInfo = new System.IO.FileInfo(p.sPluginPath);
                                p.CreateTime = fileInfo.CreationTime;

                                vExitsPluginGroupList.Add(p.sPluginPath, p);
                                localPluginList.Add(p);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return localPluginList;

        }
        /// <summary>
        /// Clears the shown wallpapers and starts a fresh scan of the download folder. The clear is
        /// posted to the dispatcher and the scan is queued on _ScanLocalWallpaperTask. A scan
        /// already running is asked to stop through _scanLocalBreak and waited for before the new
        /// one starts.
        /// </summary>
        internal void RefreshLocalWallpaper()
        {
            _ = Application.Current.Dispatcher.InvokeAsync(() =>
            {
                {
                    vLocalWallpaperList.Clear();
                }
            });
            _ = Task.Factory.StartNew(() =>
             {
                 if (_scaning)
                 {
                     _scanLocalBreak = true;
                     // Sleeps in 100 ms steps on the scan scheduler, not on the UI thread, until
                     // the running scan returns and clears _scaning.
                     while (_scaning)
                     {
                         Thread.Sleep(100);
                     }
                 }
                 ScanLocalWallpaper();
             }, CancellationToken.None, TaskCreationOptions.None, _ScanLocalWallpaperTask);
        }
        /// <summary>
        /// Reads .jpg, .jpeg, .png and .bmp files from the download folder and adds items to
        /// vLocalWallpaperList in dispatcher batches. A batch is sent once the pending list passes
        /// 100 items and the rest goes at the end, so 250 images arrive as 101, 101 and 48. It
        /// stops early when _scanLocalBreak is set, and the list it returns holds only the last
        /// batch, not everything found.
        /// </summary>
        List<LocalWallpaperItem> ScanLocalWallpaper()
        {
            List<LocalWallpaperItem> tmpLocalWallpaperList = new List<LocalWallpaperItem>();
            try
            {
                var folder = Instance.GetTempDownloadFolder();
                // A missing folder returns an empty list before _scaning is set.
                if (!Directory.Exists(folder))
                {
                    return tmpLocalWallpaperList;
                }
                _scaning = true;
                string[] files = Directory.GetFileSystemEntries(folder);
                foreach (string file in files)
                {
                    // Checked before every entry; on a break both flags are reset so the waiting
                    // refresher can go on.
                    if (_scanLocalBreak)
                    {
                        _scanLocalBreak = false;
                        _scaning = false;
                        return tmpLocalWallpaperList;
                    }
                    if (File.Exists(file))
                    {
                        string fileName = Path.GetFileNameWithoutExtension(file);
                        string ext = Path.GetExtension(file).ToLower();
                        // Extensions are compared ignoring case.
                        if (string.Compare(ext, ".jpg", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(ext, ".jpeg", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(ext, ".png", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(ext, ".bmp", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Ids come from the shared LocalWallpaperId counter, which
                            // AddLocalWallpaper also advances.
                            tmpLocalWallpaperList.Add(WelmeVan.Helper.CoverFromImageThumb.ConverLocalWallpaperItem(++LocalWallpaperId, file));
                            if (tmpLocalWallpaperList.Count > 100)
                            {
                                List<LocalWallpaperItem> willAddList = new List<LocalWallpaperItem>();
                                // A copy is posted because tmpLocalWallpaperList is cleared right
                                // after posting and would be empty when the post runs.
                                willAddList?.AddRange(tmpLocalWallpaperList);
                                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                                  {
                                      try
                                      {

                                          foreach (var v in willAddList)
                                          {
                                              vLocalWallpaperList.Add(v);
                                          }

                                      }
                                      catch
                                      {

                                      }
                                  });
                                tmpLocalWallpaperList.Clear();
                            }
                        }
                    }
                }
                // The last partial batch is posted as it stands, since nothing clears the list
                // after this.
                if (tmpLocalWallpaperList.Count > 0)
                {
                    _ = Application.Current.Dispatcher.InvokeAsync(() =>
                     {

                         try
                         {
                             foreach (var v in tmpLocalWallpaperList)
                             {
                                 vLocalWallpaperList.Add(v);
                             }
                             _scaning = false;
                         }
                         catch
                         {

                         }
                     });
                }


            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            // Cleared here as well, so the flag is reset even when no final batch is posted or an
            // exception was logged.
            _scaning = false;
            return tmpLocalWallpaperList;

        }
        /// <summary>
        /// Linear search of the shown wallpapers, ignoring case, so its cost grows with the list.
        /// </summary>
        bool IsExitsLocalWallpaper(string path)
        {
            foreach (var v in vLocalWallpaperList)
            {
                if (string.Compare(path, v.sPath, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds one image file unless a wallpaper with that path is already shown, and drops an
        /// item that cannot be built. The parameter Thread is a flag: true posts the add to the
        /// dispatcher for callers on other threads, false adds directly for callers already on the
        /// UI thread.
        /// </summary>
        public void AddLocalWallpaper(string path, bool Thread = true)
        {
            if (IsExitsLocalWallpaper(path))
                return;

            // The id counter advances even when no item comes back.
            var item = WelmeVan.Helper.CoverFromImageThumb.ConverLocalWallpaperItem(++LocalWallpaperId, path);
            if (item == null)
            {
                return;
            }
            if (Thread)
            {
                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                  {
                      try
                      {
                          vLocalWallpaperList.Add(item);
                      }
                      catch
                      {

                      }
                  });
            }
            else
            {
                vLocalWallpaperList.Add(item);
            }
        }
        /// <summary>
        /// Returns saved videos whose files still exist as new items without ids; InitializeEffect
        /// gives them ids and registers them on the dispatcher. Videos whose thumbnail is missing
        /// are passed together to RunScanVideo in one call.
        /// </summary>
        List<LocalVideoItem> LoadVideoEffect()
        {
            List<LocalVideoItem> tmpVideoList = new List<LocalVideoItem>();
            try
            {
                List<string> willScanVideo = new List<string>();
                var videos = ViewModel.MainSettingMgr.Instance.GetVideoList();
                if (videos != null)
                {
                    foreach (var v in videos)
                    {
                        // Lowercased before the existence check so the item's key form matches
                        // vExitsVideoList.
                        v.sPath = v.sPath.ToLower();
                        if (File.Exists(v.sPath))
                        {
                            var item = new LocalVideoItem();
                            item.sPath = v.sPath.ToLower();
                            item.sName = v.sName;
                            item.lDuration = v.lDuration;
                            item.sDuration = v.sDuration;
                            item.iVideoWidth = v.iVideoWidth;
                            item.iVideoHeight = v.iVideoHeight;
                            string sThumbPath = v.sThumbPicPath;
                            // An empty thumbnail path and a missing thumbnail file both mean the
                            // thumbnail must be made again.
                            if (string.IsNullOrEmpty(sThumbPath) || !File.Exists(sThumbPath))
                            {
                                willScanVideo.Add(item.sPath);
                            }
                            item.sThumbPicPath = sThumbPath;
                            tmpVideoList.Add(item);
                        }
                    }
                    if (willScanVideo.Count > 0)
                    {
                        WelmeVan.Helper.CoverFromVideoShellNew.Instance.RunScanVideo(willScanVideo);
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return tmpVideoList;
        }
        /// <summary>
        /// Loads saved web effects whose main file exists, then scans WebSiteEffect sub-folders for
        /// a descriptor JSON not yet known. Items are keyed by lowercase descriptor path and get
        /// ids from iWebId on this background thread; the caller posts the list to the UI later.
        /// </summary>
        List<LocalWebItem> LoadWebsitEffect()
        {
            List<LocalWebItem> tmpWebList = new List<LocalWebItem>();
            try
            {
                var webs = ViewModel.MainSettingMgr.Instance.GetWebEffectList();
                if (webs != null)
                {
                    foreach (var w in webs)
                    {
                        w.EffectPath = w.EffectPath.ToLower();
                        w.EffectJsonPath = w.EffectJsonPath.ToLower();
                        if (File.Exists(w.EffectPath))
                        {
                            w.iId = (int)iWebId++;
                            // The lowercased paths set here make the key match what LoadWebFile
                            // produces for the same file.
                            vExitsWebList.Add(w.EffectJsonPath, w);
                            tmpWebList.Add(w);
                        }
                    }
                }
                sEffectWebPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\WebSiteEffect");
                if (Directory.Exists(sEffectWebPath))
                {
                    string[] files = Directory.GetFileSystemEntries(sEffectWebPath);
                    foreach (string file in files)
                    {
                        string sWebPath = file.ToLower();
                        // Two descriptor names are tried in each folder, and the first one wins
                        // when both files exist.
                        string sLivelyPath = sWebPath + "\\livelyinfo.json";
                        string sEffectInfoPath = sWebPath + "\\effectinfo.json";
                        // A folder already registered under either descriptor is skipped, so one
                        // folder never yields two effects.
                        if (vExitsWebList.ContainsKey(sLivelyPath) || vExitsWebList.ContainsKey(sEffectInfoPath))
                        {
                            continue;
                        }
                        if (!vExitsWebList.ContainsKey(sLivelyPath) && File.Exists(sLivelyPath))
                        {
                            var item = LoadWebFile(sLivelyPath, false);
                            if (item != null)
                            {
                                item.iId = (int)iWebId++;
                                vExitsWebList.Add(item.EffectJsonPath, item);
                                tmpWebList.Add(item);
                            }
                        }
                        else if (!vExitsWebList.ContainsKey(sEffectInfoPath) && File.Exists(sEffectInfoPath))
                        {
                            var item = LoadWebFile(sEffectInfoPath, false);
                            if (item != null)
                            {
                                item.iId = (int)iWebId++;
                                vExitsWebList.Add(item.EffectJsonPath, item);
                                tmpWebList.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return tmpWebList;
        }
        /// <summary>
        /// Copies saved settings into the bound properties. Several setters do more than store:
        /// iImgLibSelIndex looks up ImageLibrayItems, and each eff* setter posts its scaled value
        /// to the main window's effect once that window exists. An empty temp folder setting falls
        /// back to the default download folder, which is created if missing.
        /// </summary>
        async void LoadExitStyle()
        {
            iExitStyle = ViewModel.MainSettingMgr.Instance.GetExitStyle();
            bUseBgAnimation = ViewModel.MainSettingMgr.Instance.IsUseBackgroundAnimation();
            bShowTransTaskbar = ViewModel.MainSettingMgr.Instance.IsShowTransTaskbar();
            bShowDownTab = ViewModel.MainSettingMgr.Instance.IsShowDownTab();
            iPlayVideoType = ViewModel.MainSettingMgr.Instance.GetPlayVideoType();
            iPluginIndepType = ViewModel.MainSettingMgr.Instance.GetPluginIndepType();
            sTempFolder = ViewModel.MainSettingMgr.Instance.GetTeamFolder();
            if (string.IsNullOrEmpty(sTempFolder))
                sTempFolder = GetDefaultDownloadFolder();
            iImgLibSelIndex = ViewModel.MainSettingMgr.Instance.GetImgLibSelIndex();
            bUseSellAddVideo = ViewModel.MainSettingMgr.Instance.IsUseSellAddVideo();
            sBackgroundPath = ViewModel.MainSettingMgr.Instance.GetBackgroundPath();
            effWarpFlag = ViewModel.MainSettingMgr.Instance.GetEffWarpFlag();
            effRefracton = ViewModel.MainSettingMgr.Instance.GetEffRefracton();
            effOrg = ViewModel.MainSettingMgr.Instance.GetEffOrg();
            effHue = ViewModel.MainSettingMgr.Instance.GetEffHue();
            effSat = ViewModel.MainSettingMgr.Instance.GetEffSat();
            effLum = ViewModel.MainSettingMgr.Instance.GetEffLum();
            // The git sync object receives its default-repository flag and address here, before
            // InitializeEffect calls SyncGit.
            DesignGitSync.UserDefaultGit = ViewModel.MainSettingMgr.Instance.MainSetting.bUserDefaultDesignGit;
            DesignGitSync.GitAdress = ViewModel.MainSettingMgr.Instance.MainSetting.sDesignGitAdress;
            GitLocalPath = ViewModel.MainSettingMgr.Instance.MainSetting.sGitSyncLocalPath;
            bAutoSwitchByDownFin = ViewModel.MainSettingMgr.Instance.MainSetting.bAutoSwitchByDownFin;
        }
        /// <summary>
        /// Restores the taskbar settings. Three of the setters already refresh the taskbar on each
        /// assignment, and the final call refreshes once more, even when nothing was saved.
        /// </summary>
        void LoadTasBarConfig()
        {
            try
            {
                var taskBarInfo = ViewModel.MainSettingMgr.Instance.GetTaskBarTrans();
                if (taskBarInfo != null)
                {
                    bOpenTransTaskbar = taskBarInfo.bTransTaskbar;
                    bUserTaskbarBlur = taskBarInfo.bTaskbarBlur;
                    taskSelectColor = taskBarInfo.taskbarColor;
                    bTaskBarMaximizedStateChanged = taskBarInfo.bMaximizedStateChanged;
                }
                RefreshTaskBarEffect(false);
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }

        }
        /// <summary>
        /// Reads the saved per-monitor effects, then on the dispatcher puts each one whose monitor
        /// still exists into vDictMonitorEffect, starts or stops it, and resumes auto-switching. It
        /// then selects the first monitor with a running effect, or monitor 0; saved entries for
        /// monitors that no longer exist are dropped. This post is queued before InitializeEffect's
        /// main batch, so curMonitorEffectSetting is normally set by the time that batch calls
        /// RefreshPluginPower.
        /// </summary>
        void LoadLastMonitorEffect()
        {
            try
            {
                var vEffectList = ViewModel.MainSettingMgr.Instance.GetMonitorEffectList();

                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                  {
                      try
                      {
                          //加载之前的效果
                          if (vEffectList != null)
                          {
                              foreach (var v in vEffectList)
                              {
                                  // Only indexes created by LoadMonitor are accepted.
                                  if (vDictMonitorEffect.ContainsKey(v.iMonitorIndex))
                                  {
                                      vDictMonitorEffect[v.iMonitorIndex] = v;
                                      UpdataMoitor(v);
                                      if (v.bStartAutoSwitch)
                                      {
                                          v.StartAutoSwitch();
                                      }
                                  }
                              }
                          }
                          //获取显示设置
                          int index = 0;
                          // Walks the dictionary in its enumeration order and stops at the first
                          // running effect; if only monitor 1 runs, index becomes 1 and that
                          // monitor is selected.
                          foreach (var v in vDictMonitorEffect)
                          {
                              if (v.Value.bStartEffect)
                              {
                                  index = v.Value.iMonitorIndex;
                                  break;
                              }
                          }
                          // bInit true makes SelectMoitorByName skip writing back the outgoing
                          // curMonitorEffectSetting, which is still null on first start.
                          if (vDictMonitorEffect != null && index < vMonitorList.Count)
                          {
                              SelectMoitorByName(vMonitorList[index].sMonitorName, true);
                          }


                      }
                      catch (Exception ex)
                      {
                          RenvaNia.LogHelper.LogError(ex.Message.ToString());
                      }

                  });
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Starts all data loading. Saved packages load synchronously, and everything else runs in
        /// one Task.Run so disk and network work stays off the caller's thread. Inside the task,
        /// packages come before designs because each design needs its package. The monitor effects
        /// are posted before the main batch so the current monitor exists when plugin power flags
        /// are refreshed.
        /// </summary>
        void InitializeEffect()
        {
            LoadLocalEffect();
            _ = Task.Run(() =>
            {
                try
                {
                    // New package folders are scanned first so the designs loaded afterwards can
                    // find their packages.
                    List<LocalPackageItem> tmpLocalPackageList = ScanLocalEffect();

                    LoadTasBarConfig();
                    LoadLastMonitorEffect();

                    List<LocalVideoItem> tmpVideoList = LoadVideoEffect();

                    List<LocalWebItem> tmpWebEffect = LoadWebsitEffect();

                    List<LocalDesignItem> tmpDesignList = LoadDesign();

                    List<LocalPluginItem> tmpPluginList = LoadPlugin();

                    List<LocalPluginGroupItem> tmpPluginGroupList = LoadPluginGroup();

                    // Reads the Explorer icons-only setting, with 1 as the result when the value
                    // is absent.
                    object iconsOnly = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "IconsOnly", 1);
                    bExplorerOnlyShowIcon = (int)iconsOnly == 1;

                    // All loaded lists are added in one dispatcher post; video ids are handed out
                    // here on the UI thread, and videos repeating a lowercase path are dropped.
                    _ = Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        try
                        {
                            foreach (var v in tmpLocalPackageList)
                            {
                                vLocalPackageList.Add(v);
                            }

                            foreach (LocalVideoItem v in tmpVideoList)
                            {
                                v.sPath = v.sPath.ToLower();
                                if (!vExitsVideoList.ContainsKey(v.sPath))
                                {
                                    v.iId = iVideoId++;
                                    vLocalVideoList.Add(v);
                                    vExitsVideoList.Add(v.sPath, v);
                                    vRefreshVideoList.Add(v.iId, v);
                                }
                            }

                            foreach (LocalWebItem v in tmpWebEffect)
                            {
                                vLocalWebList.Add(v);
                            }
                            foreach (LocalDesignItem v in tmpDesignList)
                            {
                                vLocalDesignList.Add(v);
                            }
                            foreach (LocalPluginItem v in tmpPluginList)
                            {
                                vLocalPluginList.Add(v);
                            }
                            // Needs curMonitorEffectSetting, which the monitor post queued earlier
                            // sets.
                            RefreshPluginPower();
                            bDesignFinish = true;
                            // The wallpaper scan starts only after the other lists have been
                            // added.
                            RefreshLocalWallpaper();
                            foreach (var v in tmpPluginGroupList)
                            {
                                vLocalPluginGroupList.Add(v);
                            }
                        }
                        catch (Exception ex)
                        {
                            RenvaNia.LogHelper.LogError(ex.Message.ToString());
                        }

                    });
                    // The update check and git sync start once the UI batch is queued; they do not
                    // wait for it to run.
                    CheckUpdata();
                    // An empty or unusable git path falls back to the default path under app data.
                    if (!CheckGitLocalPath())
                    {
                        _gitLocalPath = _defaultLocalPath;
                    }
                    // Git designs are loaded only after a successful sync and then added on the
                    // dispatcher.
                    DesignGitSync.SyncGit(suc =>
                    {
                        if (suc)
                        {
                            List<LocalDesignItem> tmpLocalGitDesignList = LoadGitDesign();
                            _ = Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                foreach (LocalDesignItem d in tmpLocalGitDesignList)
                                {
                                    vGitLocalDesignList.Add(d);
                                }
                            });
                        }
                    });

                }
                catch (Exception ex)
                {
                    RenvaNia.LogHelper.LogError(ex.Message.ToString());
                }
                // Play list files are listed even if the loading above threw, because this part
                // sits outside its try block.
                var sPlayListPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\PlayList");
                if (Directory.Exists(sPlayListPath))
                {
                    _ = Application.Current.Dispatcher.InvokeAsync(() =>
                      {
                          try
                          {
                              // Only *.pls files are listed; each becomes an entry named after the
                              // file without extension.
                              string[] files = Directory.GetFiles(sPlayListPath, "*.pls");
                              foreach (var f in files)
                              {
                                  var v = new PlayListFile();
                                  v.Name = Path.GetFileNameWithoutExtension(f);
                                  v.FilePath = f.ToLower();
                                  vLocalPlayListFile.Add(v);
                              }
                          }
                          catch (Exception ex)
                          {
                              RenvaNia.LogHelper.LogError(ex.Message.ToString());
                          }

                      });

                }
            });
        }

        /// <summary>
        /// Copies the server's update info into the bound properties and turns literal backslash-n
        /// pairs in the description into real line breaks. For a non-zero type it sets the
        /// installer path under Updata, named after the new version. If that file is absent, the
        /// whole Updata folder is deleted first so older installers do not pile up.
        /// </summary>
        void OnGetUpdateInfo(UpdataInfo up)
        {
            iUpdataType = up.type;
            sNewVersion = up.version;
            sNewUpdataDesc = up.desc;
            sNewUpdataUrl = up.url;
            sNewUpdataMd5 = up.md5;
            iNewUpdataType = up.type;
            sNewUpdataDesc = sNewUpdataDesc.Replace("\\n", "\n");

            if (iUpdataType != 0)
            {
                sNewUpdataFilePath = AssistTools.Instance.GetAppdataPath("WelmeVan\\Updata\\update_" + sNewVersion + ".exe");

                if (!File.Exists(sNewUpdataFilePath))
                {
                    //文件夹初始化
                    var dir = Path.GetDirectoryName(sNewUpdataFilePath);
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
            }
        }
        /// <summary>
        /// Fetches the update descriptor on a background task and compares versions with
        /// GetVersion; nothing else happens unless the server version is higher. Types 0 and 1 only
        /// record the info, type 2 also starts the download, and type 99 ends the process at once.
        /// Any other type only sets iUpdataType.
        /// </summary>
        void CheckUpdata()
        {
            string url = "https://www.wallpaper.example/updataV1.json";
            _ = Task.Run(() =>
              {
                  try
                  {
                      var resultStr = "";
                      // An empty reply is logged as a failed check and ends the task.
                      ColkFx.LibCurl.LibCurlService.Instance.HttpGet(url, 100, out resultStr);
                      if (string.IsNullOrEmpty(resultStr))
                      {
                          RenvaNia.LogHelper.LogError("获取更新信息失败");
                          return;
                      }
                      var up = System.Text.Json.JsonSerializer.Deserialize<UpdataInfo>(resultStr);
                      // The server version goes through GetVersion; a version that does not parse
                      // throws and is logged.
                      fNewVersion = GetVersion(up.version);
                      bHaveUpdata = fNewVersion > fVersion;
                      if (!bHaveUpdata)
                      {
                          return;
                      }
                      iUpdataType = up.type;
                      switch (up.type)
                      {
                          case 0:
                              {
                                  OnGetUpdateInfo(up);

                              }
                              break;
                          case 1:
                              {
                                  OnGetUpdateInfo(up);
                              }
                              break;
                          case 2:
                              {
                                  OnGetUpdateInfo(up);
                                  StartDownloaUpdata();

                              }
                              break;
                          // Type 99 ends the process immediately, without saving anything.
                          case 99:
                              {
                                  Environment.Exit(0);
                              }
                              break;
                      }

                  }
                  catch (Exception ex)
                  {
                      RenvaNia.LogHelper.LogError(ex.Message.ToString());
                  }
              });
        }
        /// <summary>
        /// Downloads the installer and runs it once its MD5 matches sNewUpdataMd5, and bUpdataing
        /// stops a second start while one is running. The request is made on a new background
        /// thread and the body is copied on a thread-pool worker, so the caller returns at once.
        /// Progress is published through iDownMax and iDownCur.
        /// </summary>
        void StartDownloaUpdata()
        {
            // Any failure, in this method or in its download threads, clears the flags and says so.
            void OnDownloadFailed()
            {
                bUpdataing = false;
                bUpdataingDownFinish = false;
                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    MessageBox.Show("下载更新失败.");
                });
            }
            try
            {
                if (bUpdataing)
                {
                    return;
                }
                bUpdataing = true;
                bUpdataingDownFinish = false;

                // A background thread does not keep the process alive if the app exits meanwhile.
                Thread th = new Thread(new ParameterizedThreadStart((obj) =>
                {
                    try
                    {
                        var dir = Path.GetDirectoryName(sNewUpdataFilePath);
                        if (!Directory.Exists(dir))
                            Directory.CreateDirectory(dir);
                        // An installer already on disk with the expected MD5 is run without
                        // downloading; one with a different MD5 is deleted and fetched again.
                        if (File.Exists(sNewUpdataFilePath))
                        {
                            if (AssistTools.Instance.GetFileMd5(sNewUpdataFilePath) == sNewUpdataMd5)
                            {
                                bUpdataing = false;
                                bUpdataingDownFinish = true;
                                RunUpdataExe();
                                return;
                            }
                            else
                            {
                                File.Delete(sNewUpdataFilePath);
                            }
                        }

                        string sRefer = "";
                        // The referer is the URL up to the first slash after the scheme: the
                        // search starts at index 8, past a scheme and its two slashes, so it stops
                        // at the slash that ends the host. With no such slash the whole URL is
                        // used.
                        var index = sNewUpdataUrl.IndexOf("/", 8);
                        if (index != -1)
                        {
                            sRefer = sNewUpdataUrl.Substring(0, index);
                        }
                        else
                        {
                            sRefer = sNewUpdataUrl;
                        }

                        var wc = (HttpWebRequest)WebRequest.Create(sNewUpdataUrl);
                        wc.Method = "Get";
                        // HttpWebRequest.Timeout is in milliseconds, so GetResponse must complete
                        // within 500 ms.
                        wc.Timeout = 500;
                        wc.ContentType = "application/x-www-form-urlencoded";
                        wc.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                        wc.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.2; zh-CN; rv:1.9.2.8) Gecko/20100722 Firefox/3.6.8";
                        wc.Referer = sRefer;
                        //获取服务器响应
                        var respone = wc.GetResponse();
                        // ContentLength is -1 when the server sends no length.
                        iDownMax = respone.ContentLength;
                        // The body copy runs on a thread-pool worker, so the thread created above
                        // ends once it has the response.
                        System.Threading.ThreadPool.QueueUserWorkItem(
                            new WaitCallback((o) =>
                            {
                                try
                                {
                                    using (var responseStream = respone.GetResponseStream())
                                    {
                                        using (var fs = new FileStream(sNewUpdataFilePath, System.IO.FileMode.Create))
                                        {
                                            long count = 0;
                                            var buffer = new byte[1024];
                                            // Copies in reads of up to 1024 bytes until Read
                                            // returns 0, writing the running byte total to
                                            // iDownCur.
                                            int length = responseStream.Read(buffer, 0, buffer.Length);
                                            while (length > 0)
                                            {
                                                fs.Write(buffer, 0, length);
                                                count += length;
                                                iDownCur = count;
                                                length = responseStream.Read(buffer, 0, buffer.Length);
                                            }
                                            responseStream.Close();
                                            fs.Close();
                                            responseStream.Dispose();
                                            fs.Dispose();
                                        }
                                    }


                                    // Hashed after the streams are closed, so the whole file is
                                    // checked; a mismatch counts as a failed download.
                                    if (AssistTools.Instance.GetFileMd5(sNewUpdataFilePath) == sNewUpdataMd5)
                                    {
                                        bUpdataing = false;
                                        bUpdataingDownFinish = true;
                                        RunUpdataExe();
                                        return;
                                    }
                                    else
                                    {
                                        OnDownloadFailed();
                                    }
                                }
                                catch (Exception)
                                {
                                    OnDownloadFailed();
                                }
                            }), null);
                    }
                    catch (Exception)
                    {
                        OnDownloadFailed();
                    }
                }))
                {
                    IsBackground = true
                };
                th.Start();
            }
            catch (Exception)
            {
                OnDownloadFailed();
            }

        }
        /// <summary>
        /// Hands over to the downloaded installer on the dispatcher: it tells the user, saves
        /// settings and every list, and stops effects that run in this process. It then sends the
        /// spawn-worker message to the desktop window, refreshes the desktop, starts the installer
        /// with -U and exits.
        /// </summary>
        public void RunUpdataExe()
        {

            _ = Application.Current.Dispatcher.InvokeAsync(() =>
              {
                  MessageBox.Show("即将退出进程并更新");
                  var taskbarInfo = new ViewModel.TaskbarInfo();
                  taskbarInfo.taskbarColor = taskSelectColor;
                  taskbarInfo.bTransTaskbar = bOpenTransTaskbar;
                  taskbarInfo.bTaskbarBlur = bUserTaskbarBlur;
                  taskbarInfo.bMaximizedStateChanged = bTaskBarMaximizedStateChanged;

                  // Lists are saved before exit so the updated program starts with the same items.
                  ViewModel.MainSettingMgr.Instance.SaveConfig();
                  ViewModel.MainSettingMgr.Instance.SaveEffectInfo(vLocalPackageList);
                  ViewModel.MainSettingMgr.Instance.SavePluginInfo(vLocalPluginList);
                  ViewModel.MainSettingMgr.Instance.SaveLocalVideoList(vLocalVideoList);
                  ViewModel.MainSettingMgr.Instance.SaveLocalWebList(vLocalWebList);
                  ViewModel.MainSettingMgr.Instance.SaveDesignInfo(vLocalDesignList);
                  // Only effects not marked bMultiprocess are stopped here.
                  foreach (var v in vDictMonitorEffect)
                  {
                      if (!v.Value.bMultiprocess)
                      {
                          v.Value.StopEffect();
                      }

                  }
                  int result = 0;
                  // The message goes to the Progman handle with a 1000 ms timeout, and the
                  // following one-second sleep gives the desktop time before the refresh.
                  ColkFx.Win32Desktop.Win32.SendMessageTimeout(RenvaNia.DesktopWindowManger.Instance.ProgmanHandle, (int)ColkFx.Win32Desktop.Win32.WM.SPAWN_WORKER, 1, 0, ColkFx.Win32Desktop.Win32.SMTO.NORMAL, 1000, ref result);
                  System.Threading.Thread.Sleep(1000);
                  RenvaNia.AssistTools.Instance.RefreshDesktop();
                  Process.Start(new ProcessStartInfo() { FileName = sNewUpdataFilePath, Arguments = "-U", UseShellExecute = true });
                  Environment.Exit(0);
              });
        }
        /// <summary>
        /// Replaces one design after a change is reported: on the dispatcher it removes the entry
        /// with that path, then re-adds it from the protocol fields if the file still exists and
        /// its effect package is registered. strPath must be the design.cfg path, since its
        /// lowercase form is the key. A design whose file has gone is therefore just removed.
        /// </summary>
        public void RefreshDesign(GalnoRel.RefreshDesignProtocol refreshDesign)
        {
            try
            {
                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                {

                    string sdesignPath = refreshDesign.strPath.ToLower();
                    if (refreshDesign.sEffectName == "DefaultPluginModule_v1.0")
                    {
                        refreshDesign.sEffectName = "DefaultEffectModule_v1.0";
                    }
                    // List and dictionary entries are removed together so they stay in step.
                    if (vExitsDesignPath.ContainsKey(sdesignPath))
                    {
                        foreach (var v in vLocalDesignList)
                        {
                            if (v.designPath == sdesignPath)
                            {
                                vLocalDesignList.Remove(v);
                                vExitsDesignPath.Remove(v.designPath);
                                break;
                            }
                        }
                    }
                    string sDesignPath = Path.GetDirectoryName(sdesignPath);
                    // The legacy module id was mapped just before, so older designs pass this
                    // package check.
                    if (File.Exists(sdesignPath) && vExitsPackageList.ContainsKey(refreshDesign.sEffectName))
                    {
                        var localDesign = new LocalDesignItem();
                        localDesign.iId = iDesignId++;
                        localDesign.designPath = sdesignPath.ToLower();
                        localDesign.author = refreshDesign.author;
                        localDesign.authorEmail = refreshDesign.email;
                        localDesign.sName = refreshDesign.sName;
                        localDesign.sDesc = refreshDesign.sDesc;
                        localDesign.sConfigPath = sDesignPath + "\\" + refreshDesign.sConfigFile;
                        localDesign.sConfigPath = localDesign.sConfigPath.ToLower();
                        localDesign.sEffectName = refreshDesign.sEffectName;
                        localDesign.sModelParh = vExitsPackageList[refreshDesign.sEffectName].GetPackageDllPath().ToLower();
                        localDesign.lCreateTime = refreshDesign.lCreatTime;
                        localDesign.sThumbFile = sDesignPath + "\\" + refreshDesign.sThumbFile;
                        localDesign.sDesignRatio = refreshDesign.sDesignRatio;
                        localDesign.bSavePlugin = refreshDesign.bSavePlugin;
                        localDesign.sGroup = refreshDesign.sGroup;
                        localDesign.iEnergyLevel = refreshDesign.iEnergyLevel;
                        vLocalDesignList.Add(localDesign);
                        vExitsDesignPath.Add(localDesign.designPath, localDesign);
                    }
                });
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }

        }
        /// <summary>
        /// Adds a newly saved plugin group reported with its folder path and key; a negative status
        /// only shows the message it carries. The group is added only when its pluginlist.cfg
        /// exists and is not yet registered.
        /// </summary>
        public void RefreshPluginGroup(GalnoRel.RefreshPluginGroup pluginGroupItem)
        {
            try
            {
                _ = Application.Current.Dispatcher.InvokeAsync(() =>
                 {
                     if (pluginGroupItem.iStaus < 0)
                     {
                         MessageBox.Show(pluginGroupItem.sInfo);
                         return;
                     }

                     string sProgrmlist = pluginGroupItem.sPath + "\\pluginlist.cfg";
                     sProgrmlist = sProgrmlist.ToLower();
                     if (!File.Exists(sProgrmlist))
                     {
                         return;
                     }
                     if (!vExitsPluginGroupList.ContainsKey(sProgrmlist))
                     {
                         var localPluginGroup = new LocalPluginGroupItem();
                         localPluginGroup.iId = iPluginGroupId++;
                         localPluginGroup.sFullPath = pluginGroupItem.sPath.ToLower();
                         localPluginGroup.sPluginPath = sProgrmlist.ToLower();
                         localPluginGroup.sName = pluginGroupItem.sKey;
                         var fileInfo = new System.IO.FileInfo(localPluginGroup.sPluginPath);
                         localPluginGroup.CreateTime = fileInfo.CreationTime;
                         vExitsPluginGroupList[localPluginGroup.sPluginPath] = localPluginGroup;
                         vLocalPluginGroupList.Add(localPluginGroup);
                     }

                 });
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }

        }
        #endregion

        #region 界面方法

        /// <summary>
        /// Rebuilds the monitor setup after a display change. It saves settings, records which
        /// monitors were running, stops them, refreshes the monitor and desktop helpers, stops
        /// non-multiprocess servers, and rebuilds the monitors with the default package. Saved
        /// effects are then applied again with the recorded running state, and the first running
        /// monitor, or monitor 0, is selected.
        /// </summary>
        public void Reset()
        {
            //先保存托盘的设置
            var taskbarInfo = new ViewModel.TaskbarInfo();
            taskbarInfo.taskbarColor = taskSelectColor;
            taskbarInfo.bTransTaskbar = bOpenTransTaskbar;
            taskbarInfo.bTaskbarBlur = bUserTaskbarBlur;
            taskbarInfo.bMaximizedStateChanged = bTaskBarMaximizedStateChanged;

            ViewModel.MainSettingMgr.Instance.SaveConfig();
            //保存之前的显示器的状态
            Dictionary<int, bool> monitorState = new Dictionary<int, bool>();

            // monitorState keeps each monitor's running flag so it survives the rebuild,
            // overriding the flag in the saved settings.
            foreach (var v in vDictMonitorEffect)
            {
                monitorState[v.Value.iMonitorIndex] = v.Value.bStartEffect;
                if (v.Value.bStartEffect)
                {
                    v.Value.bStartEffect = false;
                    v.Value?.StopEffect();
                }
            }
            //重置桌面窗口话
            RenvaNia.MonitorToolFunction.Instance.RefreshMonitor();
            RenvaNia.DesktopWindowManger.Instance.InitData(true);

            // Servers of effects not marked bMultiprocess are stopped before the monitor
            // collections are cleared.
            foreach (var v in vDictMonitorEffect)
            {
                if (!v.Value.bMultiprocess)
                {
                    v.Value.StopServer();//防止有其他进程占用把程序关掉
                }

            }
            vMonitorList.Clear();
            vDictMonitorEffect.Clear();

            // LoadMonitor relies on _defaultPackageItem, set in Init.
            LoadMonitor();
            var vEffectList = ViewModel.MainSettingMgr.Instance.GetMonitorEffectList();
            try
            {
                //加载之前的效果
                if (vEffectList != null)
                {
                    foreach (var v in vEffectList)
                    {
                        if (vDictMonitorEffect.ContainsKey(v.iMonitorIndex))
                        {
                            // An index seen before the reset keeps its recorded running flag; an
                            // index new since then uses the saved value.
                            if (monitorState.ContainsKey(v.iMonitorIndex))
                            {
                                v.bStartEffect = monitorState[v.iMonitorIndex];
                            }
                            vDictMonitorEffect[v.iMonitorIndex] = v;
                            UpdataMoitor(v);
                            if (v.bStartAutoSwitch)
                            {
                                v.StartAutoSwitch();
                            }
                        }
                    }
                }
                int index = 0;
                foreach (var v in vDictMonitorEffect)
                {
                    if (v.Value.bStartEffect)
                    {
                        index = v.Value.iMonitorIndex;
                        break;
                    }
                }
                if (vDictMonitorEffect != null && index < vMonitorList.Count)
                {
                    SelectMoitorByName(vMonitorList[index].sMonitorName, true);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Registers the built-in packages, the add-video and add-web placeholders and the built-in
        /// plugin, then the monitors, then starts loading. The default package must exist before
        /// LoadMonitor, which copies it into each monitor.
        /// </summary>
        void Init()
        {

            try
            {
                // Reads whether autostart is registered, under the same name StartupCmd registers
                // with.
                bAutoStart = ColkFx.Tool.Impl.IsStartUp("酷壁");

                DesktopWindowManger.Instance.InitData(false);
                #region 默认设置
                //初始化默认设置
                //内置效果
                {
                    // The built-in packages point at the application folder, where their module
                    // files sit beside the executable.
                    var p = new LocalPackageItem();
                    p.iId = iEffectId++;
                    p.iMenuType = 1;
                    p.iResourceType = (int)Models.Constants.PluginSourceEnum.Default;
                    p.sIdentifyKey = "DefaultEffectModule_v1.0";
                    p.sName = "Default Effect";
                    p.sDesc = "提供静态图片翻转&颜色变化";
                    p.sThumbPicPath = "pack://application:,,,/WelmeVan;Component/Resources/ui/defaultThumb.png";
                    p.iOverheadLevel = 1;
                    p.sModelName = "defaulteffectmodule.dll";
                    p.sPackagePath = AppDomain.CurrentDomain.BaseDirectory;
                    p.sGroup = " Default(默认)";
                    _defaultPackageItem = p;
                    vExitsPackageList.Add(p.sIdentifyKey, p);
                    vLocalPackageList.Add(p);
                }
                {
                    var p = new LocalPackageItem();
                    p.iId = iEffectId++;
                    p.iMenuType = 0;
                    p.iResourceType = (int)Models.Constants.PluginSourceEnum.Default;
                    p.sIdentifyKey = "VideoEffectModule_v1.0";
                    p.sName = "Video Effect";
                    p.sDesc = "视频桌面";
                    p.sThumbPicPath = "pack://application:,,,/WelmeVan;Component/Resources/ui/VideoThumb.jpg";
                    p.iOverheadLevel = 0;
                    p.sModelName = "videoeffectmodule.dll";
                    p.sPackagePath = AppDomain.CurrentDomain.BaseDirectory;
                    vExitsPackageList.Add(p.sIdentifyKey, p);
                    p.sGroup = " Default(默认)";
                    vLocalPackageList.Add(p);
                    //添加视频项目
                    {
                        // Placeholder tile with id 0 and an empty path; SwichVideoCmd treats id 0
                        // as the add-video button.
                        LocalVideoItem v = new LocalVideoItem();
                        v.iId = 0;
                        v.sThumbPicPath = "pack://application:,,,/WelmeVan;Component/Resources/ui/insertVideo.png";
                        v.sName = "添加视频";
                        v.sPath = ""; //这个表示设置模式, 点击插入模块
                        vLocalVideoList.Add(v);
                    }
                }
                {
                    var p = new LocalPackageItem();
                    p.iId = iEffectId++;
                    p.iMenuType = 0;
                    p.iResourceType = (int)Models.Constants.PluginSourceEnum.Default;
                    p.sIdentifyKey = "WebEffectModule_v1.0";
                    p.sName = "Web Effect";
                    p.sDesc = "网页桌面";
                    p.sThumbPicPath = "pack://application:,,,/WelmeVan;Component/Resources/ui/webThumb.jpg";
                    p.iOverheadLevel = 2;
                    p.sModelName = "webeffectmodule.dll";
                    p.sPackagePath = AppDomain.CurrentDomain.BaseDirectory;
                    p.sGroup = " Default(默认)";
                    vExitsPackageList.Add(p.sIdentifyKey, p);
                    vLocalPackageList.Add(p);
                    //添加web特效
                    {
                        // Placeholder tile with id 0, which SwichWebCmd treats as the add-web
                        // button.
                        LocalWebItem w = new LocalWebItem();
                        w.iId = 0;
                        w.ThumbnailPath = "pack://application:,,,/WelmeVan;Component/Resources/ui/insertWeb.jpg";
                        w.Title = "添加网页特效";
                        vLocalWebList.Add(w);
                    }
                }
                //内置插件
                {
                    // Registered in vExitsPluginList now so LoadPlugin ignores any folder
                    // declaring the same key.
                    var p = new LocalPluginItem();
                    p.iId = iPluginId++;
                    p.iResourceType = (int)Models.Constants.PluginSourceEnum.Default;
                    p.sIdentifyKey = "DefaultPluginModule_v1.0";
                    p.sName = "时间插件";
                    p.sDesc = "显示当前日期时间";
                    p.sThumbPicPath = "pack://application:,,,/WelmeVan;Component/Resources/ui/DefaultPlugin.jpg";
                    p.iOverheadLevel = 1;
                    p.sModelName = "DefaultPluginModule.dll";
                    p.sPackagePath = AppDomain.CurrentDomain.BaseDirectory;
                    vExitsPluginList.Add(p.sIdentifyKey, p);
                    vLocalPluginList.Add(p);
                }

                #endregion


                LoadMonitor();

                #region 数据初始化

                // Last step; it returns while most loading goes on in the background.
                InitializeEffect();

                #endregion

            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }



        }
        /// <summary>
        /// Creates one MonitorItem and one MonitorEffectInfo per monitor reported by
        /// MonitorToolFunction, each set to the default package, and selects the first. It only
        /// adds, so Reset clears both collections before calling it. Exceptions are swallowed,
        /// keeping whatever was already added.
        /// </summary>
        void LoadMonitor()
        {
            try
            {
                int monitorCount = MonitorToolFunction.Instance.GetMonitorCount();
                for (int i = 0; i < monitorCount; i++)
                {
                    MonitorItem monitor = new MonitorItem();
                    monitor.sMonitorName = string.Format("显示器{0}", i + 1);
                    // Monitor 0 becomes the checked item and the value of sMonitorName.
                    if (i == 0)
                    {
                        sMonitorName = monitor.sMonitorName;
                        monitor.bItemChecked = true;
                    }
                    vMonitorList.Add(monitor);
                    //创建设置
                    vDictMonitorEffect[i] = new MonitorEffectInfo(i);
                    vDictMonitorEffect[i].sCurIdentifyKey = _defaultPackageItem.sIdentifyKey;
                    vDictMonitorEffect[i].curPackageItem = _defaultPackageItem;
                    vDictMonitorEffect[i].sEffectName = _defaultPackageItem.sName;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Rebuilds the monitor list after a display refresh and keeps the previously selected name
        /// if that monitor still exists, otherwise it selects the first. It then stops each effect
        /// whose monitor index is still in range and passes it to UpdataMoitor. With the third
        /// monitor selected and two monitors left, the first becomes selected; vDictMonitorEffect
        /// itself is not rebuilt.
        /// </summary>
        public void ReloadCurrentEffect()
        {
            try
            {

                vMonitorList?.Clear();

                MonitorToolFunction.Instance.RefreshMonitor();

                int monitorCount = MonitorToolFunction.Instance.GetMonitorCount();
                var isFind = false;
                for (int i = 0; i < monitorCount; i++)
                {
                    MonitorItem monitor = new MonitorItem();
                    monitor.sMonitorName = string.Format("显示器{0}", i + 1);
                    if (sMonitorName == monitor.sMonitorName)
                    {
                        sMonitorName = monitor.sMonitorName;
                        monitor.bItemChecked = true;
                        isFind = true;
                    }
                    vMonitorList.Add(monitor);
                }
                // With no match and at least one monitor, the first monitor is checked.
                if (!isFind && monitorCount > 0)
                {
                    sMonitorName = vMonitorList[0].sMonitorName;
                    vMonitorList[0].bItemChecked = true;
                }
                //创建设置
                foreach (var v in vDictMonitorEffect)
                {
                    // Entries whose index is at or beyond the new monitor count are left as they
                    // are.
                    if (v.Key < vMonitorList.Count)
                    {
                        v.Value.StopEffect();
                        UpdataMoitor(v.Value);
                    }
                }
            }
            catch (Exception)
            {
            }


        }
        /// <summary>
        /// Checks the named monitor, unchecks the others and makes that monitor's settings current.
        /// Unless bInit is set, the outgoing curMonitorEffectSetting is first stored back under its
        /// own index, which needs it to be non-null. A missing entry for the chosen index is
        /// created, and plugin power flags are then refreshed for the new monitor.
        /// </summary>
        public void SelectMoitorByName(string monitorName, bool bInit = false)
        {
            try
            {
                for (int i = 0; i < vMonitorList.Count; i++)
                {
                    if (vMonitorList[i].sMonitorName == monitorName)
                    {
                        vMonitorList[i].bItemChecked = true;
                        sMonitorName = vMonitorList[i].sMonitorName;
                        if (!bInit)
                        {
                            vDictMonitorEffect[curMonitorEffectSetting.iMonitorIndex] = curMonitorEffectSetting;
                        }


                        // An index without settings gets a fresh MonitorEffectInfo.
                        if (!vDictMonitorEffect.ContainsKey(i))
                        {
                            MonitorEffectInfo effect = new MonitorEffectInfo(i);
                            vDictMonitorEffect.Add(i, effect);
                        }
                        curMonitorEffectSetting = vDictMonitorEffect[i];
                        RefreshPluginPower();
                    }
                    else
                    {
                        vMonitorList[i].bItemChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        public void UpdataCurrentMoitor()
        {
            try
            {
                UpdataMoitor(curMonitorEffectSetting);
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Starts or stops an effect according to bStartEffect after logging its state. An index
        /// outside the current monitor list is ignored, and an unknown index is added to
        /// vDictMonitorEffect first.
        /// </summary>
        public void UpdataMoitor(MonitorEffectInfo effect)
        {
            try
            {
                RenvaNia.LogHelper.LogInfo(string.Format("bStart={0}, monitor={1}, effectPath={2}", effect.bStartEffect, effect.iMonitorIndex, effect.sEffectDll));

                if (effect.iMonitorIndex < 0 || effect.iMonitorIndex >= vMonitorList.Count)
                {
                    return;
                }
                if (!vDictMonitorEffect.ContainsKey(effect.iMonitorIndex))
                {
                    vDictMonitorEffect.Add(effect.iMonitorIndex, effect);
                }
                if (effect.bStartEffect)
                {
                    effect.RunEffect();
                }
                else
                {
                    effect?.StopEffect();
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        DelegateCommand _SwichEffectCmd;
        /// <summary>
        /// Commands are built on first read and cached in their backing field, the pattern every
        /// command here follows; this one runs a package on the current monitor.
        /// </summary>
        public DelegateCommand SwichEffectCmd
        {
            get
            {
                return _SwichEffectCmd ?? (_SwichEffectCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalPackageItem)
                        {
                            var item = obj as LocalPackageItem;
                            curMonitorEffectSetting.RunLocalPackage(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _OpenEffectFolderCmd;
        /// <summary>
        /// Opens Explorer with the package folder selected.
        /// </summary>
        public DelegateCommand OpenEffectFolderCmd
        {
            get
            {
                return _OpenEffectFolderCmd ?? (_OpenEffectFolderCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalPackageItem)
                        {
                            var item = obj as LocalPackageItem;
                            OpenFolder(item.sPackagePath);

                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _SwichVideoCmd;
        /// <summary>
        /// Id 0 is the add-video placeholder: it opens a multi-select file dialog and passes the
        /// new files to RunScanVideo. Any other video is played on the current monitor.
        /// </summary>
        public DelegateCommand SwichVideoCmd
        {
            get
            {
                return _SwichVideoCmd ?? (_SwichVideoCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalVideoItem)
                        {
                            var v = obj as LocalVideoItem;
                            if (v.iId == 0)//添加视频
                            {
                                try
                                {
                                    System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                                    dialog.Multiselect = true;//该值确定是否可以选择多个文件
                                    dialog.Filter = "(视频文件)|*.mp4;*.mkv"; //打开文件格式过滤
                                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        string[] files = dialog.FileNames;

                                        List<string> willScanVideo = new List<string>();
                                        for (int i = 0; i < files.Length; i++)
                                        {
                                            // Known paths are skipped by their lowercase key, but
                                            // RunScanVideo gets the original spelling.
                                            var path = files[i].ToLower();
                                            if (vExitsVideoList.ContainsKey(path))
                                                continue;
                                            willScanVideo.Add(files[i]);
                                        }
                                        WelmeVan.Helper.CoverFromVideoShellNew.Instance.RunScanVideo(willScanVideo);
                                    }

                                }
                                catch
                                {

                                }
                            }
                            else
                            {
                                curMonitorEffectSetting.RunVideo(v);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _SwichWebCmd;
        /// <summary>
        /// Id 0 is the add-web placeholder, which imports a chosen descriptor JSON; any other item
        /// runs on the current monitor.
        /// </summary>
        public DelegateCommand SwichWebCmd
        {
            get
            {
                return _SwichWebCmd ?? (_SwichWebCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalWebItem)
                        {
                            var w = obj as LocalWebItem;
                            if (w.iId == 0)
                            {
                                try
                                {
                                    System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                                    dialog.Filter = "(JSON文件)|*.json;";
                                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        string sFileName = dialog.FileName;


                                        LocalWebItem item = LoadWebFile(sFileName, true);

                                        // Added only with a non-empty, unknown descriptor path;
                                        // LoadWebFile itself shows messages for duplicates,
                                        // missing files and bad content.
                                        if (item != null && !string.IsNullOrEmpty(item.EffectJsonPath) && !vExitsWebList.ContainsKey(item.EffectJsonPath))
                                        {
                                            try
                                            {
                                                item.iId = (int)iWebId++;
                                                vLocalWebList.Add(item);
                                                vExitsWebList.Add(item.EffectJsonPath, item);
                                            }
                                            catch (Exception ex)
                                            {
                                                RenvaNia.LogHelper.LogError(ex.Message.ToString());
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    System.Windows.MessageBox.Show("打开网页错误错误.");
                                    RenvaNia.LogHelper.LogError(ex.Message.ToString());
                                }


                            }
                            else
                            {
                                curMonitorEffectSetting.RunWebSit(w);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        DelegateCommand _SwichDesignCmd;
        /// <summary>
        /// Runs a design on the current monitor.
        /// </summary>
        public DelegateCommand SwichDesignCmd
        {
            get
            {
                return _SwichDesignCmd ?? (_SwichDesignCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalDesignItem)
                        {
                            var d = obj as LocalDesignItem;
                            curMonitorEffectSetting.RunDesign(d);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _PluginSwitchCmd;
        /// <summary>
        /// Calls CleanTempPluginConfig, the counterpart of the save and restore calls in
        /// CloseAllPlugin, toggles the plugin, then reads its power state back so the tile shows
        /// the result.
        /// </summary>
        public DelegateCommand PluginSwitchCmd
        {
            get
            {
                return _PluginSwitchCmd ?? (_PluginSwitchCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalPluginItem)
                        {
                            var p = obj as LocalPluginItem;
                            curMonitorEffectSetting.CleanTempPluginConfig();
                            curMonitorEffectSetting.SwitchPlugin(p.sIdentifyKey);
                            p.bPowerOn = curMonitorEffectSetting.GetPluginPower(p.sIdentifyKey);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        DelegateCommand _OpenPluginGroupFolder;
        /// <summary>
        /// Opens Explorer with the group folder selected.
        /// </summary>
        public DelegateCommand OpenPluginGroupFolder
        {
            get
            {
                return _OpenPluginGroupFolder ?? (_OpenPluginGroupFolder = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalPluginGroupItem)
                        {
                            var p = obj as LocalPluginGroupItem;
                            OpenFolder(p.sFullPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _DeletePluginGroupCmd;
        /// <summary>
        /// Deletes the group folder recursively, if present, then removes the tile.
        /// </summary>
        public DelegateCommand DeletePluginGroupCmd
        {
            get
            {
                return _DeletePluginGroupCmd ?? (_DeletePluginGroupCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalPluginGroupItem)
                        {
                            var p = obj as LocalPluginGroupItem;
                            if (Directory.Exists(p.sFullPath))
                            {
                                Directory.Delete(p.sFullPath, true);
                            }
                            vLocalPluginGroupList.Remove(p);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _SwicthPluginGroupItemCmd;
        /// <summary>
        /// Accepts either the group item itself or a Grid whose Tag holds it, told apart by full
        /// type name.
        /// </summary>
        public DelegateCommand SwicthPluginGroupItemCmd
        {
            get
            {
                return _SwicthPluginGroupItemCmd ?? (_SwicthPluginGroupItemCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        var str = obj.GetType().ToString();
                        if (str == "WelmeVan.LocalPluginGroupItem")
                        {
                            var o = (LocalPluginGroupItem)obj;
                            curMonitorEffectSetting.SwitchPluginGroup(o);
                        }
                        else if (str == "System.Windows.Controls.Grid")
                        {
                            var vitem = (LocalPluginGroupItem)((Grid)obj).Tag;
                            curMonitorEffectSetting.SwitchPluginGroup(vitem);
                        }

                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _PluginCloseAllCmd;
        /// <summary>
        /// Runs CloseAllPlugin for the current monitor.
        /// </summary>
        public DelegateCommand PluginCloseAllCmd
        {
            get
            {
                return _PluginCloseAllCmd ?? (_PluginCloseAllCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        CloseAllPlugin();
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// Switches between closing all plugins and bringing them back: when bSaveLastPluginList is
        /// set the saved list is restored, otherwise the current list is saved and every plugin
        /// closed. CheckOperateInterval with the key CloseAllPlugin and 800 decides whether a call
        /// is too soon after the previous one and so ignored.
        /// </summary>
        public void CloseAllPlugin()
        {
            try
            {
                if (AssistTools.Instance.CheckOperateInterval("CloseAllPlugin", 800))
                {
                    if (curMonitorEffectSetting.bSaveLastPluginList)
                    {
                        curMonitorEffectSetting.RestoreTempPluginConfig();
                    }
                    else
                    {
                        curMonitorEffectSetting.SaveTempPluginConfig();
                        curMonitorEffectSetting.CloseAllPlugin();
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        DelegateCommand _PluginConfigCmd;
        /// <summary>
        /// Opens the configuration of one plugin on the current monitor.
        /// </summary>
        public DelegateCommand PluginConfigCmd
        {
            get
            {
                return _PluginConfigCmd ?? (_PluginConfigCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalPluginItem)
                        {
                            var p = obj as LocalPluginItem;
                            curMonitorEffectSetting.ShowPluginConfig(p.sIdentifyKey);

                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _DeleteDesignCmd;
        /// <summary>
        /// Asks for confirmation, removes the design from list and dictionary, and deletes its
        /// folder recursively; only registered designs are deleted. RunInsertDesign also goes
        /// through this command, so replacing a design asks the same question.
        /// </summary>
        public DelegateCommand DeleteDesignCmd
        {
            get
            {
                return _DeleteDesignCmd ?? (_DeleteDesignCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalDesignItem)
                        {
                            var d = obj as LocalDesignItem;
                            if (MessageBox.Show(Instance._mainWindow, "是否删除设计:" + d.sName, "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }
                            if (vExitsDesignPath.ContainsKey(d.designPath))
                            {
                                foreach (var v in vLocalDesignList)
                                {
                                    if (v.designPath == d.designPath)
                                    {
                                        vLocalDesignList.Remove(v);
                                        break;
                                    }
                                }
                                vExitsDesignPath.Remove(d.designPath);
                                string sDesignPath = Path.GetDirectoryName(d.designPath);

                                // The folder is the parent of design.cfg, so the whole design is
                                // removed.
                                Directory.Delete(sDesignPath, true);
                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _DeleteVideoCmd;
        /// <summary>
        /// Removes the video from the app only; the file stays on disk.
        /// </summary>
        public DelegateCommand DeleteVideoCmd
        {
            get
            {
                return _DeleteVideoCmd ?? (_DeleteVideoCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalVideoItem)
                        {
                            var v = obj as LocalVideoItem;
                            if (MessageBox.Show(Instance._mainWindow, "是否删除视频:" + v.sName, "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }

                            vLocalVideoList.Remove(v);
                            vExitsVideoList.Remove(v.sPath);
                            vRefreshVideoList.Remove(v.iId);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _DeleteVideoFileCmd;
        /// <summary>
        /// Deletes the file first, then removes the video from all three collections; if deleting
        /// throws, the user is told the file may be in use and nothing is removed.
        /// </summary>
        public DelegateCommand DeleteVideoFileCmd
        {
            get
            {
                return _DeleteVideoFileCmd ?? (_DeleteVideoFileCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalVideoItem)
                        {
                            var v = obj as LocalVideoItem;
                            if (MessageBox.Show(Instance._mainWindow, "是否删除视频文件:" + v.sPath, "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }

                            if (File.Exists(v.sPath))
                            {
                                File.Delete(v.sPath);
                            }
                            vLocalVideoList.Remove(v);
                            vExitsVideoList.Remove(v.sPath);
                            vRefreshVideoList.Remove(v.iId);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("删除失败,可能文件被占用");
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        DelegateCommand _OpenDesignFolderCmd;
        /// <summary>
        /// Opens Explorer with the design's design.cfg selected.
        /// </summary>
        public DelegateCommand OpenDesignFolderCmd
        {
            get
            {
                return _OpenDesignFolderCmd ?? (_OpenDesignFolderCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalDesignItem)
                        {
                            var d = obj as LocalDesignItem;
                            OpenFolder(d.designPath);

                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// Shows a save dialog for a .ckdesign file and returns the chosen path, or null on cancel.
        /// </summary>
        public static string ChooseSaveDesignFile(string title, string initFolder, string fileName)
        {
            var dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Title = title;
            dialog.FileName = fileName;
            dialog.DefaultExt = ".ckdesign";
            dialog.Filter = "CoolLuckWallpaper Design|*.ckdesign";
            dialog.InitialDirectory = initFolder;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dialog.FileName;
            }
            return null;
        }
        /// <summary>
        /// Extracts an archive into a new folder on m_ExtractorPackTask and reports success through
        /// act on that worker thread. It reports false without extracting when a path is empty, the
        /// archive is missing or the target folder already exists, so callers delete an old folder
        /// first. Exceptions are logged and also report false.
        /// </summary>
        public void ExtractorPack(string sZipFilePath, string sExtractPath, Action<bool> act)
        {
            _ = Task.Factory.StartNew(() =>
             {
                 try
                 {
                     if (string.IsNullOrEmpty(sExtractPath) || string.IsNullOrEmpty(sZipFilePath))
                     {
                         act?.Invoke(false);
                         return;
                     }
                     if (!File.Exists(sZipFilePath))
                     {
                         act?.Invoke(false);
                         return;
                     }
                     if (Directory.Exists(sExtractPath))
                     {
                         act?.Invoke(false);
                         return;
                     }
                     Directory.CreateDirectory(sExtractPath);
                     //设置7z.dll
                     if (AppDomain.CurrentDomain.BaseDirectory != null)
                     {
                         // Points the SevenZip library at the native 7z.dll beside the executable
                         // before use.
                         SevenZip.SevenZipBase.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.dll"));
                     }

                     using (SevenZip.SevenZipExtractor extractor = new SevenZip.SevenZipExtractor(sZipFilePath))
                     {
                         extractor.ExtractArchive(sExtractPath);
                     }

                     act?.Invoke(true);
                 }
                 catch (Exception ex)
                 {
                     act?.Invoke(false);
                     RenvaNia.LogHelper.LogError(ex.Message.ToString());
                 }
             }, CancellationToken.None, TaskCreationOptions.None, m_ExtractorPackTask);

        }
        /// <summary>
        /// Zips the folder org into the file des with fast compression on m_CompressorPackTask;
        /// when showFinish is true, Explorer then opens with the archive selected. Failures are
        /// only logged.
        /// </summary>
        public void CompressorPack(string org, string des, bool showFinish = true)
        {
            _ = Task.Factory.StartNew(() =>
             {
                 try
                 {
                     //设置7z.dll
                     if (AppDomain.CurrentDomain.BaseDirectory != null)
                     {
                         SevenZip.SevenZipBase.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.dll"));
                     }
                     var sz = new SevenZip.SevenZipCompressor()
                     {
                         ArchiveFormat = SevenZip.OutArchiveFormat.Zip,
                         CompressionMode = SevenZip.CompressionMode.Create,
                         TempFolderPath = Path.GetTempPath(),
                         CompressionLevel = SevenZip.CompressionLevel.Fast
                     };
                     sz.CompressDirectory(org, des);
                     if (showFinish)
                     {
                         _ = Application.Current.Dispatcher.InvokeAsync(() =>
                          {
                              OpenFolder(des);
                          });
                     }
                 }
                 catch (Exception ex)
                 {
                     RenvaNia.LogHelper.LogError(ex.Message.ToString());
                 }
             }, CancellationToken.None, TaskCreationOptions.None, m_CompressorPackTask);
        }
        /// <summary>
        /// Packing and unpacking are queued on separate schedulers, each created with 1 and Normal
        /// priority.
        /// </summary>
        TaskScheduler m_CompressorPackTask = TaskService.CreateNewScheduler(1, ThreadPriority.Normal);
        TaskScheduler m_ExtractorPackTask = TaskService.CreateNewScheduler(1, ThreadPriority.Normal);
        DelegateCommand _GenerateDesignPackCmd;
        /// <summary>
        /// Packs the design folder into the DesignPack folder without asking, naming the file from
        /// the design name and creation time.
        /// </summary>
        public DelegateCommand GenerateDesignPackCmd
        {
            get
            {
                return _GenerateDesignPackCmd ?? (_GenerateDesignPackCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalDesignItem)
                        {
                            var d = obj as LocalDesignItem;
                            string sDesignPath = Path.GetDirectoryName(d.designPath);
                            if (!Directory.Exists(sDesignPath))
                            {
                                return;

                            }
                            string sDesignPackDir = RenvaNia.AssistTools.Instance.GetAppdataPath("WelmeVan\\DesignPack") + "\\";
                            if (!Directory.Exists(sDesignPackDir))
                            {
                                Directory.CreateDirectory(sDesignPackDir);
                            }
                            // For a design named Sea with lCreateTime 123 the file is
                            // DesignPack\Sea_123.ckdesign.
                            string sDesignPackPath = string.Format("{0}{1}_{2}.ckdesign", sDesignPackDir, d.sName, d.lCreateTime);
                            CompressorPack(sDesignPath, sDesignPackPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _GenerateDesignPackToCmd;
        /// <summary>
        /// Like GenerateDesignPackCmd, but the user picks the target in a save dialog that starts
        /// in DesignPack with the same suggested name; cancelling does nothing.
        /// </summary>
        public DelegateCommand GenerateDesignPackToCmd
        {
            get
            {
                return _GenerateDesignPackToCmd ?? (_GenerateDesignPackToCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalDesignItem)
                        {
                            var d = obj as LocalDesignItem;
                            string sDesignPath = Path.GetDirectoryName(d.designPath);
                            if (!Directory.Exists(sDesignPath)) return;
                            string sDesignPackDir = RenvaNia.AssistTools.Instance.GetAppdataPath("WelmeVan\\DesignPack") + "\\";
                            if (!Directory.Exists(sDesignPackDir))
                            {
                                Directory.CreateDirectory(sDesignPackDir);
                            }
                            var sSaveFile = ChooseSaveDesignFile("保存设计", sDesignPackDir, string.Format("{0}_{1}.ckdesign", d.sName, d.lCreateTime));
                            if (sSaveFile == null) return;
                            CompressorPack(sDesignPath, sSaveFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        DelegateCommand _OpenVideoFolderCmd;
        /// <summary>
        /// Opens Explorer with the video file selected.
        /// </summary>
        public DelegateCommand OpenVideoFolderCmd
        {
            get
            {
                return _OpenVideoFolderCmd ?? (_OpenVideoFolderCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalVideoItem)
                        {
                            var item = obj as LocalVideoItem;
                            OpenFolder(item.sPath);
                        }
                    }
                    catch (Exception ex)
                    {

                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        DelegateCommand _SwichStaticImageCmd;
        /// <summary>
        /// Shows the image as a static wallpaper on the current monitor, whatever is running.
        /// </summary>
        public DelegateCommand SwichStaticImageCmd
        {
            get
            {
                return _SwichStaticImageCmd ?? (_SwichStaticImageCmd = new DelegateCommand(obj =>
                {
                    try
                    {

                        var item = obj as LocalWallpaperItem;
                        {
                            if (obj != null && obj is LocalWallpaperItem)
                            {
                                Instance.curMonitorEffectSetting.RunStaticImage(item.sPath);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        DelegateCommand _SwichWallpaperCmd;
        /// <summary>
        /// Picks how to show an image. When no effect runs, a design runs, or the current module is
        /// the web or video one, the image becomes a static wallpaper; otherwise it goes to the
        /// running effect through SwitchEffect with 1. The module test is a case-insensitive
        /// substring search in sCurIdentifyKey.
        /// </summary>
        public DelegateCommand SwichWallpaperCmd
        {
            get
            {
                return _SwichWallpaperCmd ?? (_SwichWallpaperCmd = new DelegateCommand(obj =>
                {
                    try
                    {

                        var item = obj as LocalWallpaperItem;
                        if (obj != null && obj is LocalWallpaperItem)
                        {
                            if (!curMonitorEffectSetting.bStartEffect || curMonitorEffectSetting.bCurRunDesign || (-1 != curMonitorEffectSetting.sCurIdentifyKey.IndexOf("WebEffectModule", StringComparison.CurrentCultureIgnoreCase)) || (-1 != curMonitorEffectSetting.sCurIdentifyKey.IndexOf("VideoEffectModule", StringComparison.CurrentCultureIgnoreCase)))
                            {
                                Instance.curMonitorEffectSetting.RunStaticImage(item.sPath);
                            }
                            else
                            {
                                Instance.curMonitorEffectSetting.SwitchEffect(item.sPath, 1);
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        DelegateCommand _OpenWallpaperFolderCmd;
        public DelegateCommand OpenWallpaperFolderCmd
        {
            get
            {
                return _OpenWallpaperFolderCmd ?? (_OpenWallpaperFolderCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalWallpaperItem)
                        {
                            var item = obj as LocalWallpaperItem;
                            OpenFolder(item.sPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _DeleteWallpaperCmd;
        /// <summary>
        /// Deletes the image file after confirmation and only then removes the tile; a failed
        /// delete leaves the tile.
        /// </summary>
        public DelegateCommand DeleteWallpaperCmd
        {
            get
            {
                return _DeleteWallpaperCmd ?? (_DeleteWallpaperCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalWallpaperItem)
                        {
                            var item = obj as LocalWallpaperItem;
                            if (MessageBox.Show(Instance._mainWindow, "是否删除本地壁纸文件:" + item.sPath, "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }
                            File.Delete(item.sPath);
                            vLocalWallpaperList.Remove(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _DeleteWebCmd;
        /// <summary>
        /// Removes the web effect from the app, and deletes its folder only when that folder lies
        /// inside WebSiteEffect, so effects imported from elsewhere stay on disk. The test is a
        /// case-insensitive search for the WebSiteEffect path inside the folder path.
        /// </summary>
        public DelegateCommand DeleteWebCmd
        {
            get
            {
                return _DeleteWebCmd ?? (_DeleteWebCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null && obj is LocalWebItem)
                        {
                            var w = obj as LocalWebItem;
                            if (MessageBox.Show(Instance._mainWindow, "是否删除网页特效:" + w.FileName, "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }
                            vExitsWebList.Remove(w.EffectJsonPath);
                            vLocalWebList.Remove(w);
                            //只删除，在自己目录下的特效
                            var dir = Path.GetDirectoryName(w.EffectPath);
                            var webdir = RenvaNia.AssistTools.Instance.GetAppdataPath("WelmeVan\\WebSiteEffect");
                            if (dir.IndexOf(webdir, 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                Directory.Delete(dir, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _OpenWebFolderCmd;
        /// <summary>
        /// Opens Explorer with the web effect's main file selected.
        /// </summary>
        public DelegateCommand OpenWebFolderCmd
        {
            get
            {
                return _OpenWebFolderCmd ?? (_OpenWebFolderCmd = new DelegateCommand(obj =>
                {
                    try
                    {

                        if (obj != null && obj is LocalWebItem)
                        {
                            var w = obj as LocalWebItem;
                            OpenFolder(w.EffectPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// Starts Explorer with /Select and the quoted path, which opens the containing folder with
        /// the item highlighted.
        /// </summary>
        public void OpenFolder(string fileName)
        {

            Process.Start(new ProcessStartInfo()
            {
                FileName = "Explorer.exe",
                UseShellExecute = false,
                Arguments = string.Format("/Select, \"{0}\"", fileName)
            });
        }
        DelegateCommand _SwitchSettingCmd;
        public DelegateCommand SwitchSettingCmd
        {
            get
            {
                return _SwitchSettingCmd ?? (_SwitchSettingCmd = new DelegateCommand(o =>
                {
                }));
            }
        }
        DelegateCommand _switchPlayListCmd;
        /// <summary>
        /// Loads a saved play list into the current monitor, asking first when the current list is
        /// not empty; an argument of another type fails the cast and is logged.
        /// </summary>
        public DelegateCommand switchPlayListCmd
        {
            get
            {
                return _switchPlayListCmd ?? (_switchPlayListCmd = new DelegateCommand(o =>
                {
                    try
                    {
                        var item = (PlayListFile)o;
                        if (item == null)
                            return;
                        if (curMonitorEffectSetting.vPlayList.Count != 0)
                        {
                            //需要覆盖确认
                            if (MessageBox.Show(_mainWindow, "是否覆盖当前列表", "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }
                        }

                        // Assigned through the backing field of the current monitor settings.
                        _curMonitorEffectSetting.vPlayList = ViewModel.MainSettingMgr.Instance.LoadPlayList(item.FilePath);
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// Sends the monitor's current module path again together with a command, but only while
        /// its effect is running.
        /// </summary>
        public void SwitchEffect(MonitorEffectInfo MonitorEffect, string command = "")
        {
            try
            {
                if (MonitorEffect.bStartEffect)
                {
                    MonitorEffect.SetEffectDllPath(MonitorEffect.sEffectDll, command);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same as SwitchEffect, for the current monitor.
        /// </summary>
        public void SwitchCurrentEffect(string command = "")
        {
            try
            {
                if (curMonitorEffectSetting.bStartEffect)
                {
                    curMonitorEffectSetting.SetEffectDllPath(curMonitorEffectSetting.sEffectDll, command);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        DelegateCommand _SwichTabCmd;
        /// <summary>
        /// Switches tabs by index 0 to 8: binds the new tab's list to its collection view and
        /// unbinds the previous one, so only the visible tab holds items, then forces a full
        /// collection. Tab 6 shows or hides the web library page instead. Going from 2 to 5, for
        /// example, binds the design list and clears the video list's ItemsSource.
        /// </summary>
        public DelegateCommand SwichTabCmd
        {
            get
            {
                return _SwichTabCmd ?? (_SwichTabCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        // The parameter may arrive as text or a number; anything int.Parse rejects
                        // is logged.
                        int index = int.Parse(obj.ToString());
                        int lastIndex = iTabIndex;
                        if (index == lastIndex)
                        {
                            return;
                        }
                        // Index 0 has no list to bind but still becomes iTabIndex; values outside
                        // 0 to 8 leave iTabIndex unchanged.
                        if (index >= 0 && index <= 8)
                        {
                            switch (index)
                            {
                                case 1:
                                    LocalPackageList.ItemsSource = Instance.LocalPackageCollectionView;
                                    break;
                                case 2:
                                    LocalVideoList.ItemsSource = Instance.LocalVideoCollectionView;
                                    break;
                                case 3:
                                    LocalWebsitList.ItemsSource = Instance.LocalWebSitCollectionView;
                                    break;
                                case 4:
                                    LocalPluginList.ItemsSource = Instance.LocalPluginCollectionView;
                                    break;
                                case 5:
                                    LocalDesignList.ItemsSource = Instance.LocalDesignCollectionView;
                                    break;
                                case 6:
                                    wallpaperWebSite.Show();
                                    break;
                                case 7:
                                    LocalWallpaperList.ItemsSource = Instance.LocalWallpaperCollectionView;
                                    break;
                                case 8:
                                    LocalGitDesignList.ItemsSource = Instance.LocalGitDesignCollectionView;
                                    break;
                            }
                            iTabIndex = index;
                        }
                        // Leaving tab 0 unbinds nothing and skips the collection.
                        if (lastIndex > 0 && lastIndex <= 8)
                        {
                            //释放上一个页面的数据
                            switch (lastIndex)
                            {
                                case 1:
                                    LocalPackageList.ItemsSource = null;
                                    break;
                                case 2:
                                    LocalVideoList.ItemsSource = null;
                                    break;
                                case 3:
                                    LocalWebsitList.ItemsSource = null;
                                    break;
                                case 4:
                                    LocalPluginList.ItemsSource = null;
                                    break;
                                case 5:
                                    LocalDesignList.ItemsSource = null;
                                    break;
                                case 6:
                                    wallpaperWebSite.Hide();
                                    break;
                                case 7:
                                    LocalWallpaperList.ItemsSource = null;
                                    break;
                                case 8:
                                    LocalGitDesignList.ItemsSource = null;
                                    break;
                            }
                            // Collect, wait for finalizers, then collect again, so objects
                            // released by finalizers are reclaimed in the second pass.
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _ShowPlayListCmd;
        /// <summary>
        /// Toggles the play list panel between 0 and 1 and closes the plugin group panel.
        /// </summary>
        public DelegateCommand ShowPlayListCmd
        {
            get
            {
                return _ShowPlayListCmd ?? (_ShowPlayListCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        iShowPluginGroupList = 0;
                        iShowPlayList = iShowPlayList != 0 ? 0 : 1;
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _ShowPluginGroupListCmd;
        /// <summary>
        /// Mirror of ShowPlayListCmd for the plugin group panel.
        /// </summary>
        public DelegateCommand ShowPluginGroupListCmd
        {
            get
            {
                return _ShowPluginGroupListCmd ?? (_ShowPluginGroupListCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        iShowPlayList = 0;
                        iShowPluginGroupList = iShowPluginGroupList != 0 ? 0 : 1;
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// Linear search by identify key over the shown packages; null when absent.
        /// </summary>
        public LocalPackageItem GetLocalPackageItem(string sIdentifyKey)
        {
            try
            {
                foreach (var v in vLocalPackageList)
                {
                    if (v.sIdentifyKey == sIdentifyKey)
                    {
                        return v;
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return null;
        }
        /// <summary>
        /// Saves settings and all lists, then ends the process. The exit sits inside the try, so if
        /// a save throws, the error is logged and the process keeps running.
        /// </summary>
        internal void CloseAndClean()
        {
            try
            {
                var taskbarInfo = new ViewModel.TaskbarInfo();
                taskbarInfo.taskbarColor = taskSelectColor;
                taskbarInfo.bTransTaskbar = bOpenTransTaskbar;
                taskbarInfo.bTaskbarBlur = bUserTaskbarBlur;
                taskbarInfo.bMaximizedStateChanged = bTaskBarMaximizedStateChanged;

                ViewModel.MainSettingMgr.Instance.SaveConfig();
                ViewModel.MainSettingMgr.Instance.SaveEffectInfo(vLocalPackageList);
                ViewModel.MainSettingMgr.Instance.SavePluginInfo(vLocalPluginList);
                ViewModel.MainSettingMgr.Instance.SaveLocalVideoList(vLocalVideoList);
                ViewModel.MainSettingMgr.Instance.SaveLocalWebList(vLocalWebList);
                ViewModel.MainSettingMgr.Instance.SaveDesignInfo(vLocalDesignList);
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        DelegateCommand _startupCmd;
        /// <summary>
        /// On a background task, writes or removes the autostart entry according to bAutoStart,
        /// with /auto as argument, only when WelmeVan.exe exists in the application folder; errors
        /// are ignored.
        /// </summary>
        public DelegateCommand StartupCmd
        {
            get
            {
                return _startupCmd ?? (_startupCmd = new DelegateCommand(o =>
                {
                    _ = Task.Run(() =>
                    {
                        try
                        {
                            string sBaseDir = AppDomain.CurrentDomain.BaseDirectory;
                            if (Process.GetCurrentProcess().MainModule != null)
                            {
                                string sIconPath = sBaseDir + "icon.ico";
                                string sExePath = Path.Combine(sBaseDir, "WelmeVan.exe");
                                RenvaNia.LogHelper.LogInfo("Exe Path=>" + sExePath);
                                if (Directory.Exists(sBaseDir) && File.Exists(sExePath))
                                {
                                    ColkFx.Tool.Impl.SetStartUp(sBaseDir, "WelmeVan.exe", "酷壁", bAutoStart, sIconPath, "/auto", "酷壁");
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });
                }));
            }
        }
        /// <summary>
        /// Maps a file path to its thumbnail file. The path is lowercased first so different
        /// spellings share one thumbnail, then hashed with GetStringMD5 into
        /// videoThumb\&lt;hash&gt;.jpg under app data. Empty input or any exception gives an empty
        /// string.
        /// </summary>
        public string GetThumbnailMd5Path(string filePath)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return "";
                }
                string sMd5 = filePath.ToLower();
                sMd5 = ColkFx.Tools.StringTools.GetStringMD5(ref sMd5).ToLower();
                return RenvaNia.AssistTools.Instance.GetAppdataPath("") + "\\WelmeVan\\videoThumb\\" + sMd5 + ".jpg";
            }
            catch
            {
            }
            return "";
        }
        /// <summary>
        /// Returns a frozen thumbnail for a file, trying the cached md5Path, then the path derived
        /// from the file's hash, then a new shell thumbnail that is also saved as JPEG in the
        /// background. md5Path is updated to the derived path so the next call finds the cache.
        /// Returns null when the file does not exist.
        /// </summary>
        public BitmapSource GetThumbnailPath(string filePath, ref string md5Path)
        {
            if (!string.IsNullOrEmpty(md5Path) && File.Exists(md5Path))
            {
                var img = ConvImage(md5Path, 330);
                if (img != null)
                {
                    img.Freeze();
                    return img;
                }
            }
            string sPath = filePath.ToLower();
            if (File.Exists(sPath))
            {
                string sMd5 = sPath;
                sMd5 = ColkFx.Tools.StringTools.GetStringMD5(ref sMd5).ToLower();
                string sThumbDir = RenvaNia.AssistTools.Instance.GetAppdataPath("") + "\\WelmeVan\\videoThumb\\";
                string path = sThumbDir + sMd5 + ".jpg";
                // Written back through ref so the caller can keep it.
                md5Path = path;
                if (File.Exists(path))
                {
                    var img = ConvImage(path, 330);
                    if (img != null)
                    {
                        img.Freeze();
                        return img;
                    }
                }
                if (!Directory.Exists(sThumbDir))
                {
                    Directory.CreateDirectory(sThumbDir);
                }
                BitmapSource bmp = GetThumbnailByPath(filePath);
                // Frozen so the encoding task and the UI thread can both read it.
                bmp.Freeze();
                // Saved without waiting, so the returned image is usable before the file is
                // written.
                _ = Task.Run(() =>
                {
                    var encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmp));
                    using (var fs = new FileStream(path, FileMode.Create))
                    {
                        encoder.Save(fs);
                    }
                });
                return bmp;
            }
            return null;
        }
        /// <summary>
        /// Gets the shell's extra-large thumbnail through the Windows API Code Pack and turns it
        /// into a WPF BitmapSource by way of a GDI bitmap handle.
        /// </summary>
        public static BitmapSource GetThumbnailByPath(string filePath)
        {
            var shellFile = Microsoft.WindowsAPICodePack.Shell.ShellFile.FromFilePath(filePath);
            using var thumb = shellFile.Thumbnail.ExtraLargeBitmap;
            using var bitmap = new System.Drawing.Bitmap(thumb);
            IntPtr hBitmap = bitmap.GetHbitmap();
            BitmapSource bmp = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // CreateBitmapSourceFromHBitmap copies the pixels but does not take ownership of the
            // handle, so the GDI object is released here.
            DeleteObject(hBitmap);
            shellFile.Dispose();
            return bmp;
        }
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Loads an image for display: null for empty input, the shared default image for a missing
        /// local file, otherwise a frozen BitmapImage decoded to limit pixels wide when limit is
        /// not 0. pack URIs skip the file check.
        /// </summary>
        public static BitmapImage ConvImage(string value, int limit = 0)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // The lowercased path serves for both the existence check and the URI.
            string sPath = value.ToLower();
            if (value.IndexOf("pack://") == -1 && !File.Exists(sPath))
            {
                return _defaultImage;
            }
            Uri uri = new Uri(sPath, UriKind.Absolute);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            if (limit != 0)
            {
                bitmap.DecodePixelWidth = limit;
            }
            // IgnoreImageCache forces a fresh read, so a changed file at the same path shows its
            // new content; OnLoad decodes at once and releases the file.
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = uri;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
        /// <summary>
        /// Same behaviour as ConvImage, kept as a separate entry point for thumbnails.
        /// </summary>
        public static BitmapImage ConvThumbImage(string value, int limit = 0)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            string sPath = value.ToLower();
            if (value.IndexOf("pack://") == -1 && !File.Exists(sPath))
            {
                return _defaultImage;
            }
            Uri uri = new Uri(sPath, UriKind.Absolute);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            if (limit != 0)
            {
                bitmap.DecodePixelWidth = limit;
            }
            bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = uri;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
        /// <summary>
        /// Like ConvImage, but reads local files through a FileStream and does not bypass the image
        /// cache.
        /// </summary>
        public static BitmapImage ConvImage2(string value, int limit = 0)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            string sPath = value.ToLower();
            BitmapImage bitmap = new BitmapImage();
            if (value.IndexOf("pack://") == -1)
            {
                if (!File.Exists(sPath))
                {
                    return _defaultImage;
                }
                bitmap = new BitmapImage();
                using (var fs = new FileStream(sPath, FileMode.Open, FileAccess.Read))
                {
                    bitmap.BeginInit();
                    bitmap.StreamSource = fs;
                    if (limit != 0)
                    {
                        bitmap.DecodePixelWidth = limit;
                    }
                    // OnLoad is required here: the stream is disposed right after EndInit, so the
                    // image must be fully decoded by then.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.CreateOptions = BitmapCreateOptions.None;
                    bitmap.EndInit();
                    bitmap.Freeze();
                }
                return bitmap;
            }
            Uri uri = new Uri(sPath, UriKind.Absolute);
            bitmap.BeginInit();
            if (limit != 0)
            {
                bitmap.DecodePixelWidth = limit;
            }
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = BitmapCreateOptions.None;
            bitmap.UriSource = uri;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
        /// <summary>
        /// Decodes on the shared LoadImageTask scheduler: mode 0 uses ConvImage, any other mode
        /// ConvImage2; exceptions give null.
        /// </summary>
        public static async Task<BitmapImage> LoadImageAsync(string uri, int w, int mode = 0)
        {
            return await Task<BitmapImage>.Factory.StartNew(() =>
            {
                try
                {
                    if (mode == 0)
                    {
                        return ConvImage(uri, w);
                    }
                    return ConvImage2(uri, w);
                }
                catch
                {
                }
                return null;
            }, CancellationToken.None, TaskCreationOptions.None, LoadImageTask.Value);
        }
        /// <summary>
        /// Only mode 0 is handled; any other mode, or an exception, gives null.
        /// </summary>
        public static async Task<BitmapImage> LoadThumbAsync(string uri, int w, int mode = 0)
        {
            return await Task<BitmapImage>.Factory.StartNew(() =>
            {
                try
                {
                    if (mode == 0)
                    {
                        return ConvThumbImage(uri, w);
                    }
                }
                catch
                {
                }
                return null;
            }, CancellationToken.None, TaskCreationOptions.None, LoadImageTask.Value);
        }

        #endregion
        #region 菜单区域
        /// <summary>
        /// Set from the assembly version in the constructor.
        /// </summary>
        public string sVersion
        {
            get
            {
                return _sVersion;
            }
            set
            {
                Set("sVersion", ref _sVersion, value);
            }
        }
        string _sVersion = "1.0.0.0";
        public string sNewVersion
        {
            get
            {
                return _sNewVersion;
            }
            set
            {
                Set("sNewVersion", ref _sNewVersion, value);
            }
        }
        string _sNewVersion = "1.0.0.0";
        public string sNewUpdataUrl
        {
            get
            {
                return _sNewUpdataUrl;
            }
            set
            {
                Set("sNewUpdataUrl", ref _sNewUpdataUrl, value);
            }
        }
        string _sNewUpdataUrl = "";
        public string sNewUpdataMd5
        {
            get
            {
                return _sNewUpdataMd5;
            }
            set
            {
                Set("sNewUpdataMd5", ref _sNewUpdataMd5, value);
            }
        }
        string _sNewUpdataMd5 = "";
        /// <summary>
        /// Set together with iUpdataType from the same server value in OnGetUpdateInfo.
        /// </summary>
        public int iNewUpdataType
        {
            get
            {
                return _iNewUpdataType;
            }
            set
            {
                Set("iNewUpdataType", ref _iNewUpdataType, value);
            }
        }
        int _iNewUpdataType;
        /// <summary>
        /// Set by OnGetUpdateInfo only for non-zero update types; StartDownloaUpdata writes the
        /// installer to this path and runs it.
        /// </summary>
        public string sNewUpdataFilePath
        {
            get
            {
                return _sNewUpdataFilePath;
            }
            set
            {
                Set("sNewUpdataFilePath", ref _sNewUpdataFilePath, value);
            }
        }
        string _sNewUpdataFilePath = "";
        //是否有可以更新
        public bool bHaveUpdata
        {
            get
            {
                return _bHaveUpdata;
            }
            set
            {
                Set("bHaveUpdata", ref _bHaveUpdata, value);
            }
        }
        bool _bHaveUpdata;
        public string sNewUpdataDesc
        {
            get
            {
                return _sNewUpdataDesc;
            }
            set
            {
                Set("sNewUpdataDesc", ref _sNewUpdataDesc, value);
            }
        }
        string _sNewUpdataDesc = "";
        //是否正在更新
        public bool bUpdataing
        {
            get
            {
                return _bUpdataing;
            }
            set
            {
                Set("bUpdataing", ref _bUpdataing, value);
            }
        }
        bool _bUpdataing;
        /// <summary>
        /// Set by CheckUpdata before its type switch, so it holds the type even for values the
        /// switch does not handle.
        /// </summary>
        public int iUpdataType
        {
            get
            {
                return _iUpdataType;
            }
            set
            {
                Set("iUpdataType", ref _iUpdataType, value);
            }
        }
        int _iUpdataType;
        //是否下载完成
        public bool bUpdataingDownFinish
        {
            get
            {
                return _bUpdataingDownFinish;
            }
            set
            {
                Set("bUpdataingDownFinish", ref _bUpdataingDownFinish, value);
            }
        }
        bool _bUpdataingDownFinish;

        //popup菜单
        public bool bShowPopupMenu
        {
            get
            {
                return _bShowPopupMenu;
            }
            set
            {
                Set("bShowPopupMenu", ref _bShowPopupMenu, value);
            }
        }
        bool _bShowPopupMenu;
        /// <summary>
        /// Exit behaviour code, loaded from settings and changed by ExitStyleCmd.
        /// </summary>
        public int iExitStyle
        {
            get
            {
                return _iExitStyle;
            }
            set
            {
                Set("iExitStyle", ref _iExitStyle, value);
            }
        }
        int _iExitStyle;
        public int iPlayVideoType
        {
            get
            {
                return _iPlayVideoType;
            }
            set
            {
                Set("iPlayVideoType", ref _iPlayVideoType, value);
            }
        }
        int _iPlayVideoType;

        public int iPluginIndepType
        {
            get
            {
                return _iPluginIndepType;
            }
            set
            {
                Set("iPluginIndepType", ref _iPluginIndepType, value);
            }
        }
        int _iPluginIndepType;
        //更新文件大小
        public long iDownMax
        {
            get
            {
                return _iDownMax;
            }
            set
            {
                Set("iDownMax", ref _iDownMax, value);
            }
        }
        long _iDownMax;
        /// <summary>
        /// Bytes written so far in the installer download; against iDownMax it gives progress, e.g.
        /// 512000 of 1024000 is half.
        /// </summary>
        public long iDownCur
        {
            get
            {
                return _iDownCur;
            }
            set
            {
                Set("iDownCur", ref _iDownCur, value);
            }
        }
        long _iDownCur;
        public int iDownCurProcess
        {
            get
            {
                return _iDownCurProcess;
            }
            set
            {
                Set("iDownCurProcess", ref _iDownCurProcess, value);
            }
        }
        int _iDownCurProcess;
        //主页面状态
        public bool bShowMainPageState
        {
            get
            {
                return _bShowMainPageState;
            }
            set
            {
                Set("bShowMainPageState", ref _bShowMainPageState, value);
            }
        }
        bool _bShowMainPageState;
        public string MainPageState
        {
            get
            {
                return _MainPageState;
            }
            set
            {
                Set("MainPageState", ref _MainPageState, value);
            }
        }
        string _MainPageState = "";

        //临时文件下载
        public string sTempFolder
        {
            get
            {
                return _sTempFolder;
            }
            set
            {
                Set("sTempFolder", ref _sTempFolder, value);
            }
        }
        string _sTempFolder = "";
        public string sBackgroundPath
        {
            get
            {
                return _sBackgroundPath;
            }
            set
            {
                Set("sBackgroundPath", ref _sBackgroundPath, value);
            }
        }
        string _sBackgroundPath = "";

        /// <summary>
        /// Number of downloads in progress; each download method raises it when it starts and
        /// lowers it when done, never below 0.
        /// </summary>
        public int iCurDownloadCount
        {
            get
            {
                return _iCurDownloadCount;
            }
            set
            {
                Set("iCurDownloadCount", ref _iCurDownloadCount, value);
            }
        }
        int _iCurDownloadCount;
        //壁纸库
        public ulong CloseDonwloadPageTick;
        public ulong RefreshMainPageTick;
        /// <summary>
        /// Stored as products: 60 * 3 * 1000 is 180000 and 60 * 60 * 1000 is 3600000.
        /// </summary>
        public ulong CloseDonwloadPageMaxTick = 60 * 3 * 1000;
        public ulong RefreshMainPageSpan = 60 * 60 * 1000;
        /// <summary>
        /// Name of the selected image library, set by the iImgLibSelIndex setter.
        /// </summary>
        public string sImgLabKey
        {
            get
            {
                return _sImgLabKey;
            }
            set
            {
                Set("sImgLabKey", ref _sImgLabKey, value);
            }
        }
        string _sImgLabKey = "";
        //当前偏移位置
        public int iImgLibSelIndex
        {
            get
            {
                return _iImgLibSelIndexx;
            }
            // Stores the index, picks the library name at that index when it is in range, and
            // refreshes the online library page when tab 6 is showing; ImageLibrayItems must
            // already be filled for the name to be set, which the constructor ensures.
            set
            {
                Set("iImgLibSelIndex", ref _iImgLibSelIndexx, value);
                if (_iImgLibSelIndexx < ImageLibrayItems.Count)
                {
                    sImgLabKey = ImageLibrayItems[_iImgLibSelIndexx];
                }
                if (iTabIndex == 6)
                {
                    wallpaperWebSite?.RefreshImgLib();
                }
            }
        }
        int _iImgLibSelIndexx;
        public ObservableCollection<string> ImageLibrayItems
        {
            get
            {
                return _ImageLibrayItems;
            }
            set
            {
                Set("ImageLibrayItems", ref _ImageLibrayItems, value);
            }
        }
        private ObservableCollection<string> _ImageLibrayItems = new ObservableCollection<string>();
        /// <summary>
        /// Returns the home page addresses, in the same order as ImageLibrayItems.
        /// </summary>
        public string[] MainPageAddress
        {
            get
            {
                return _mainPageAddress;
            }
        }
        /// <summary>
        /// These properties hold layout and scrolling settings for the virtualizing lists, bound
        /// from the views.
        /// </summary>
        public VirtualizationCacheLengthUnit CacheUnit { get => _cacheUnit; set => Set("CacheUnit", ref _cacheUnit, value); }
        VirtualizationCacheLengthUnit _cacheUnit = VirtualizationCacheLengthUnit.Page;
        public VirtualizationCacheLength CacheLength { get => _cacheLength; set => Set("CacheLength", ref _cacheLength, value); }
        VirtualizationCacheLength _cacheLength = new VirtualizationCacheLength(1);
        public ScrollUnit ScrollUnit { get => _scrollUnit; set => Set("ScrollUnit", ref _scrollUnit, value); }
        ScrollUnit _scrollUnit = ScrollUnit.Pixel;
        public VirtualizationMode VirtualizationMode { get => _virtualizationMode; set => Set("VirtualizationMode", ref _virtualizationMode, value); }
        VirtualizationMode _virtualizationMode = VirtualizationMode.Recycling;
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => _horizontalScrollBarVisibility; set => Set("HorizontalScrollBarVisibility", ref _horizontalScrollBarVisibility, value); }
        ScrollBarVisibility _horizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        public ScrollBarVisibility VerticalScrollBarVisibility { get => _verticalScrollBarVisibility; set => Set("VerticalScrollBarVisibility", ref _verticalScrollBarVisibility, value); }
        ScrollBarVisibility _verticalScrollBarVisibility = ScrollBarVisibility.Auto;
        public Orientation Orientation { get => _orientation; set => Set("Orientation", ref _orientation, value); }
        Orientation _orientation = Orientation.Vertical;
        public SpacingMode SpacingMode { get => _spacingMode; set => Set("SpacingMode", ref _spacingMode, value); }
        SpacingMode _spacingMode = SpacingMode.Uniform;
        public bool StretchItems { get => _stretchItems; set => Set("StretchItems", ref _stretchItems, value); }
        bool _stretchItems = true;
        public double ScrollLineDelta { get => _scrollLineDelta; set => Set("ScrollLineDelta", ref _scrollLineDelta, value); }
        double _scrollLineDelta = 16.0;
        public double MouseWheelDelta { get => _mouseWheelDelta; set => Set("MouseWheelDelta", ref _mouseWheelDelta, value); }
        double _mouseWheelDelta = 48.0;
        public int ScrollLineDeltaItem { get => _scrollLineDeltaItem; set => Set("ScrollLineDeltaItem", ref _scrollLineDeltaItem, value); }
        int _scrollLineDeltaItem = 1;
        public int MouseWheelDeltaItem { get => _mouseWheelDeltaItem; set => Set("MouseWheelDeltaItem", ref _mouseWheelDeltaItem, value); }
        int _mouseWheelDeltaItem = 3;
        #endregion

        #region 插件管理区域
        public ICollectionView LocalPluginCollectionView { set; get; }
        /// <summary>
        /// Plugins shown in the UI through LocalPluginCollectionView, which SwichTabCmd binds for
        /// tab 4; vExitsPluginList keys the same items by identify key.
        /// </summary>
        public ObservableCollection<LocalPluginItem> vLocalPluginList { get => _vLocalPluginList; set => Set("vLocalPluginList", ref _vLocalPluginList, value); }
        private ObservableCollection<LocalPluginItem> _vLocalPluginList = new ObservableCollection<LocalPluginItem>();
        public Dictionary<string, LocalPluginItem> vExitsPluginList = new Dictionary<string, LocalPluginItem>();

        public ICollectionView LocalPluginGroupCollectionView { set; get; }
        public ObservableCollection<LocalPluginGroupItem> vLocalPluginGroupList { get => _vLocalPluginGroupList; set => Set("vLocalPluginGroupList", ref _vLocalPluginGroupList, value); }
        private ObservableCollection<LocalPluginGroupItem> _vLocalPluginGroupList = new ObservableCollection<LocalPluginGroupItem>();

        /// <summary>
        /// Plugin groups by lowercase pluginlist.cfg path.
        /// </summary>
        public Dictionary<string, LocalPluginGroupItem> vExitsPluginGroupList = new Dictionary<string, LocalPluginGroupItem>();

        #endregion
        public int iPackageItemWidth
        {
            get
            {
                return _iPackageItemWidth;
            }
            set
            {
                Set("iPackageItemWidth", ref _iPackageItemWidth, value);
            }
        }
        int _iPackageItemWidth = 240;
        public int iPackageItemHeight
        {
            get
            {
                return _iPackageItemHeight;
            }
            set
            {
                Set("iPackageItemHeight", ref _iPackageItemHeight, value);
            }
        }
        int _iPackageItemHeight = 200;
        public int iLocalPicItemWidth
        {
            get
            {
                return _iLocalPicItemWidth;
            }
            set
            {
                Set("iLocalPicItemWidth", ref _iLocalPicItemWidth, value);
            }
        }
        int _iLocalPicItemWidth = 240;
        public int iLocalPicItemHeight
        {
            get
            {
                return _iLocalPicItemHeight;
            }
            set
            {
                Set("iLocalPicItemHeight", ref _iLocalPicItemHeight, value);
            }
        }
        int _iLocalPicItemHeight = 200;
        public int iLocalListWidth
        {
            get
            {
                return _iLocalListWidth;
            }
            set
            {
                Set("iLocalListWidth", ref _iLocalListWidth, value);
            }
        }
        int _iLocalListWidth = 300;
        /// <summary>
        /// Play list files shown in the UI; filled with the *.pls files at startup and by
        /// NewPlayListCallback.
        /// </summary>
        public ObservableCollection<PlayListFile> vLocalPlayListFile
        {
            get
            {
                return _vLocalPlayListFile;
            }
            set
            {
                Set("vLocalPlayListFile", ref _vLocalPlayListFile, value);
            }
        }
        ObservableCollection<PlayListFile> _vLocalPlayListFile = new ObservableCollection<PlayListFile>();

        public bool bShowPackageFind { get => _bShowPackageFind; set => Set("bShowPackageFind", ref _bShowPackageFind, value); }
        bool _bShowPackageFind = false;
        /// <summary>
        /// Each assignment stores the text and installs a new filter on LocalPackageCollectionView,
        /// which makes the view test its items again. Empty text shows everything; otherwise the
        /// name or description must contain the text, ignoring case. The view must be assigned
        /// before the first assignment.
        /// </summary>
        public string sShowPackageFilter
        {
            set
            {
                Set("sShowPackageFilter", ref _sShowPackageFilter, value);
                LocalPackageCollectionView.Filter = item =>
                {
                    if (string.IsNullOrEmpty(_sShowPackageFilter))
                        return true;
                    if (((LocalPackageItem)item).sName.IndexOf(_sShowPackageFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalPackageItem)item).sDesc.IndexOf(_sShowPackageFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    return false;
                };
            }
            get => _sShowPackageFilter;
        }
        private string _sShowPackageFilter = "";

        public bool bShowDesignFind { get => _bShowDesignFind; set => Set("bShowDesignFind", ref _bShowDesignFind, value); }
        bool _bShowDesignFind = false;
        /// <summary>
        /// Same pattern for designs, matching name, author or description.
        /// </summary>
        public string sShowDesignFilter
        {
            set
            {
                Set("sShowDesignFilter", ref _sShowDesignFilter, value);
                LocalDesignCollectionView.Filter = item =>
                {
                    if (string.IsNullOrEmpty(_sShowDesignFilter))
                        return true;
                    if (((LocalDesignItem)item).sName.IndexOf(_sShowDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalDesignItem)item).author.IndexOf(_sShowDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalDesignItem)item).sDesc.IndexOf(_sShowDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    return false;
                };
            }
            get => _sShowDesignFilter;
        }
        private string _sShowDesignFilter = "";

        public bool bShowGitDesignFind { get => _bShowGitDesignFind; set => Set("bShowGitDesignFind", ref _bShowGitDesignFind, value); }
        bool _bShowGitDesignFind = false;
        /// <summary>
        /// Same pattern for git designs, matching name, author or description.
        /// </summary>
        public string sShowGitDesignFilter
        {
            set
            {
                Set("sShowGitDesignFilter", ref _sShowGitDesignFilter, value);
                LocalGitDesignCollectionView.Filter = item =>
                {
                    if (string.IsNullOrEmpty(_sShowGitDesignFilter))
                        return true;
                    if (((LocalDesignItem)item).sName.IndexOf(_sShowGitDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalDesignItem)item).author.IndexOf(_sShowGitDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalDesignItem)item).sDesc.IndexOf(_sShowGitDesignFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    return false;
                };
            }
            get => _sShowGitDesignFilter;
        }
        private string _sShowGitDesignFilter = "";

        public bool bShowVideoFind { get => _bShowVideoFind; set => Set("bShowVideoFind", ref _bShowVideoFind, value); }
        bool _bShowVideoFind = false;
        /// <summary>
        /// Same pattern for videos, matching the name or the duration text, so typing 00:03 matches
        /// a duration such as 00:03:20.
        /// </summary>
        public string sShowVideoFilter
        {
            set
            {
                Set("sShowVideoFilter", ref _sShowVideoFilter, value);
                LocalVideoCollectionView.Filter = item =>
                {
                    if (string.IsNullOrEmpty(_sShowVideoFilter))
                        return true;
                    if (((LocalVideoItem)item).sName.IndexOf(_sShowVideoFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalVideoItem)item).sDuration.IndexOf(_sShowVideoFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    return false;
                };
            }
            get => _sShowVideoFilter;
        }
        private string _sShowVideoFilter = "";

        public bool bShowLocalWallpaperFind { get => _bShowLocalWallpaperFind; set => Set("bShowLocalWallpaperFind", ref _bShowLocalWallpaperFind, value); }
        bool _bShowLocalWallpaperFind = false;
        /// <summary>
        /// Same pattern for local wallpapers, matching the name only.
        /// </summary>
        public string sShowLocalWallpaperFilter
        {
            set
            {
                Set("sShowLocalWallpaperFilter", ref _sShowLocalWallpaperFilter, value);
                LocalWallpaperCollectionView.Filter = item =>
                {
                    if (string.IsNullOrEmpty(_sShowLocalWallpaperFilter))
                        return true;
                    if (((LocalWallpaperItem)item).sName.IndexOf(_sShowLocalWallpaperFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    return false;
                };
            }
            get => _sShowLocalWallpaperFilter;
        }
        private string _sShowLocalWallpaperFilter = "";

        public bool bShowWebsitFind { get => _bShowWebsitFind; set => Set("bShowWebsitFind", ref _bShowWebsitFind, value); }
        bool _bShowWebsitFind = false;
        /// <summary>
        /// Same pattern for web effects, matching title, description, author or file name.
        /// </summary>
        public string sShowWebsitFilter
        {
            set
            {
                Set("sShowWebsitFilter", ref _sShowWebsitFilter, value);
                LocalWebSitCollectionView.Filter = item =>
                {
                    if (string.IsNullOrEmpty(_sShowWebsitFilter))
                        return true;
                    if (((LocalWebItem)item).Title.IndexOf(_sShowWebsitFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalWebItem)item).Desc.IndexOf(_sShowWebsitFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalWebItem)item).Author.IndexOf(_sShowWebsitFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalWebItem)item).FileName.IndexOf(_sShowWebsitFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    return false;
                };
            }
            get => _sShowWebsitFilter;
        }
        private string _sShowWebsitFilter = "";

        public bool bShowPluginFind { get => _bShowPluginFind; set => Set("bShowPluginFind", ref _bShowPluginFind, value); }
        bool _bShowPluginFind = false;
        /// <summary>
        /// Same pattern for plugins, matching name, description or module name; the filter reads
        /// the property, which returns the same backing field.
        /// </summary>
        public string sShowPluginFilter
        {
            set
            {
                Set("sShowPluginFilter", ref _sShowPluginFilter, value);
                LocalPluginCollectionView.Filter = item =>
                {
                    if (string.IsNullOrEmpty(sShowPluginFilter))
                        return true;
                    if (((LocalPluginItem)item).sName.IndexOf(sShowPluginFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalPluginItem)item).sDesc.IndexOf(sShowPluginFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    if (((LocalPluginItem)item).sModelName.IndexOf(sShowPluginFilter, StringComparison.CurrentCultureIgnoreCase) != -1)
                        return true;
                    return false;
                };
            }
            get => _sShowPluginFilter;
        }
        private string _sShowPluginFilter = "";

        public double GetVersion(string sVersion)
        {
            double fver = 0.0;
            sVersion = sVersion.Replace("v", "");
            string[] strVer = sVersion.Replace("V", "").Split('.');
            int count = Math.Min(strVer.Length, 4);

            for (int i = 0; i < count; i++)
            {
                double d = double.Parse(strVer[i]);
                d = d / Math.Pow(100, i + 1);
                fver += d;
            }
            return fver;
        }
        /// <summary>
        /// Numeric form of sVersion, compared with fNewVersion in CheckUpdata.
        /// </summary>
        public double fVersion
        {
            get
            {
                return _fVersion;
            }
            set
            {
                Set("fVersion", ref _fVersion, value);
            }
        }
        double _fVersion;
        public double fNewVersion
        {
            get
            {
                return _fNewVersion;
            }
            set
            {
                Set("fNewVersion", ref _fNewVersion, value);
            }
        }
        double _fNewVersion;

        DelegateCommand _FocreResetCommand;
        /// <summary>
        /// Runs Reset on demand.
        /// </summary>
        public DelegateCommand FocreResetCommand
        {
            get
            {
                return _FocreResetCommand ?? (_FocreResetCommand = new DelegateCommand(o =>
                  {
                      Reset();
                  }));
            }
        }

        DelegateCommand _OpenTransCommand;
        /// <summary>
        /// Forces a taskbar refresh with the current settings.
        /// </summary>
        public DelegateCommand OpenTransCommand
        {
            get
            {
                return _OpenTransCommand ?? (_OpenTransCommand = new DelegateCommand(o =>
                {
                    RefreshTaskBarEffect(true);
                }));
            }
        }
        /// <summary>
        /// Passes the current transparency, color and blur settings to the taskbar view model,
        /// forwarding bForeceUpdate unchanged.
        /// </summary>
        public void RefreshTaskBarEffect(bool bForeceUpdate = false)
        {
            TaskbarTool.TaskbarVM.Instance.SetTaskbarState(bOpenTransTaskbar, taskSelectColor, bUserTaskbarBlur, bForeceUpdate);
        }
        /// <summary>
        /// Builds a web effect item from a descriptor JSON, or returns null when the path is
        /// already registered, the file is missing, the JSON has no main file name, or anything
        /// throws. Paths are lowercased, and each of the two known descriptor names supplies a
        /// default config file and listener function when the JSON leaves them empty. showError
        /// decides whether the first three cases show a message, while an exception always shows
        /// one.
        /// </summary>
        public LocalWebItem LoadWebFile(string FileName, bool showError = false)
        {
            try
            {
                LocalWebItem item = new LocalWebItem();

                // The registration check uses FileName before it is lowercased, so it matches only
                // when the caller passes the lowercase form.
                if (vExitsWebList.ContainsKey(FileName))
                {
                    if (showError)
                    {
                        System.Windows.MessageBox.Show("已经存在此特效");
                    }
                    return null;
                }
                if (!System.IO.File.Exists(FileName))
                {
                    if (showError)
                    {
                        System.Windows.MessageBox.Show("文件不存在");
                    }
                    return null;
                }
                FileName = FileName.ToLower();
                string sJsonString = "";
                using (var f = new System.IO.StreamReader(FileName))
                {
                    sJsonString = f.ReadToEnd();
                }
                // Parsed with System.Text.Json, which matches property names exactly by default.
                item = System.Text.Json.JsonSerializer.Deserialize<LocalWebItem>(sJsonString);

                if (item == null || string.IsNullOrEmpty(item.FileName))
                {
                    if (showError)
                    {
                        System.Windows.MessageBox.Show("web特效读取错误");
                    }
                    return null;
                }
                string configName = System.IO.Path.GetFileName(FileName).ToLower();

                if (configName == "livelyinfo.json")
                {
                    if (string.IsNullOrEmpty(item.ConfigFileName))
                    {
                        item.ConfigFileName = "LivelyProperties.json";
                    }
                    if (string.IsNullOrEmpty(item.ConfigFunction))
                    {
                        item.ConfigFunction = "livelyPropertyListener";
                    }
                }
                if (configName == "effectinfo.json")
                {
                    if (string.IsNullOrEmpty(item.ConfigFileName))
                    {
                        item.ConfigFileName = "effectProperties.json";
                    }
                    if (string.IsNullOrEmpty(item.ConfigFunction))
                    {
                        item.ConfigFunction = "effectPropertyListener";
                    }
                }

                // All derived paths are relative to the descriptor's folder: the main file,
                // thumbnail and config names from the JSON are joined onto it.
                item.EffectJsonPath = FileName.ToLower();
                item.EffectPath = System.IO.Path.GetDirectoryName(FileName) + "\\" + item.FileName;
                item.EffectPath = item.EffectPath.ToLower();
                item.ThumbnailPath = System.IO.Path.GetDirectoryName(FileName) + "\\" + item.Thumbnail;
                // An empty config name reaches this point only for other descriptor names, since
                // both known names get a default before.
                if (string.IsNullOrEmpty(item.ConfigFileName))
                {
                    item.EffectConfigPath = System.IO.Path.GetDirectoryName(FileName) + "\\effectConfig.json";
                }
                else
                {
                    item.EffectConfigPath = System.IO.Path.GetDirectoryName(FileName) + "\\" + item.ConfigFileName;
                }
                // A descriptor still without a listener name gets the generic one.
                if (string.IsNullOrEmpty(item.ConfigFunction))
                {
                    item.ConfigFunction = "effectPropertyListener";
                }
                return item;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("打开网页错误错误.");
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return null;
        }
        /// <summary>
        /// Sets each plugin tile's power flag from the current monitor's settings; called in the
        /// startup batch and after each monitor switch.
        /// </summary>
        private void RefreshPluginPower()
        {
            try
            {
                foreach (var v in this.vLocalPluginList)
                {
                    v.bPowerOn = curMonitorEffectSetting.GetPluginPower(v.sIdentifyKey);
                }

            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Looks a plugin up by identify key; null when unknown.
        /// </summary>
        public LocalPluginItem GetPluginItem(string key)
        {
            if (vExitsPluginList.ContainsKey(key))
            {
                return vExitsPluginList[key];
            }
            return null;
        }
        DelegateCommand _OpenUrlCmd;
        /// <summary>
        /// Opens the parameter's text through the shell, so a web address opens in the default
        /// browser; empty text is ignored.
        /// </summary>
        public DelegateCommand OpenUrlCmd
        {
            get
            {
                return _OpenUrlCmd ?? (_OpenUrlCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null)
                        {
                            string url = obj.ToString();
                            if (url.Length > 0)
                            {
                                Process.Start(new ProcessStartInfo() { FileName = url, UseShellExecute = true });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                })
                    );
            }
        }
        /// <summary>
        /// Opens the settings window owned by the main window and closes the popup menu; while a
        /// settings window is open it does nothing.
        /// </summary>
        public void ShowConfigWindow()
        {
            try
            {
                if (_configWindow == null)
                {
                    _configWindow = new ConfigWindow();
                    _configWindow.Owner = _mainWindow;
                    _configWindow.Closed += (s, e) =>
                    {
                        try
                        {
                            _configWindow = null;
                        }
                        catch
                        {
                        }

                    };
                    _configWindow.Show();
                    Instance.bShowPopupMenu = false;
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same single-window pattern for the update window.
        /// </summary>
        public void ShowUpdataWindow()
        {
            try
            {
                if (_updataWindow == null)
                {
                    _updataWindow = new UpdataWindow();
                    _updataWindow.Owner = _mainWindow;
                    _updataWindow.Closed += (s, e) =>
                    {
                        try
                        {
                            _updataWindow = null;
                        }
                        catch
                        {
                        }
                    };
                    _updataWindow.Show();
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same single-window pattern for the about window.
        /// </summary>
        public void ShowAboutWindow()
        {
            try
            {
                if (_aboutWindow == null)
                {
                    _aboutWindow = new AboutWindow();
                    _aboutWindow.Owner = _mainWindow;
                    _aboutWindow.Closed += (s, e) =>
                    {
                        try
                        {
                            _aboutWindow = null;
                        }
                        catch
                        {
                        }
                    };
                    _aboutWindow.Show();
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        DelegateCommand _ShowSettingCmd;
        public DelegateCommand ShowSettingCmd
        {
            get
            {
                return _ShowSettingCmd ?? (_ShowSettingCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        Instance.bShowPopupMenu = false;
                        ShowConfigWindow();
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _ShowUpdateCmd;
        public DelegateCommand ShowUpdateCmd
        {
            get
            {
                return _ShowUpdateCmd ?? (_ShowUpdateCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        Instance.bShowPopupMenu = false;
                        ShowUpdataWindow();
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _ShowAboutCmd;
        public DelegateCommand ShowAboutCmd
        {
            get
            {
                return _ShowAboutCmd ?? (_ShowAboutCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        Instance.bShowPopupMenu = false;
                        ShowAboutWindow();
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _OpenUpdateUrlCmd;
        /// <summary>
        /// Opens the update download address through the shell.
        /// </summary>
        public DelegateCommand OpenUpdateUrlCmd
        {
            get
            {
                return _OpenUpdateUrlCmd ?? (_OpenUpdateUrlCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        string url = sNewUpdataUrl;
                        if (url.Length > 0)
                        {
                            Process.Start(new ProcessStartInfo() { FileName = url, UseShellExecute = true });
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                })
                    );
            }
        }
        DelegateCommand _StartUpdataCmd;
        /// <summary>
        /// Starts the installer download by hand; StartDownloaUpdata ignores the call while a
        /// download runs.
        /// </summary>
        public DelegateCommand StartUpdataCmd
        {
            get
            {
                return _StartUpdataCmd ?? (_StartUpdataCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        StartDownloaUpdata();
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _ExitStyleCmd;
        /// <summary>
        /// Like the two setting commands after it, parses the parameter as an integer and stores
        /// it; text that does not parse is logged.
        /// </summary>
        public DelegateCommand ExitStyleCmd
        {
            get
            {
                return _ExitStyleCmd ?? (_ExitStyleCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null)
                        {
                            iExitStyle = int.Parse(obj.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _VideoPlaySettingCmd;
        public DelegateCommand VideoPlaySettingCmd
        {
            get
            {
                return _VideoPlaySettingCmd ?? (_VideoPlaySettingCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null)
                        {
                            iPlayVideoType = int.Parse(obj.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        DelegateCommand _PluginIndepSettingCmd;
        public DelegateCommand PluginIndepSettingCmd
        {
            get
            {
                return _PluginIndepSettingCmd ?? (_PluginIndepSettingCmd = new DelegateCommand(obj =>
                {
                    try
                    {
                        if (obj != null)
                        {
                            iPluginIndepType = int.Parse(obj.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// Stamps the time of the last effect change.
        /// </summary>
        public void OnEffectChanged()
        {
            _lastChangeTick = TimeHelp.GetTickCount64();
        }
        /// <summary>
        /// Saves settings and the lists, skipping a list that holds nothing worth saving: packages
        /// only above three, the number of built-ins Init adds first, and the others when not
        /// empty. Plugins are not saved here, and the save time is recorded at the end.
        /// </summary>
        public void SaveLastConfig()
        {
            var taskbarInfo = new ViewModel.TaskbarInfo();
            taskbarInfo.taskbarColor = taskSelectColor;
            taskbarInfo.bTransTaskbar = bOpenTransTaskbar;
            taskbarInfo.bTaskbarBlur = bUserTaskbarBlur;
            taskbarInfo.bMaximizedStateChanged = bTaskBarMaximizedStateChanged;

            ViewModel.MainSettingMgr.Instance.SaveConfig();
            if (vLocalPackageList.Count > 3)
                ViewModel.MainSettingMgr.Instance.SaveEffectInfo(vLocalPackageList);
            if (vLocalVideoList.Count > 0)
                ViewModel.MainSettingMgr.Instance.SaveLocalVideoList(vLocalVideoList);
            if (vLocalWebList.Count > 0)
                ViewModel.MainSettingMgr.Instance.SaveLocalWebList(vLocalWebList);
            if (vLocalDesignList.Count > 0)
                ViewModel.MainSettingMgr.Instance.SaveDesignInfo(vLocalDesignList);
            _lastSaveTick = TimeHelp.GetTickCount64();
        }
        /// <summary>
        /// Returns the configured download folder, creating it if needed; an empty setting or a
        /// failure to create it gives the default folder instead.
        /// </summary>
        public string GetTempDownloadFolder()
        {
            try
            {
                if (string.IsNullOrEmpty(sTempFolder))
                {
                    return GetDefaultDownloadFolder();
                }
                if (!Directory.Exists(sTempFolder))
                    Directory.CreateDirectory(sTempFolder);
                return sTempFolder;
            }
            catch
            {
            }
            return GetDefaultDownloadFolder();

        }
        /// <summary>
        /// ColkDownload under the temp path from AssistTools, created if missing.
        /// </summary>
        public string GetDefaultDownloadFolder()
        {
            var folder = Path.Combine(RenvaNia.AssistTools.Instance.GetTempPath(), "ColkDownload");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return folder;
        }
        public async void DownloadCCImage(string key, Action<string> todosth = null, bool reWrite = false)
        {
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    iCurDownloadCount++;
                    string url = "https://wallhaven.cc/w/" + key;

                    string html = "";
                    string dowPath = "";
                    string fileUrl = "";
                    ColkFx.LibCurl.LibCurlService.Instance.HttpGet(url, 10, out html);
                    var index = html.IndexOf("https://w.wallhaven.cc/full/", StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        var lEnd = html.IndexOf("\"", index);
                        if (lEnd != -1)
                        {
                            fileUrl = html.Substring(index, lEnd - index);
                            // The file name is the text after the last slash; an address ending in
                            // /full/ab/name.jpg gives name.jpg.
                            var sIndex = fileUrl.LastIndexOf("/") + 1;
                            if (sIndex != -1)
                            {
                                string fileName = fileUrl.Substring(sIndex, fileUrl.Length - sIndex);
                                dowPath = Path.Combine(GetTempDownloadFolder(), fileName);
                            }
                        }
                    }

                    // An existing file is reused without downloading it again.
                    if (!File.Exists(dowPath))
                    {
                        ColkFx.LibCurl.LibCurlService.Instance.HttpDownFile(fileUrl, 60, dowPath);
                    }
                    todosth?.Invoke(dowPath);

                    // Lowered after the callback, never below 0.
                    iCurDownloadCount--;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }
                catch
                {
                    todosth?.Invoke("");
                    iCurDownloadCount--;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }
            }, CancellationToken.None, TaskCreationOptions.None, DownImageTask.Value);
        }

        /// <summary>
        /// Handles a finished download: empty names, which the download methods pass on failure,
        /// and missing files are ignored. The image is added to the local wallpapers and, when
        /// bAutoSwitchByDownFin is set, shown by the same rule as SwichWallpaperCmd: a static
        /// wallpaper unless a running plain effect can take it through SwitchEffect.
        /// </summary>
        public void OnDownlaoadFinish(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            if (File.Exists(fileName))
            {
                Instance.AddLocalWallpaper(fileName);
                if (bAutoSwitchByDownFin)
                {
                    if (Instance.curMonitorEffectSetting.bStartEffect)
                    {
                        if (Instance.curMonitorEffectSetting.bCurRunDesign || (-1 != Instance.curMonitorEffectSetting.sCurIdentifyKey.IndexOf("WebEffectModule", StringComparison.CurrentCultureIgnoreCase)) || (-1 != Instance.curMonitorEffectSetting.sCurIdentifyKey.IndexOf("VideoEffectModule", StringComparison.CurrentCultureIgnoreCase)))
                        {
                            Instance.curMonitorEffectSetting.RunStaticImage(fileName);
                        }
                        else
                        {
                            Instance.curMonitorEffectSetting.SwitchEffect(fileName, 1);
                        }

                    }
                    else
                    {
                        Instance.curMonitorEffectSetting.RunStaticImage(fileName);

                    }
                }
            }

        }

        /// <summary>
        /// Same flow as DownloadCCImage for a page given by URL, but the image address comes from
        /// the page's og:image meta tag.
        /// </summary>
        public async void DownloadMaidenImage(string url, Action<string> todosth = null, bool reWrite = false)
        {
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    iCurDownloadCount++;
                    string html = "";
                    string dowPath = "";
                    string fileUrl = "";
                    ColkFx.LibCurl.LibCurlService.Instance.HttpGet(url, 10, out html);
                    var keyName = "<meta property=\"og:image\" content=\"";
                    var index = html.IndexOf(keyName, StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        index += keyName.Length;
                        var lEnd = html.IndexOf("\"", index);
                        if (lEnd != -1)
                        {
                            fileUrl = html.Substring(index, lEnd - index);
                            // Removing -resized gives the full image, so content ending in
                            // name-resized.jpg yields the file name.jpg.
                            fileUrl = fileUrl.Replace("-resized", "");
                            var sIndex = fileUrl.LastIndexOf("/") + 1;
                            if (sIndex != -1)
                            {
                                string fileName = fileUrl.Substring(sIndex, fileUrl.Length - sIndex);
                                dowPath = Path.Combine(GetTempDownloadFolder(), fileName);
                            }
                        }
                    }

                    if (!File.Exists(dowPath))
                    {
                        ColkFx.LibCurl.LibCurlService.Instance.HttpDownFile(fileUrl, 60, dowPath);
                    }
                    todosth?.Invoke(dowPath);
                    iCurDownloadCount--;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }
                catch
                {
                    todosth?.Invoke("");
                    iCurDownloadCount--;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }
            }, CancellationToken.None, TaskCreationOptions.None, DownImageTask.Value);
        }

        //下载时去重
        Dictionary<string, bool> _downloading = new Dictionary<string, bool>();
        public async void DownloadImage(string url, string downPath, Action<string> todosth = null, bool reWrite = false)
        {
            string tmpUrl = url.ToLower();
            // The lock guards _downloading because calls arrive from several threads; the entry is
            // removed again after the early reuse or after the download.
            lock (_downloading)
            {
                if (_downloading.ContainsKey(tmpUrl))
                {
                    return;
                }
                _downloading.Add(tmpUrl, true);
            }
            await Task.Factory.StartNew(() =>
            {
                if (File.Exists(downPath))
                {
                    if (!reWrite)
                    {
                        todosth?.Invoke(downPath);
                        lock (_downloading)
                        {
                            _downloading.Remove(tmpUrl);
                        }
                        return;
                    }
                    File.Delete(downPath);
                }
                //创建目录
                try
                {
                    var dir = Path.GetDirectoryName(downPath);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    iCurDownloadCount++;
                    ColkFx.LibCurl.LibCurlService.Instance.HttpDownFile(url, 60, downPath);
                    todosth?.Invoke(downPath);
                    iCurDownloadCount--;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }
                catch
                {
                    todosth?.Invoke("");
                    iCurDownloadCount--;
                    iCurDownloadCount = Math.Max(iCurDownloadCount, 0);
                }
                lock (_downloading)
                {
                    _downloading.Remove(tmpUrl);
                }
            }, CancellationToken.None, TaskCreationOptions.None, DownImageTask.Value);

        }

        DelegateCommand _ResetBackground;
        /// <summary>
        /// Restores the default background: no image, fixed effect values, and warp and animation
        /// on; each eff* setter pushes its scaled value to the main window.
        /// </summary>
        public DelegateCommand ResetBackground
        {
            get
            {
                return _ResetBackground ?? (_ResetBackground = new DelegateCommand(obj =>
                {
                    try
                    {
                        sBackgroundPath = "";
                        effRefracton = 1579;
                        effOrg = 40;
                        effHue = 0;
                        effSat = 1500;
                        effLum = -250;
                        effWarpFlag = true;
                        bUseBgAnimation = true;
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        /// <summary>
        /// Installs each file with the defaults, so an installed design of the same name is not
        /// replaced.
        /// </summary>
        public void RunInsertDesign(List<string> designFiles)
        {
            foreach (var v in designFiles)
            {
                RunInsertDesign(v);
            }

        }
        /// <summary>
        /// Installs a .ckdesign archive into a Design sub-folder named after the file and registers
        /// it. An installed design of that name is kept unless cover is true, in which case it is
        /// deleted through DeleteDesignCmd. Any leftover folder is removed, the archive is
        /// extracted, and on success the design is loaded and added on the dispatcher.
        /// </summary>
        public void RunInsertDesign(string designFile, bool cover = false, bool run = false)
        {
            var fileName = Path.GetFileNameWithoutExtension(designFile);
            // For Sea_123.ckdesign the folder is Design\Sea_123 under app data.
            string sInstallPath = RenvaNia.AssistTools.Instance.GetAppdataPath("WelmeVan\\Design\\") + fileName;
            string designPath = sInstallPath.ToLower();
            // vExitsDesignPath is keyed by the design's design.cfg path (see LoadDesignByPath).
            string designCfgPath = designPath + "\\design.cfg";
            // The key is the lowercase design.cfg path, the form LoadDesignByPath stores.
            if (vExitsDesignPath.ContainsKey(designCfgPath))
            {
                if (!cover)
                    return;
                Instance.DeleteDesignCmd?.Execute(vExitsDesignPath[designCfgPath]);
            }
            if (Directory.Exists(sInstallPath))
            {
                Directory.Delete(sInstallPath, true);
            }
            // ExtractorPack calls back on its worker thread, hence the dispatcher post.
            ExtractorPack(designFile, sInstallPath, (succend) =>
               {
                   _ = Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        if (succend)
                        {
                            // Loaded from the lowercase folder so its key matches the check made
                            // before extraction.
                            var d = LoadDesignByPath(designPath);
                            if (d != null)
                            {
                                vLocalDesignList.Add(d);
                                vExitsDesignPath.Add(d.designPath, d);
                            }

                        }
                    });
               });
        }
        /// <summary>
        /// Walks the given folders breadth-first and sorts files by extension into videos (.mp4,
        /// .mkv, .avi), design packs (.ckdesign) and zips, all as lowercase paths. The in modifier
        /// does not stop the list from changing: the caller's list serves as the queue and is empty
        /// on return. A folder that cannot be read throws out of the method.
        /// </summary>
        public void ScanFolder(in List<string> folder, out List<string> videoList, out List<string> designList, out List<string> zipList)
        {
            List<string> vVideoList = new List<string>();
            List<string> vDesignList = new List<string>();
            List<string> vZipList = new List<string>();

            while (true)
            {
                if (folder.Count == 0)
                {
                    break;
                }
                string sFolder = folder[0];
                folder.RemoveAt(0);

                string[] files = Directory.GetFileSystemEntries(sFolder);
                foreach (var vv in files)
                {
                    string sPath = vv.ToLower();
                    FileInfo fi = new FileInfo(sPath);
                    // Sub-folders go to the back of the queue, so a folder's own files are sorted
                    // before any of its sub-folders are read.
                    if ((fi.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        folder.Add(sPath);

                    }
                    else
                    {
                        string ext = Path.GetExtension(sPath);
                        switch (ext.ToLower())
                        {
                            case ".mp4":
                            case ".mkv":
                            case ".avi":
                                {
                                    vVideoList.Add(sPath);
                                }
                                break;
                            case ".ckdesign":
                                {
                                    vDesignList.Add(sPath);
                                }
                                break;
                            case ".zip":
                                {
                                    vZipList.Add(sPath);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                }

            }
            videoList = vVideoList;
            designList = vDesignList;
            zipList = vZipList;
        }
        /// <summary>
        /// Saves the current monitor's plugins as a named group; errors are ignored.
        /// </summary>
        public void SaveNewPluginGroup(string name)
        {
            try
            {
                Instance.curMonitorEffectSetting.SavePluginGrpup(name);
            }
            catch { }
        }
        #region 走Git更新方案
        /// <summary>
        /// The eff* settings are stored as scaled integers, and each setter pushes the value to the
        /// main window's _effect on the dispatcher, doing nothing until _mainWindow is set.
        /// </summary>
        bool _effWarpFlag = true;
        public int effRefracton
        {
            get
            {
                return _effRefracton;
            }
            set
            {
                Set("effRefracton", ref _effRefracton, value);
                // Posted to the dispatcher so the setter can be called from any thread; the value
                // is divided by 10, so 1580 becomes 158.0.
                _ = Application.Current.Dispatcher.InvokeAsync(
                    () =>
                    {
                        if (Instance._mainWindow != null)
                        {
                            Instance._mainWindow._effect.Refracton = _effRefracton / 10.0;
                        }
                    });
            }
        }
        int _effRefracton = 1580;
        public int effVerTroughWidth
        {
            get
            {
                return _effVerTroughWidth;
            }
            set
            {
                Set("effVerTroughWidth", ref _effVerTroughWidth, value);
                _ = Application.Current.Dispatcher.InvokeAsync(
                    () =>
                    {
                        if (Instance._mainWindow != null)
                        {
                            Instance._mainWindow._effect.VerticalTroughWidth = _effVerTroughWidth / 10.0;
                        }
                    });
            }
        }
        int _effVerTroughWidth;
        public int effWobble2
        {
            get
            {
                return _effWobble2;
            }
            set
            {
                Set("effWobble2", ref _effWobble2, value);
                _ = Application.Current.Dispatcher.InvokeAsync(
                    () =>
                    {
                        if (Instance._mainWindow != null)
                        {
                            Instance._mainWindow._effect.Wobble2 = _effWobble2 / 10.0;
                        }
                    });
            }
        }
        int _effWobble2;


        /// <summary>
        /// Divided by 10: the default 40 becomes 4.0.
        /// </summary>
        public int effOrg
        {
            get
            {
                return _effOrg;
            }
            set
            {
                Set("effOrg", ref _effOrg, value);
                _ = Application.Current.Dispatcher.InvokeAsync(
                    () =>
                    {
                        if (Instance._mainWindow != null)
                        {
                            Instance._mainWindow._effect.ShowOrg = _effOrg / 10.0;
                        }
                    });
            }
        }
        public int effHue
        {
            get
            {
                return _effHue;
            }
            set
            {
                Set("effHue", ref _effHue, value);
                _ = Application.Current.Dispatcher.InvokeAsync(
                    () =>
                    {
                        if (Instance._mainWindow != null)
                        {
                            Instance._mainWindow._effect.Hue = _effHue / 10.0;
                        }
                    });
            }
        }
        int _effHue;
        /// <summary>
        /// Divided by 1000: the default 1500 becomes 1.5.
        /// </summary>
        public int effSat
        {
            get
            {
                return _effSat;
            }
            set
            {
                Set("effSat", ref _effSat, value);
                _ = Application.Current.Dispatcher.InvokeAsync(
                    () =>
                    {
                        if (Instance._mainWindow != null)
                        {
                            Instance._mainWindow._effect.Saturation = _effSat / 1000.0;
                        }
                    });
            }
        }
        int _effSat = 1500;
        /// <summary>
        /// Divided by 1000: the default -250 becomes -0.25.
        /// </summary>
        public int effLum
        {
            get
            {
                return _effLum;
            }
            set
            {
                Set("effLum", ref _effLum, value);
                _ = Application.Current.Dispatcher.InvokeAsync(
                    () =>
                    {
                        if (Instance._mainWindow != null)
                        {
                            Instance._mainWindow._effect.Luminosity = _effLum / 1000.0;
                        }
                    });
            }
        }
        int _effOrg = 40;
        int _effLum = -250;
        /// <summary>
        /// Passed as 1.0 when true and 0.0 when false.
        /// </summary>
        public bool effWarpFlag
        {
            get
            {
                return _effWarpFlag;
            }
            set
            {
                Set("effWarpFlag", ref _effWarpFlag, value);
                _ = Application.Current.Dispatcher.InvokeAsync(
                    () =>
                    {
                        if (Instance._mainWindow != null)
                        {
                            Instance._mainWindow._effect.WarpFlag = _effWarpFlag ? 1.0 : 0.0;
                        }
                    });
            }
        }
        /// <summary>
        /// Git synchronisation for shared designs; InitializeEffect calls SyncGit and, on success,
        /// loads designs from CurSyncPath.
        /// </summary>
        public GitSync DesignGitSync
        {
            get
            {
                return _designGitSync;
            }
            set
            {
                Set("DesignGitSync", ref _designGitSync, value);
            }
        }
        GitSync _designGitSync = new GitSync("https://git.example/wallpaper/DesignShare.git", "NetDesign2");
        public bool ExistGit
        {
            set
            {
                Set("ExistGit", ref _existGit, value);
            }
            get
            {
                return _existGit;
            }
        }
        bool _existGit = false;
        /// <summary>
        /// Default local folder for git sync under app data; empty when GetAppdataPath returns
        /// null.
        /// </summary>
        string _defaultLocalPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\GitSync") ?? "";
        /// <summary>
        /// The setter tests the current _gitLocalPath, not the incoming value, then stores value
        /// through Set.
        /// </summary>
        public string GitLocalPath { get => _gitLocalPath; set { if (!CheckGitLocalPath()) { _gitLocalPath = _defaultLocalPath; } Set("GitLocalPath", ref _gitLocalPath, value); } }
        string _gitLocalPath = "";
        /// <summary>
        /// True when _gitLocalPath is non-empty and exists, creating it if needed; any failure,
        /// such as an invalid path, gives false.
        /// </summary>
        bool CheckGitLocalPath()
        {
            try
            {
                if (string.IsNullOrEmpty(_gitLocalPath))
                    return false;
                if (Directory.Exists(_gitLocalPath))
                    return true;
                Directory.CreateDirectory(_gitLocalPath);
                return Directory.Exists(_gitLocalPath);
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Records whether git is available, with CheckGiting true for the duration of the check;
        /// being async void, it cannot be awaited by callers.
        /// </summary>
        public async void CheckExistGit()
        {
            CheckGiting = true;
            _existGit = await RenvaNia.GitHelp.CheckGitExist();
            CheckGiting = false;
        }
        public bool CheckGiting = false;
        #endregion

        #region 特效播放列表
        NewPlayListWindow _newPlayListWin = null;
        DelegateCommand _NewPlayListCmd;
        /// <summary>
        /// Opens the new-play-list window, reusing it while it is open; its NewPlayListAct event
        /// calls NewPlayListCallback with the chosen name.
        /// </summary>
        public DelegateCommand NewPlayListCmd
        {
            get
            {
                return _NewPlayListCmd ?? (_NewPlayListCmd = new DelegateCommand(o =>
                {
                    try
                    {
                        if (_newPlayListWin == null)
                        {
                            _newPlayListWin = new NewPlayListWindow();
                            _newPlayListWin.Owner = Instance._mainWindow;
                            _newPlayListWin.NewPlayListAct += NewPlayListCallback;
                            _newPlayListWin.Closed += (s, e) =>
                            {
                                try
                                {
                                    _newPlayListWin = null;
                                }
                                catch
                                {
                                }
                            };
                        }
                        _newPlayListWin.Show();
                    }

                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }
        /// <summary>
        /// Index of a play list file with the same name ignoring case, or -1.
        /// </summary>
        private int FindRepetitionPlayListFile(string Name)
        {
            for (int i = 0; i < vLocalPlayListFile.Count; i++)
            {
                if (string.Compare(vLocalPlayListFile[i].Name, Name, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Saves the current monitor's play list under name, then adds a tile unless saving
        /// returned no path or a tile with that name already exists. SavePlayList is called even
        /// for a name already listed; only the tile is not duplicated.
        /// </summary>
        public void NewPlayListCallback(string name)
        {
            var sPlayListPath = ViewModel.MainSettingMgr.Instance.SavePlayList(name, curMonitorEffectSetting.vPlayList);
            if (string.IsNullOrEmpty(sPlayListPath) || FindRepetitionPlayListFile(name) != -1)
            {
                return;
            }

            var v = new PlayListFile();
            v.Name = name;
            v.FilePath = sPlayListPath;
            vLocalPlayListFile.Add(v);
        }
        /// <summary>
        /// Deletes the file first and removes the tile only if that succeeds.
        /// </summary>
        public void DeletePlayListFile(PlayListFile item)
        {
            try
            {
                File.Delete(item.FilePath);
                vLocalPlayListFile.Remove(item);
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Index of an entry with the same EffectKey in the current play list, or -1.
        /// </summary>
        private int FindPlayListRepetitionItem(LocalPlayListItem findItem)
        {
            try
            {
                for (int i = 0; i < curMonitorEffectSetting.vPlayList.Count; i++)
                {
                    if (curMonitorEffectSetting.vPlayList[i].EffectKey == findItem.EffectKey)
                    {
                        return i;
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return -1;
        }
        /// <summary>
        /// Same test, used by every InsertPlayList overload so an EffectKey appears at most once in
        /// the list.
        /// </summary>
        private int FindRepetition(LocalPlayListItem findItem)
        {
            try
            {
                for (int i = 0; i < curMonitorEffectSetting.vPlayList.Count; i++)
                {
                    if (curMonitorEffectSetting.vPlayList[i].EffectKey == findItem.EffectKey)
                    {
                        return i;
                    }
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
            return -1;
        }
        /// <summary>
        /// Adds a package as type 0, keyed by its identify key.
        /// </summary>
        public void InsertPlayList(LocalPackageItem effitem)
        {
            try
            {
                var v = new LocalPlayListItem();
                v.Type = 0;
                v.EffectKey = effitem.sIdentifyKey;
                v.Name = effitem.sName;
                v.Desc = effitem.sDesc;
                v.sIdentifyKey = effitem.sIdentifyKey;
                v.EffectName = effitem.sModelName;
                v.EffectPath = effitem.GetPackageDllPath();
                v.Command = "";
                v.ThumbnailPath = effitem.sThumbPicPath;
                if (FindRepetition(v) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(v);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Adds an image as type 4. The key is set twice and ends as the bare image path, and the
        /// image itself becomes the thumbnail, but only when the item's thumbnail file exists.
        /// </summary>
        public void InsertPlayList(LocalWallpaperItem effitem)
        {
            try
            {
                var v = new LocalPlayListItem();
                v.Type = 4;
                v.EffectKey = "4_" + effitem.sPath;
                v.EffectKey = effitem.sPath;
                v.Name = effitem.sName;
                v.Desc = "静态图片";
                v.sIdentifyKey = "DefaultEffectModule_v1.0";
                v.EffectName = "DefaultEffectModule_v1.0";
                v.EffectPath = AppDomain.CurrentDomain.BaseDirectory + "defaulteffectmodule.dll";
                v.Command = effitem.sPath;
                if (File.Exists(effitem.sThumbPath))
                {
                    v.ThumbnailPath = effitem.sPath;
                }
                if (FindRepetition(v) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(v);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Adds an image as type 5, keyed with a 5_ prefix, so the same image can be listed as both
        /// type 4 and type 5; x.jpg gives the keys x.jpg and 5_x.jpg.
        /// </summary>
        public void InsertPlayList2(LocalWallpaperItem effitem)
        {
            try
            {
                var v = new LocalPlayListItem();
                v.Type = 5;
                v.EffectKey = "5_" + effitem.sPath;
                v.Name = effitem.sName;
                v.Desc = "切换特效背景图片(视频&网页切换静态背景图)";
                v.sIdentifyKey = "DefaultEffectModule_v1.0";
                v.EffectName = "DefaultEffectModule_v1.0";
                v.EffectPath = AppDomain.CurrentDomain.BaseDirectory + "defaulteffectmodule.dll";
                v.Command = effitem.sPath;
                if (File.Exists(effitem.sThumbPath))
                {
                    v.ThumbnailPath = effitem.sPath;
                }
                if (FindRepetition(v) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(v);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Adds a video as type 1, keyed by its path, with duration and size in the description,
        /// such as 00:03:20 (1920x1080).
        /// </summary>
        public void InsertPlayList(LocalVideoItem effitem)
        {
            try
            {
                var v = new LocalPlayListItem();
                v.Type = 1;
                v.EffectKey = effitem.sPath;
                v.Name = effitem.sName;
                v.Desc = string.Format("{0} ({1}x{2})", effitem.sDuration, effitem.iVideoWidth, effitem.iVideoHeight);
                v.sIdentifyKey = "VideoEffectModule_v1.0";
                v.EffectName = "Video Effect";
                v.EffectPath = AppDomain.CurrentDomain.BaseDirectory + "\\mpveffectmodule.dll";
                v.Command = effitem.sPath;
                v.ThumbnailPath = effitem.sThumbPicPath;
                if (FindRepetition(v) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(v);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Adds a web effect as type 2 keyed by its descriptor path. The whole item is serialized
        /// to indented JSON, UTF-8 encoded and base64-encoded into Command, while CommandEx holds
        /// the main file path.
        /// </summary>
        public void InsertPlayList(LocalWebItem effitem)
        {
            try
            {

                var v = new LocalPlayListItem();
                var options = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
                var sJsonstr = System.Text.Json.JsonSerializer.Serialize(effitem, options);
                var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(sJsonstr);
                var encodeStr = Convert.ToBase64String(plainTextBytes);
                v.Type = 2;
                v.EffectKey = effitem.EffectJsonPath;
                v.Desc = effitem.Desc;
                v.sIdentifyKey = "WebEffectModule_v1.0";
                v.Name = effitem.Title;
                v.EffectName = "Web Effect";
                v.EffectPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\webeffectmodule.dll";
                v.Command = encodeStr;
                v.CommandEx = effitem.EffectPath;
                v.ThumbnailPath = effitem.ThumbnailPath;
                if (FindRepetition(v) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(v);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Adds a design as type 3 keyed by its design path; a design whose effect package is not
        /// registered is not added.
        /// </summary>
        public void InsertPlayList(LocalDesignItem effitem)
        {
            try
            {
                var v = new LocalPlayListItem();
                if (!vExitsPackageList.ContainsKey(effitem.sEffectName))
                {
                    return;
                }
                var effect = vExitsPackageList[effitem.sEffectName];
                v.Type = 3;
                v.EffectKey = effitem.designPath;
                v.Name = effitem.sName;
                v.Desc = effitem.sDesc;
                v.sIdentifyKey = effect.sIdentifyKey;
                v.EffectName = effect.sName;
                v.EffectPath = effect.GetPackageDllPath();
                v.Command = effitem.sConfigPath;
                v.ThumbnailPath = effitem.sThumbFile;
                if (FindRepetition(v) == -1)
                {
                    curMonitorEffectSetting.vPlayList.Add(v);
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Empties the current monitor's play list.
        /// </summary>
        public void CleanPlayList()
        {
            try
            {
                curMonitorEffectSetting.vPlayList.Clear();
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Runs one play list entry on the current monitor; errors are logged.
        /// </summary>
        public void SwitchPlayListEffect(LocalPlayListItem item)
        {
            try
            {
                curMonitorEffectSetting.RunPlayList(item);
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message.ToString());
            }
        }
        DelegateCommand _SwicthPlayListItemCmd;
        /// <summary>
        /// Accepts a play list entry or a Grid whose Tag holds it, told apart by full type name
        /// like SwicthPluginGroupItemCmd.
        /// </summary>
        public DelegateCommand SwicthPlayListItemCmd
        {
            get
            {
                return _SwicthPlayListItemCmd ?? (_SwicthPlayListItemCmd = new DelegateCommand(o =>
                  {
                      try
                      {
                          var str = o.GetType().ToString();
                          if (str == "WelmeVan.LocalPlayListItem")
                          {
                              var item = (LocalPlayListItem)o;
                              SwitchPlayListEffect(item);
                          }
                          else if (str == "System.Windows.Controls.Grid")
                          {
                              var vitem = (LocalPlayListItem)((System.Windows.Controls.Grid)o).Tag;
                              SwitchPlayListEffect(vitem);
                          }
                      }
                      catch (Exception ex)
                      {
                          RenvaNia.LogHelper.LogError(ex.Message.ToString());
                      }
                  }));
            }
        }
        DelegateCommand _DeletePlayListItemCmd;
        /// <summary>
        /// Removes the entry from the current monitor's play list; a parameter of another type is
        /// logged.
        /// </summary>
        public DelegateCommand DeletePlayListItemCmd
        {
            get
            {
                return _DeletePlayListItemCmd ?? (_DeletePlayListItemCmd = new DelegateCommand(o =>
                  {
                      try
                      {
                          var item = (LocalPlayListItem)o;
                          curMonitorEffectSetting.vPlayList.Remove(item);
                      }
                      catch (Exception ex)
                      {
                          RenvaNia.LogHelper.LogError(ex.Message.ToString());
                      }
                  }));
            }
        }
        DelegateCommand _StartAutoSwitchCmd;
        /// <summary>
        /// Toggles auto-switching of the play list on the current monitor.
        /// </summary>
        public DelegateCommand StartAutoSwitchCmd
        {
            get
            {
                return _StartAutoSwitchCmd ?? (_StartAutoSwitchCmd = new DelegateCommand(o =>
                {
                    try
                    {
                        if (curMonitorEffectSetting.bStartAutoSwitch)
                        {
                            curMonitorEffectSetting.StopAutoSwitch();
                        }
                        else
                        {

                            curMonitorEffectSetting.StartAutoSwitch();
                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError(ex.Message.ToString());
                    }
                }));
            }
        }

        #endregion
    }
}
