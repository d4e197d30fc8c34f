/*
 * Loads and saves the app's settings and resource lists as JSON files under the WelmeVan folder of
 * the path returned by GetAppdataPath. The constructor, reached through the lazy singleton, runs
 * Init. Init builds every file path and reads each existing file into its in-memory config object.
 * Each file has its own try block, so a bad file only leaves that one object at its default.
 * Getters hand out the cached objects and lists themselves, so callers see and change shared
 * state. The list save methods replace the cached list and then rewrite the whole file as indented
 * JSON, while SaveConfig copies its values from MainVM.Instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using RenvaNia;

namespace WelmeVan.ViewModel
{
    public class MainSettingMgr
    {
        #region Private Member

        /// <summary>
        /// In-memory copies of each settings file, created empty here so that getters have an
        /// object even when a file is missing.
        /// </summary>
        LocalEffectListConfig _tlocalEffectConfig = new LocalEffectListConfig();

        MainSetting _tMainSetting = new MainSetting();
        VideoItemConfig _tVideoConfig = new VideoItemConfig();
        WebEffectItemConfig _tWebConfig= new WebEffectItemConfig();
        DesignItemConfig _tDesginConfig = new DesignItemConfig();
        /// <summary>
        /// _tGitDesginConfig has no file path and is not read by Init. Its list is only replaced by
        /// LoadLastGitDesign.
        /// </summary>
        DesignItemConfig _tGitDesginConfig = new DesignItemConfig();
        PlayListConfig _tPlayListConfig = new PlayListConfig();

        LocalPluginListConfig _tPluginListConfig = new LocalPluginListConfig();
        LocalPluginGroupListConfig _tPluginGroupListConfig = new LocalPluginGroupListConfig();
        BackGroundSetting _tBackgroundConfig= new BackGroundSetting();

        string _sConfigPath;
        string _sVideoConfigPath;
        string _sWebConfigPath;
        string _sLocalEffectPath;
        string _sLocalDesginPath;
        string _tPluginConfigPath;
        string _tPluginGroupConfigPath;
        string _sLocalPlayListCfgPath;
        string _sBackgroundCfgPath;

        /// <summary>
        /// _sPlayListDir ends with a backslash, which SavePlayList relies on when it appends the
        /// name by plain concatenation.
        /// </summary>
        string _sPlayListDir;
        #endregion


        #region Singleton Instance
        /// <summary>
        /// Lazy builds the single shared instance through the public constructor on first access to
        /// Instance. The default Lazy mode lets only one thread run that constructor.
        /// </summary>
        private static readonly Lazy<MainSettingMgr> Lazy = new Lazy<MainSettingMgr>();

        public static MainSettingMgr Instance => Lazy.Value;


        #endregion

        /// <summary>
        /// Construction loads every settings file at once, so the first read of Instance does file
        /// I/O.
        /// </summary>
        public MainSettingMgr()
        {
            Init();
        }

        /// <summary>
        /// This flag is set before any loading starts, so the Init call at the top of every getter
        /// returns at once after construction.
        /// </summary>
        private bool _bInit = false;

        /// <summary>
        /// Returns the cached object itself. Changes made to it reach disk only when SaveConfig
        /// serializes it.
        /// </summary>
        public  MainSetting MainSetting
        {
            get {
                return _tMainSetting;
            }
        }
        /// <summary>
        /// Runs only once. It builds each path and loads each file that exists. A missing file
        /// keeps the field's default, and a read or parse error is logged and also keeps the
        /// default, without stopping the loads that follow.
        /// </summary>
        private void Init()
        {
            if (_bInit)
                return;

            // The flag is set before the try, so a failed load is not retried by later getter
            // calls.
            _bInit = true;
            try
            {
                // All paths hang off this one base, so each file lands in WelmeVan\Setting or
                // WelmeVan\PlayList below it.
                string appdata = AssistTools.Instance.GetAppdataPath("");
                _sLocalEffectPath = Path.Combine(appdata,"WelmeVan\\Setting\\effectList_v2.json");
                _sConfigPath = Path.Combine(appdata,"WelmeVan\\Setting\\config.json");
                _sVideoConfigPath = Path.Combine(appdata,"WelmeVan\\Setting\\videoList.json");
                _sWebConfigPath = Path.Combine(appdata,"WelmeVan\\Setting\\webList.json");
                _tPluginConfigPath = Path.Combine(appdata,"WelmeVan\\Setting\\pluginList_v1.json");
                _sLocalDesginPath = Path.Combine(appdata,"WelmeVan\\Setting\\design_v1.json");
                _sBackgroundCfgPath = Path.Combine(appdata,"WelmeVan\\Setting\\backgroundcfg_v1.json");
                _sPlayListDir = Path.Combine(appdata,"WelmeVan\\PlayList\\");
                _sLocalPlayListCfgPath = Path.Combine(appdata, "WelmeVan\\PlayList\\LocalPlayList");
                _tPluginGroupConfigPath= Path.Combine(appdata, "WelmeVan\\Setting\\LoocalPluginGroup.json");

                try
                {
                    if (File.Exists(_sConfigPath))
                    {
                        string str = "";
                        using (StreamReader r = new StreamReader(_sConfigPath))
                        {
                            str = r.ReadToEnd();
                        }
                        // Deserialize replaces the whole default object. Settings absent from the
                        // JSON take whatever a new MainSetting holds, not an earlier value.
                        _tMainSetting = JsonSerializer.Deserialize<MainSetting>(str);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }
         
                try
                {
                    // The background settings have their own file, so damage to config.json does
                    // not reset them, and the reverse.
                    if (File.Exists(_sBackgroundCfgPath))
                    {
                        string str = "";
                        using (StreamReader r = new StreamReader(_sBackgroundCfgPath))
                        {
                            str = r.ReadToEnd();
                        }
                        _tBackgroundConfig = JsonSerializer.Deserialize<BackGroundSetting>(str);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }

                try
                {
                    if (File.Exists(_sLocalEffectPath))
                    {
                        string str = "";
                        using (StreamReader r = new StreamReader(_sLocalEffectPath))
                        {
                            str = r.ReadToEnd();
                        }
                        _tlocalEffectConfig = JsonSerializer.Deserialize<LocalEffectListConfig>(str);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }

                try
                {
                    if (File.Exists(_tPluginConfigPath))
                    {
                        string str = "";
                        using (StreamReader r = new StreamReader(_tPluginConfigPath))
                        {
                            str = r.ReadToEnd();
                        }
                        _tPluginListConfig = JsonSerializer.Deserialize<LocalPluginListConfig>(str);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }            

                try
                {
                    if (File.Exists(_sLocalDesginPath))
                    {
                        if (File.Exists(_sLocalDesginPath))
                        {
                            string str = "";
                            using (StreamReader r = new StreamReader(_sLocalDesginPath))
                            {
                                str = r.ReadToEnd();
                            }
                            _tDesginConfig = JsonSerializer.Deserialize<DesignItemConfig>(str);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }

                try
                {
                    if (File.Exists(_sVideoConfigPath))
                    {
                        if (!File.Exists(_sVideoConfigPath))
                        {
                            return;
                        }
                        string str = "";
                        using (StreamReader r = new StreamReader(_sVideoConfigPath))
                        {
                            str = r.ReadToEnd();
                        }
                        _tVideoConfig = JsonSerializer.Deserialize<VideoItemConfig>(str);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }

                try
                {
                    if (File.Exists(_sWebConfigPath))
                    {
                        if (!File.Exists(_sWebConfigPath))
                        {
                            return;
                        }
                        string str = "";
                        using (StreamReader r = new StreamReader(_sWebConfigPath))
                        {
                            str = r.ReadToEnd();
                        }
                        _tWebConfig = JsonSerializer.Deserialize<WebEffectItemConfig>(str);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }

                try
                {
                    if (File.Exists(_sLocalPlayListCfgPath))
                    {
                        if (!File.Exists(_sLocalPlayListCfgPath))
                        {
                            return;
                        }
                        string str = "";
                        using (StreamReader r = new StreamReader(_sLocalPlayListCfgPath))
                        {
                            str = r.ReadToEnd();
                        }
                        _tPlayListConfig = JsonSerializer.Deserialize<PlayListConfig>(str);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }

                try
                {
                    if (File.Exists(_tPluginGroupConfigPath))
                    {                        
                        string str = "";
                        using (StreamReader r = new StreamReader(_tPluginGroupConfigPath))
                        {
                            str = r.ReadToEnd();
                        }
                        // Plugin groups load last. An error here is logged and leaves the earlier
                        // loads in place.
                        _tPluginGroupListConfig = JsonSerializer.Deserialize<LocalPluginGroupListConfig>(str);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.Message.ToString());
                }
             
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message.ToString());
            }
      
        }

        /// <summary>
        /// Gives the git design config a fresh empty list and drops whatever list it held.
        /// GetLocalGitDesignList returns that list until a caller fills it.
        /// </summary>
        public void LoadLastGitDesign()
        {   
            _tGitDesginConfig.vDesginList = new List<LocalDesignItem>();
        }

        /// <summary>
        /// 获取本地壁纸链表数据
        /// </summary>
        public List<LocalPackageItem> GetLocalEffectList()
        {
            // Each getter calls Init first, which after construction only checks _bInit. The
            // returned list is the cached one, not a copy, so adding or removing items changes
            // what a later save or getter sees.
            Init();
            return _tlocalEffectConfig.vEffectList;
        }

        public List<LocalDesignItem> GetLocalDesignList()
        {
            Init();
            return _tDesginConfig.vDesginList;
        }

        public List<LocalDesignItem> GetLocalGitDesignList()
        {
            Init();
            return _tGitDesginConfig.vDesginList;
        }

        public List<LocalPluginItem> GetLocalPluginList()
        {
            Init();
            return _tPluginListConfig.vPluginList;
        }

        public List<LocalPluginGroupItem> GetLocalPluginGroupList()
        {
            Init();
            return _tPluginGroupListConfig.vPluginGroupList;
        }
        /// <summary>
        /// 获取显示器效果数据
        /// </summary>
        public List<MonitorEffectInfo> GetMonitorEffectList()
        {
            // Monitor effects are kept as a list in MainSetting. SaveConfig rebuilds that list
            // from the values of MainVM's dictionary.
            Init();
            return _tMainSetting.vDictInfo;
        }

        /// <summary>
        /// GetVideoList
        /// </summary>
        public List<LocalVideoBase> GetVideoList()
        {
            Init();
            return _tVideoConfig.vVideoList;
        }

        public List<LocalWebItem> GetWebEffectList()
        {
            Init();
            return _tWebConfig.vWebList;
        }

        public int GetExitStyle()
        {
            Init();
            // These getters return values that SaveConfig last copied from MainVM, or that Init
            // loaded from config.json.
            return _tMainSetting.iExitStyle;
        }

        public bool IsShowTransTaskbar()
        {
            Init();
            return _tMainSetting.bShowTransTaskbar;
        }

        public bool IsShowDownTab()
        {
            Init();
            return _tMainSetting.bShowDownTab;
        }

        public int GetPlayVideoType()
        {
            Init();
            // Integers such as iPlayVideoType are returned as stored, with no range check here.
            return _tMainSetting.iPlayVideoType;
        }

        public int GetPluginIndepType()
        {
            Init();
            return _tMainSetting.iPluginIndepType;
        }

        public string GetTeamFolder()
        {
            Init();
            return _tMainSetting.sTempFolder;
        }

         public int GetImgLibSelIndex()
         {
             Init();
            return _tMainSetting.iImgLibSelIndex;
         }

        public bool IsUseSellAddVideo()
        {
            Init();
            return _tMainSetting.bUseSellAddVideo;
        }

        public TaskbarInfo GetTaskBarTrans()
        {
            Init();
            // Returns the TaskbarInfo object that SaveConfig last built, or the one loaded from
            // config.json.
            return _tMainSetting.taskbarInfo;
        }

        /// <summary>
        /// A null or an empty sBackgroundPath both give "", so callers never receive null.
        /// </summary>
        public string GetBackgroundPath()
        {
            Init();
            if (string.IsNullOrEmpty(_tMainSetting.sBackgroundPath))
                return "";
            return _tMainSetting.sBackgroundPath;
        }

        /// <summary>
        /// The background animation getters read values from backgroundcfg_v1.json, a separate file
        /// from config.json.
        /// </summary>
        public bool IsUseBackgroundAnimation()
        {
            Init();
            return _tBackgroundConfig.bUseBgAnimation;
        }
        public bool GetEffWarpFlag()
        {
            Init();
            return _tBackgroundConfig.effWarpFlag;
        }

        public int GetEffRefracton()
        {
            Init();
            return _tBackgroundConfig.effRefracton;
        }

        public int GetEffOrg()
        {
            Init();
            return _tBackgroundConfig.effOrg;
        }

        public int GetEffHue()
        {
            Init();
            return _tBackgroundConfig.effHue;
        }

        public int GetEffSat()
        {
            Init();
            return _tBackgroundConfig.effSat;
        }

        public int GetEffLum()
        {
            Init();
            return _tBackgroundConfig.effLum;
        }


        /// <summary>
        /// Returns the collection loaded from the LocalPlayList file at startup, or the one most
        /// recently passed to SavePlayList.
        /// </summary>
        public ObservableCollection<LocalPlayListItem> GetPlayList()
        {
            Init();
            return _tPlayListConfig.vPlayList;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void SaveEffectInfo(ObservableCollection<LocalPackageItem> vList)
        {
            // Keeps only items whose iResourceType is above zero, stores them as the cached effect
            // list and rewrites effectList_v2.json. For items with types 0, 1 and 3, the file gets
            // the last two. An empty collection returns early and leaves both cache and file
            // unchanged. A null collection throws inside the try and is only traced.
            try
            {
                if (vList.Count==0)
                {
                    return;
                }
                List<LocalPackageItem> vList2 = new List<LocalPackageItem>();

                // The filter copies references into a separate List, so later additions to or
                // removals from vList do not reach the cache. The items themselves are still the
                // same objects.
                foreach (LocalPackageItem item in vList)
                {
                    if (item.iResourceType > 0)
                    {
                        vList2.Add(item);
                    }
                }

                // The cache is replaced before the write, so it holds the filtered list even when
                // writing fails.
                _tlocalEffectConfig.vEffectList = vList2;

                // The Setting folder is created on demand here, since Init never creates it.
                string dir = Path.GetDirectoryName(_sLocalEffectPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // WriteIndented only adds line breaks and spacing. Property names and values are
                // the same as in a compact write.
                var options = new JsonSerializerOptions
                {
                    WriteIndented = true
                };

                var strJson = JsonSerializer.Serialize(_tlocalEffectConfig, options);
                // File.CreateText truncates any existing file, so the file holds exactly the
                // filtered list, not a merge with its earlier contents.
                using (var sw = File.CreateText(_sLocalEffectPath))
                {
                    sw.Write(strJson);
                    sw.Flush();
                }
            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine("[dev] " + ex.Message); }
        }

        /// <summary>
        /// Uses the same filter and write steps as SaveEffectInfo, for plugins: only items with
        /// iResourceType above zero reach pluginList_v1.json.
        /// </summary>
        public void SavePluginInfo(ObservableCollection<LocalPluginItem> vList)
        {
            try
            {
                if (vList.Count == 0)
                {
                    return;
                }
                List<LocalPluginItem> vList2 = new List<LocalPluginItem>();

                foreach (LocalPluginItem item in vList)
                {
                    if (item.iResourceType > 0)
                    {
                        vList2.Add(item);
                    }
                }

                _tPluginListConfig.vPluginList = vList2;

                string dir = Path.GetDirectoryName(_tPluginConfigPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                var options = new JsonSerializerOptions
                {
                    WriteIndented = true
                };

                var strJson = JsonSerializer.Serialize(_tPluginListConfig, options);
                using (var sw = File.CreateText(_tPluginConfigPath))
                {
                    sw.Write(strJson);
                    sw.Flush();
                }
            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine("[dev] " + ex.Message); }
        }

        /// <summary>
        /// Unlike the effect and plugin saves, every design item is kept. The loop only copies the
        /// collection into a new List.
        /// </summary>
        public void SaveDesignInfo(ObservableCollection<LocalDesignItem> vList)
        {
            try
            {
                if (vList.Count == 0)
                {
                    return;
                }
                List<LocalDesignItem> vList2 = new List<LocalDesignItem>();

                foreach (LocalDesignItem item in vList)
                {           
                        vList2.Add(item);                   
                }

                _tDesginConfig.vDesginList = vList2;

                string dir = Path.GetDirectoryName(_sLocalDesginPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                var options = new JsonSerializerOptions
                {
                    WriteIndented = true
                };

                // The whole DesignItemConfig is written, so any other members it holds are saved
                // along with the list.
                var strJson = JsonSerializer.Serialize(_tDesginConfig, options);
                using (var sw = File.CreateText(_sLocalDesginPath))
                {
                    sw.Write(strJson);
                    sw.Flush();
                }
            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine("[dev] " + ex.Message); }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void SaveConfig()
        {
            // Copies current values from MainVM.Instance into the cached MainSetting and writes
            // config.json. It then copies the background animation values into the background
            // config and writes backgroundcfg_v1.json. Both writes share one try. If writing
            // config.json fails, the background values are neither copied nor written, while
            // _tMainSetting already holds the new values.
            try
            {
                // The dictionary's values become the vDictInfo list in enumeration order. The int
                // keys themselves are not stored.
                Dictionary<int, MonitorEffectInfo> vDictMonitorEffect = MainVM.Instance.vDictMonitorEffect;

                // A new TaskbarInfo is built on every save, so any TaskbarInfo fields not set
                // below get the type's defaults rather than the loaded values.
                TaskbarInfo taskinf = new TaskbarInfo();
                taskinf.taskbarColor = MainVM.Instance.taskSelectColor;
                taskinf.bTransTaskbar = MainVM.Instance.bOpenTransTaskbar;
                taskinf.bTaskbarBlur = MainVM.Instance.bUserTaskbarBlur;
                taskinf.bMaximizedStateChanged = MainVM.Instance.bTaskBarMaximizedStateChanged;

                List<MonitorEffectInfo> vList = new List<MonitorEffectInfo>();
                foreach (KeyValuePair<int, MonitorEffectInfo> item in vDictMonitorEffect)
                {
                    vList.Add(item.Value);
                }

                // Each listed setting is overwritten from MainVM on every save. MainSetting
                // members not assigned here keep the values loaded at startup.
                _tMainSetting.vDictInfo = vList;
                _tMainSetting.taskbarInfo = taskinf;
                _tMainSetting.iExitStyle = MainVM.Instance.iExitStyle;
                _tMainSetting.bShowTransTaskbar = MainVM.Instance.bShowTransTaskbar;
                _tMainSetting.bShowDownTab = MainVM.Instance.bShowDownTab;
                _tMainSetting.bAutoSwitchByDownFin = MainVM.Instance.bAutoSwitchByDownFin;
                _tMainSetting.iPlayVideoType = MainVM.Instance.iPlayVideoType;
                _tMainSetting.iPluginIndepType = MainVM.Instance.iPluginIndepType;
                _tMainSetting.sTempFolder = MainVM.Instance.sTempFolder;
                _tMainSetting.sBackgroundPath = MainVM.Instance.sBackgroundPath;
                _tMainSetting.iImgLibSelIndex = MainVM.Instance.iImgLibSelIndex;
                _tMainSetting.bUseSellAddVideo = MainVM.Instance.bUseSellAddVideo;


                // The git sync settings are saved here but have no getter in this class. Callers
                // can reach them through the MainSetting property.
                _tMainSetting.bUserDefaultDesignGit = MainVM.Instance.DesignGitSync.UserDefaultGit;
                _tMainSetting.sGitSyncLocalPath = MainVM.Instance.GitLocalPath;
                _tMainSetting.sDesignGitAdress = MainVM.Instance.DesignGitSync.GitAdress;

                string dir = Path.GetDirectoryName(_sConfigPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                var options = new JsonSerializerOptions
                {
                    WriteIndented = true
                };

                var strJson = JsonSerializer.Serialize(_tMainSetting, options);
                using (var sw = File.CreateText(_sConfigPath))
                {
                    sw.Write(strJson);
                    sw.Flush();
                }

                //BackgroundAnimation
                _tBackgroundConfig.bUseBgAnimation = MainVM.Instance.bUseBgAnimation;
                _tBackgroundConfig.effWarpFlag = MainVM.Instance.effWarpFlag;
                _tBackgroundConfig.effRefracton = MainVM.Instance.effRefracton;
                _tBackgroundConfig.effOrg = MainVM.Instance.effOrg;
                _tBackgroundConfig.effHue = MainVM.Instance.effHue;
                _tBackgroundConfig.effSat = MainVM.Instance.effSat;
                _tBackgroundConfig.effLum = MainVM.Instance.effLum;

                string backgroundDir = Path.GetDirectoryName(_sBackgroundCfgPath);
                if (!Directory.Exists(backgroundDir))
                {
                    Directory.CreateDirectory(backgroundDir);
                }
                var backgroundOptions = new JsonSerializerOptions
                {
                    WriteIndented = true
                };

                var strBackgroundJson = JsonSerializer.Serialize(_tBackgroundConfig, backgroundOptions);
                using (var sw = File.CreateText(_sBackgroundCfgPath))
                {
                    sw.Write(strBackgroundJson);
                    sw.Flush();
                }

            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine("[dev] " + ex.Message); }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void SaveLocalVideoList(ObservableCollection<LocalVideoItem> vList)
        {
            // Keeps only items with a nonzero iId and rewrites videoList.json; for example, ids 0,
            // 5 and 9 save just 5 and 9. Each LocalVideoItem is stored in a List<LocalVideoBase>.
            // An empty collection returns early, so the file keeps its earlier list. Errors go to
            // LogHelper instead of the trace output used by the effect, plugin and design saves.
            try
            {
                if (vList.Count==0)
                {
                    return;
                }                

                List<LocalVideoBase> vList2 = new List<LocalVideoBase>();

                foreach (LocalVideoItem item in vList)
                {
                    if (item.iId != 0)
                    {
                        vList2.Add(item);
                    }
                }

                // Replacing the cached list before the write makes GetVideoList return the
                // filtered list at once, whether or not the write succeeds.
                _tVideoConfig.vVideoList = vList2;

                string dir = Path.GetDirectoryName(_sVideoConfigPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                var options = new JsonSerializerOptions
                {
                    WriteIndented = true                  
                };

                var strJson = JsonSerializer.Serialize(_tVideoConfig, options);
                using (var sw = File.CreateText(_sVideoConfigPath))
                {
                    sw.Write(strJson);
                    sw.Flush();
                }
            }
            catch (Exception ex) {
                LogHelper.LogError(ex.Message.ToString());
            }
        }

        public void SaveLocalWebList(ObservableCollection<LocalWebItem> vList)
        {
            // Uses the same nonzero-iId filter and write steps as SaveLocalVideoList, for
            // webList.json.
            try
            {
                if (vList.Count==0)
                {
                    return;
                }                
                List<LocalWebItem> vList2 = new List<LocalWebItem>();

                foreach (LocalWebItem item in vList)
                {
                    if (item.iId != 0)
                    {
                        vList2.Add(item);
                    }
                }

                _tWebConfig.vWebList = vList2;

                string dir = Path.GetDirectoryName(_sWebConfigPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                var options = new JsonSerializerOptions
                {
                    WriteIndented = true                  
                };
                var strJson = JsonSerializer.Serialize(_tWebConfig,options);
                using (var sw = File.CreateText(_sWebConfigPath))
                {
                    sw.Write(strJson);
                    sw.Flush();
                }
            }
            catch (Exception ex) {
                LogHelper.LogError(ex.Message.ToString());
            }
        }

        public string SavePlayList(string name, ObservableCollection<LocalPlayListItem> vList)
        {
            // Writes the collection as a JSON array to a .pls file named after name and returns
            // the full path. It returns "" for an empty collection or any failure. The cached play
            // list is set to this very collection, not a copy, before the write.
            try
            {
                if (vList.Count==0)
                {
                  return "";
                }                
                _tPlayListConfig.vPlayList = vList;
                // Unlike the other saves, this one writes into _sPlayListDir, not into the Setting
                // folder.
                string dir = _sPlayListDir;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                var options = new JsonSerializerOptions
                {
                    WriteIndented = true
                };
                // The name is used as given. For example, "Work" gives
                // "...\WelmeVan\PlayList\Work.pls".
                string fiileName = dir + name + ".pls";
                var strJson = JsonSerializer.Serialize(vList, options);
               using (var sw = File.CreateText(fiileName))
                {
                    sw.Write(strJson);
                    sw.Flush();
                }
               return fiileName;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message.ToString());
            }
            return "";
        }

        public ObservableCollection<LocalPlayListItem>  LoadPlayList(string path)
        {
            // Reads a .pls file written by SavePlayList and returns a new collection of its items
            // in file order. It does not change the cached play list.
            try
            {
                if (File.Exists(path)) 
                {
                   string str = ""; 
                   using (StreamReader r = new StreamReader(path))
                    {
                        str = r.ReadToEnd(); 
                    }
                    // If the file holds JSON null, Deserialize returns null and the loop below
                    // throws, which the catch turns into a null result.
                    ObservableCollection<LocalPlayListItem> temp = JsonSerializer.Deserialize<ObservableCollection<LocalPlayListItem>>(str);

                     ObservableCollection<LocalPlayListItem> tempDownVideo = new ObservableCollection<LocalPlayListItem>();
                     foreach (LocalPlayListItem item in temp)
                     {
                        //判断本地文件是否还有
                        if (item.Type==3 && File.Exists(item.EffectKey))
                        {
                            tempDownVideo.Add(item);
                        }
                        else
                        {
                            tempDownVideo.Add(item);

                        }
                     }
                   return tempDownVideo;
                }                
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message.ToString());
            }
            // A missing file or any read or parse error gives null rather than an empty
            // collection.
            return null;
        }
    }

}
