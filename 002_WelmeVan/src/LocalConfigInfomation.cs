/*
 * Loads effect plug-in assemblies by reflection and caches them, and defines the bindable item
 * classes and JSON shapes for local designs, background packages, play lists and plug-in groups.
 * EffectPluginMgr.Instance is one lazily created shared manager. Its LoadEffect turns a relative
 * path into a full path under the application base directory and lower-cases it. It then returns
 * the cached EffectPlugItem for that key, or scans the assembly for a type named EffectViewImpl
 * that exposes both CreateView and NotifyEffect. The view-model items pass each property change to
 * the base class Set, and LocalPackageItem works out its package folder and DLL path from its
 * identify key, stored path and resource type.
 */
using ColkFx.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace WelmeVan
{
    /// <summary>
    /// Holds the cache key path and the two MethodInfo objects found on a plug-in's EffectViewImpl
    /// type; nothing in this class invokes them, so callers supply the target and arguments.
    /// </summary>
    public class EffectPlugItem
    {
        /// <summary>
        /// Set by LoadEffect to the lower-cased full path, which is also the item's key in the
        /// manager's cache.
        /// </summary>
        public String pluginPath { get; set; } = "";
        public System.Reflection.MethodInfo notifyMethod { get; set; }

        public System.Reflection.MethodInfo createViewMethod { get; set; }
    }

    public class EffectPluginMgr
    {
        /// <summary>
        /// Returns the cached item for the path or a newly built one. Returns null when the
        /// assembly cannot be loaded or reflected, or has no EffectViewImpl type with both methods.
        /// For example, "Fx\Fire.dll" is not rooted, so it becomes BaseDirectory, a backslash and
        /// "Fx\Fire.dll", all lower-cased, and that string is both the load path and the cache key.
        /// </summary>
        public EffectPlugItem LoadEffect(String pluginPath)
        {
            // Nothing assigns retItem, so reaching the final return always yields null; every
            // success returns from inside the lock.
            EffectPlugItem retItem = null;
            try
            {
                String filePath = "";
                if (System.IO.Path.IsPathRooted(pluginPath))
                {
                    filePath = pluginPath;
                }
                else
                {
                    filePath = String.Format("{0}\\{1}", AppDomain.CurrentDomain.BaseDirectory, pluginPath);
                }
                // Lower-casing makes the cache case-insensitive, so "C:\Fx\A.dll" and
                // "c:\fx\a.dll" share one entry and the assembly is loaded once for both.
                filePath = filePath.ToLower();
                // The dictionary doubles as the lock object, so lookup, load and insert happen as
                // one step per caller and two threads cannot build separate items for the same
                // key; returning inside the block releases the lock.
                lock (vPlugins)
                {
                    if (vPlugins.ContainsKey(filePath) == true)
                        return vPlugins[filePath];

                    // Load and reflection errors are logged here and give null.
                    try
                    {
                        var asm = System.Reflection.Assembly.LoadFrom(filePath);
                        // GetTypes throws ReflectionTypeLoadException if any type in the assembly
                        // fails to load, and that ends the whole search in the inner catch.
                        foreach (var temp in asm.GetTypes())
                        {
                            // Matching uses the simple type name only, so an EffectViewImpl in any
                            // namespace qualifies, and the first one that has both methods wins.
                            if (temp.Name != "EffectViewImpl")
                                continue;
                            // GetMethod throws if the name is overloaded, and the inner catch
                            // logs that and turns it into a null result.
                            var createViewMethod = temp.GetMethod("CreateView");
                            var notifyMethod = temp.GetMethod("NotifyEffect");

                            // A matching type missing either method is skipped and the scan goes
                            // on. If no type qualifies, nothing is cached, so a later call for the
                            // same path loads and scans again.
                            if (createViewMethod != null && notifyMethod != null)
                            {
                                var item = new EffectPlugItem();
                                item.pluginPath = filePath;
                                item.notifyMethod = notifyMethod;
                                item.createViewMethod = createViewMethod;
                                // The item is stored before returning, so later calls take the
                                // cache-hit branch and never reload the assembly.
                                vPlugins[filePath] = item;
                                return vPlugins[filePath];
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        RenvaNia.LogHelper.LogError("load plugin exception message:" + ex.Message);
                    }
                }

            }
            catch (Exception ex)
            {
                // Covers failures while building the path, which happens before the lock and the
                // inner try are entered.
                RenvaNia.LogHelper.LogError("load plugin exception message:" + ex.Message);
            }

            return retItem;
        }

        /// <summary>
        /// The parameterless Lazy constructor is thread-safe and creates one manager on first
        /// access to Instance. All callers going through Instance share one cache.
        /// </summary>
        static Lazy<EffectPluginMgr> lzInatance = new Lazy<EffectPluginMgr>();

        public static EffectPluginMgr Instance { get { return lzInatance.Value; } }

        /// <summary>
        /// Cache keyed by lower-cased full path and also used as the lock; nothing in this class
        /// removes entries.
        /// </summary>
        Dictionary<String, EffectPlugItem> vPlugins = new Dictionary<string, EffectPlugItem>();
    }


    #region  DesignConfig
    /// <summary>
    /// Flat serializable description of a design with empty-string defaults; its iEnergyLevel
    /// default of 3 matches LocalDesignItem's field default.
    /// </summary>
    class EffectDesignJson
    {
        public String author { get; set; } = "";
        public String email { get; set; } = "";
        public String sName { get; set; } = "";

        public String sDesc { get; set; } = "";
        public String sEffectName { get; set; } = "";
        public String sConfigFile { get; set; } = "";
        public String sThumbFile { get; set; } = "";

        public String sEffectExPath { get; set; } = "";

        public int iEffectType { get; set; }
        public long lCreatTime { get; set; }

        public String sDesignRatio { get; set; } = "";

        public int iEnergyLevel { get; set; } = 3;
        public String sGroup { get; set; } = "";

        public bool bSavePlugin { get; set; } = false;
    }


    /// <summary>
    /// 设计内容存档
    /// </summary>
    public class DesignItemConfig
    {
        /// <summary>
        /// Not initialized, so it stays null until assigned or filled by deserialization; readers
        /// must handle null.
        /// </summary>
        public List<LocalDesignItem> vDesginList { get; set; }
    }


    /// <summary>
    /// Bindable record of one saved design. Every setter passes its backing field by ref, together
    /// with the property's own name, to the base class Set.
    /// </summary>
    public class LocalDesignItem : ViewModelBase
    {
        private long _iId = 0;
        private String _designPath = "";
        private String _author = "匿名";
        private String _authorEmail = "email";
        private String _sName = "设计";
        private String _sDesc = "这是个描述";
        private String _sConfigPath = "";
        private String _sEffectName = "";
        /// <summary>
        /// Default module file name; note that LocalPackageItem's counterpart default is the
        /// all-lower-case "effectmodule.dll".
        /// </summary>
        private String _sModelParh = "EffectModule.dll";
        private long _lCreateTime = 0;
        private String _sThumbFile = "";

        private String _sDesignRatio = "";

        private bool _bSavePlugin = false;

        private String _sGroup = "";
        /// <summary>
        /// Defaults to 3, like EffectDesignJson.iEnergyLevel, so a design created in code and one
        /// read from JSON without this field agree.
        /// </summary>
        private int _iEnergyLevel = 3;


        public long iId
        {
            get
            {
                return _iId;
            }
            set
            {
                // nameof keeps the name passed to Set in step with the property if it is renamed,
                // and every property in these item classes uses the same pattern.
                Set(nameof(iId), ref _iId, value);
            }
        }

        public String designPath
        {
            get
            {
                return _designPath;
            }
            set
            {
                Set(nameof(designPath), ref _designPath, value);
            }

        }
        public String author
        {
            get
            {
                return _author;
            }
            set
            {
                Set(nameof(author), ref _author, value);
            }

        }
        public String authorEmail
        {
            get
            {
                return _authorEmail;
            }

            set
            {
                Set(nameof(authorEmail), ref _authorEmail, value);
            }
        }
        public String sName
        {
            get
            {
                return _sName;
            }
            set
            {
                Set(nameof(sName), ref _sName, value);
            }

        }

        public String sDesc
        {
            get
            {
                return _sDesc;
            }
            set
            {
                Set(nameof(sDesc), ref _sDesc, value);
            }

        }

        public String sConfigPath
        {
            get
            {
                return _sConfigPath;
            }
            set
            {
                Set(nameof(sConfigPath), ref _sConfigPath, value);
            }

        }

        public String sEffectName
        {
            get
            {
                return _sEffectName;
            }

            set
            {
                Set(nameof(sEffectName), ref _sEffectName, value);
            }

        }

        public String sModelParh
        {
            get
            {
                return _sModelParh;
            }
            set
            {
                Set(nameof(sModelParh), ref _sModelParh, value);
            }

        }

        public long lCreateTime
        {
            get
            {
                return _lCreateTime;
            }
            set
            {
                Set(nameof(lCreateTime), ref _lCreateTime, value);
            }

        }

        public String sThumbFile
        {
            get
            {
                return _sThumbFile;
            }
            set
            {
                Set(nameof(sThumbFile), ref _sThumbFile, value);
            }

        }

        public String sDesignRatio
        {
            get
            {
                return _sDesignRatio;
            }
            set
            {
                Set(nameof(sDesignRatio), ref _sDesignRatio, value);
            }

        }

        public bool bSavePlugin
        {
            get
            {
                return _bSavePlugin;
            }
            set
            {
                Set(nameof(bSavePlugin), ref _bSavePlugin, value);
            }

        }

        public String sGroup
        {
            get
            {
                return _sGroup;
            }

            set
            {
                Set(nameof(sGroup), ref _sGroup, value);
            }

        }

        public int iEnergyLevel
        {
            get
            {
                return _iEnergyLevel;
            }

            set
            {
                Set(nameof(iEnergyLevel), ref _iEnergyLevel, value);
            }

        }


    }


    #endregion

    #region BackGroundConifg
    /// <summary>
    /// 背景内容存档
    /// </summary>
    public class LocalEffectListConfig
    {
        /// <summary>
        /// Null until assigned or deserialized, like the other list wrappers in this file.
        /// </summary>
        public List<LocalPackageItem> vEffectList { get; set; }
    }

    /// <summary>
    /// Serializable package description; iOverheadLevel defaults to 1 here while LocalPackageItem's
    /// backing field starts at 0.
    /// </summary>
    public class LocalPackageJson
    {

        public String sIdentifyKey { get; set; } = "";

        public String sName { get; set; } = "";
        public String sDesc { get; set; } = "";
        public String sThumbPicName { get; set; } = "";

        public int iOverheadLevel { get; set; } = 1;

        public String sModelName { get; set; } = "";
        public String sGroup { get; set; } = "";
    }

    /// <summary>
    /// Bindable record of one background package; GetPackagePath and GetPackageDllPath derive its
    /// folder and module path from the fields below.
    /// </summary>
    public class LocalPackageItem : ViewModelBase
    {
        private long _iId;

        /// <summary>
        /// Compared with Models.Constants.PluginSourceEnum values to choose the base folder and to
        /// decide whether a DLL path exists.
        /// </summary>
        private int _iResourceType;
        /// <summary>
        /// Held separately from sThumbPicPath; nothing in this class loads the image from that
        /// path.
        /// </summary>
        private BitmapImage _imgThumbPic;
        private int _iOverheadLevel;

        public long iId
        {
            get
            {
                return _iId;
            }
            set
            {
                Set(nameof(iId), ref _iId, value);
            }

        }
        public int iResourceType
        {
            get
            {
                return _iResourceType;
            }
            set
            {
                Set(nameof(iResourceType), ref _iResourceType, value);
            }
        }

        #region define  package json field
        /// <summary>
        /// An empty key makes GetPackagePath return a bare base folder and ignore sPackagePath.
        /// </summary>
        private String _sIdentifyKey = "";

        public String sIdentifyKey
        {
            get
            {
                return _sIdentifyKey;
            }
            set
            {
                Set(nameof(sIdentifyKey), ref _sIdentifyKey, value);
            }
        }

        private String _sName = "默认背景";
        public String sName
        {
            get
            {
                return _sName;
            }
            set
            {
                Set(nameof(sName), ref _sName, value);
            }
        }

        private String _sDesc = "这是个描述";
        public String sDesc
        {
            get
            {
                return _sDesc;
            }
            set
            {
                Set(nameof(sDesc), ref _sDesc, value);
            }
        }

        public BitmapImage imgThumbPic
        {
            get
            {
                return _imgThumbPic;
            }
            set
            {
                Set(nameof(imgThumbPic), ref _imgThumbPic, value);
            }


        }

        private String _sThumbPicPath = "";
        public String sThumbPicPath
        {
            get
            {
                return _sThumbPicPath;
            }
            set
            {
                Set(nameof(sThumbPicPath), ref _sThumbPicPath, value);
            }
        }

        
        public int iOverheadLevel
        {
            get
            {
                return _iOverheadLevel;
            }
            set
            {
                Set(nameof(iOverheadLevel), ref _iOverheadLevel, value);
            }
        }

        private String _sPackagePath = "";
        public String sPackagePath
        {
            get
            {
                return _sPackagePath;
            }

            set
            {
                Set(nameof(sPackagePath), ref _sPackagePath, value);
            }
        }

        /// <summary>
        /// Appended after a backslash to the package folder by GetPackageDllPath.
        /// </summary>
        private String _sModelName = "effectmodule.dll";
        public String sModelName
        {
            get
            {
                return _sModelName;
            }
            set
            {
                Set(nameof(sModelName), ref _sModelName, value);
            }
        }
        private int _iMenuType = 1;
        public int iMenuType
        {
            get
            {
                return _iMenuType;
            }
            set
            {
                Set(nameof(iMenuType), ref _iMenuType, value);
            }
        }

        private String _sGroup = "UnKnow(未分类)";
        public String sGroup
        {
            get
            {
                return _sGroup;
            }
            set
            {
                Set(nameof(sGroup), ref _sGroup, value);
            }
        }

        #endregion

        /// <summary>
        /// Returns the package folder. With an empty sIdentifyKey it returns the application base
        /// directory for Default resources and MainVM.Instance.sEffectPath for any other type.
        /// Otherwise a drive-qualified sPackagePath is returned as it is, and a relative one is
        /// joined under the same base folder. For example, key "abc", type Default and sPackagePath
        /// "bg\sea" give BaseDirectory + "\bg\sea".
        /// </summary>
        public String GetPackagePath()
        {
            if (String.IsNullOrEmpty(sIdentifyKey) == true)
            {
                if (iResourceType == (int)Models.Constants.PluginSourceEnum.Default)
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }

                return MainVM.Instance.sEffectPath;
            }
            // Only a path containing ":\", such as "D:\pkgs\sea", is treated as absolute here; any
            // other form is joined under a base folder.
            if (sPackagePath.IndexOf(":\\") != -1)
            {
                return sPackagePath;
            }

            if (iResourceType == (int)Models.Constants.PluginSourceEnum.Default)
            {
                return AppDomain.CurrentDomain.BaseDirectory + "\\" + sPackagePath;
            }

            return MainVM.Instance.sEffectPath + "\\" + sPackagePath;
        }

        /// <summary>
        /// Only Default and EffectWallpaper resources get a module path, e.g. folder "D:\pkgs\sea"
        /// and sModelName "effectmodule.dll" give "D:\pkgs\sea\effectmodule.dll". Every other type
        /// yields an empty string, so callers should test for that before loading.
        /// </summary>
        public String GetPackageDllPath()
        {
            if (iResourceType == (int)Models.Constants.PluginSourceEnum.Default || iResourceType == (int)Models.Constants.PluginSourceEnum.EffectWallpaper)
            {
                return GetPackagePath() + "\\" + sModelName;
            }

            return "";
        }

    }

    #endregion

    #region online playListConfig

    /// <summary>
    /// Uses ObservableCollection so bound list views see entries being added and removed; null
    /// until assigned.
    /// </summary>
    public class PlayListConfig
    {
        public System.Collections.ObjectModel.ObservableCollection<LocalPlayListItem> vPlayList { get; set; }
    }

    /// <summary>
    /// Bindable entry of a play list; every property has an empty or zero default and goes through
    /// Set.
    /// </summary>
    public class LocalPlayListItem : ViewModelBase
    {
        private int _index = 0;
        private int _Type = 0;
        private String _EffectKey = "";
        private String _Name = "";
        private String _Desc = "";
        private String _sIdentifyKey = "";

        private String _EffectName = "";
        private String _EffectPath = "";
        private String _Command = "";
        private String _CommandEx = "";
        private String _ThumbnailPath = "";

        public int index
        {
            get
            {
                return _index;
            }
            set
            {
                Set(nameof(index), ref _index, value);
            }
        }

        public int Type
        {
            get
            {
                return _Type;
            }
            set
            {
                Set(nameof(Type), ref _Type, value);
            }
        }

        public String EffectKey
        {
            get
            {
                return _EffectKey;
            }
            set
            {
                Set(nameof(EffectKey), ref _EffectKey, value);
            }
        }


        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                Set(nameof(Name), ref _Name, value);
            }
        }

        public String Desc
        {
            get
            {
                return _Desc;
            }
            set
            {
                Set(nameof(Desc), ref _Desc, value);
            }
        }

        public String sIdentifyKey
        {
            get
            {
                return _sIdentifyKey;
            }
            set
            {
                Set(nameof(sIdentifyKey), ref _sIdentifyKey, value);
            }
        }

        public String EffectName
        {
            get
            {
                return _EffectName;
            }
            set
            {
                Set(nameof(EffectName), ref _EffectName, value);
            }
        }

        public String EffectPath
        {
            get
            {
                return _EffectPath;
            }
            set
            {
                Set(nameof(EffectPath), ref _EffectPath, value);
            }
        }

        public String Command
        {
            get
            {
                return _Command;
            }
            set
            {
                Set(nameof(Command), ref _Command, value);
            }
        }


        public String CommandEx
        {
            get
            {
                return _CommandEx;
            }
            set
            {
                Set(nameof(CommandEx), ref _CommandEx, value);
            }
        }


        public String ThumbnailPath
        {
            get
            {
                return _ThumbnailPath;
            }
            set
            {
                Set(nameof(ThumbnailPath), ref _ThumbnailPath, value);
            }
        }


    }

    /// <summary>
    /// Bindable pair of a play list's display name and its file path.
    /// </summary>
    public class PlayListFile : ViewModelBase
    {
        String _Name = "";


        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                Set(nameof(Name), ref _Name, value);
            }
        }

        String _FilePath = "";

        public String FilePath
        {
            get
            {
                return _FilePath;
            }
            set
            {
                Set(nameof(FilePath), ref _FilePath, value);
            }
        }



    }
    #endregion


    #region  插件配置
    /// <summary>
    /// Wrapper list of plug-in groups; null until assigned or deserialized.
    /// </summary>
    public class LocalPluginGroupListConfig
    {
        public List<LocalPluginGroupItem> vPluginGroupList { get; set; }
    }

    /// <summary>
    /// Bindable plug-in group record with id, name, two paths and a creation time.
    /// </summary>
    public class LocalPluginGroupItem : ViewModelBase
    {
        private long _iId = 0;

        private String _sName = "";

        private String _sFullPath = "";

        private String _sPluginPath = "";
        public long iId
        {
            get
            {
                return _iId;
            }
            set
            {
                Set(nameof(iId), ref _iId, value);
            }
        }

        public String sName
        {
            get
            {
                return _sName;
            }
            set
            {
                Set(nameof(sName), ref _sName, value);
            }

        }
        public String sFullPath
        {
            get
            {
                return _sFullPath;
            }
            set
            {
                Set(nameof(sFullPath), ref _sFullPath, value);
            }

        }


        public String sPluginPath
        {
            get
            {
                return _sPluginPath;
            }
            set
            {
                Set(nameof(sPluginPath), ref _sPluginPath, value);
            }

        }

        /// <summary>
        /// A DateTime rather than the long times used by the other items; it is DateTime.MinValue
        /// until set.
        /// </summary>
        private DateTime _CreateTime;

        public DateTime CreateTime
        {
            get { return _CreateTime; }
            set { Set(nameof(CreateTime), ref _CreateTime, value); }
        }

    }
    #endregion


    #region  插件本地包

    public class LocalPluginListConfig
    {
        public List<LocalPluginItem> vPluginList { get; set; }
    }

    /// <summary>
    /// Same fields and defaults as LocalPackageJson, with iOverheadLevel starting at 1.
    /// </summary>
    public class LocalPluginJson
    {

        public String sIdentifyKey { get; set; } = "";

        public String sName { get; set; } = "";
        public String sDesc { get; set; } = "";
        public String sThumbPicName { get; set; } = "";

        public int iOverheadLevel { get; set; } = 1;

        public String sModelName { get; set; } = "";
        public String sGroup { get; set; } = "";
         
    }

    #endregion
}
