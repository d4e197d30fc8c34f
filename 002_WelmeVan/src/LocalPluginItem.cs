/*
 * Holds one locally installed plugin as a bindable record and works out where its package
 * directory and module DLL sit on disk. Each property setter passes its own name, its backing
 * field and the new value to the base class's Set, so bindings see the change under that name.
 * GetPackagePath picks a root from the resource type: the application base directory for the
 * Default source, or otherwise the shared effect path read from MainVM. It then joins sPackagePath
 * to that root unless the path is already absolute. GetPackageDllPath appends sModelName to that
 * result.
 */
using ColkFx.UI;
using System;

namespace WelmeVan
{
    /// <summary>
    /// 本地插件项
    /// </summary>
    public class LocalPluginItem : ViewModelBase
    {/// <summary>
    /// 本地ID
    /// </summary>
        private long _iId;
        /// <summary>
        /// Holds a PluginSourceEnum value as an int, and both path methods compare it against enum
        /// members cast to int. A number outside those members takes the effect-path root in
        /// GetPackagePath and gets an empty DLL path.
        /// </summary>
        private int _iResourceType;
        public long iId
        {
            set
            {
                Set("iId", ref _iId, value);
            }
            get
            {
                return _iId;
            }
        }

        /// <summary>
        /// 资源类型
        /// </summary>
        public int iResourceType
        {
            set
            {
                Set("iResourceType", ref _iResourceType, value);
            }
            get
            {
                return _iResourceType;
            }
        }
        /// <summary>
        /// 资源标识
        /// </summary>
        private string _sIdentifyKey = "";
        public string sIdentifyKey
        {
            set
            {
                Set("sIdentifyKey", ref _sIdentifyKey, value);
            }
            get
            {
                return _sIdentifyKey;
            }
        }
        /// <summary>
        /// 显示名称
        /// </summary>
        private string _sName = "默认背景";
        /// <summary>
        /// Placeholder display text stays until a real name is assigned; sDesc and sGroup below
        /// start with the same kind of default.
        /// </summary>
        public string sName
        {
            set
            {
                Set("sName", ref _sName, value);
            }
            get
            {
                return _sName;
            }
        }
        /// <summary>
        /// 显示描述
        /// </summary>
        private string _sDesc = "这是个描述";

        public string sDesc
        {
            set
            {
                Set("sDesc", ref _sDesc, value);
            }
            get
            {
                return _sDesc;
            }
        }
        /// <summary>
        /// 显示分组
        /// </summary>
        private string _sGroup = "Infos(信息)";

        public string sGroup
        {
            set
            {
                Set("sGroup", ref _sGroup, value);
            }
            get
            {
                return _sGroup;
            }
        }
        /// <summary>
        /// 截图路径(包含文件名)
        /// </summary>
        private string _sThumbPicPath = "";

        public string sThumbPicPath
        {
            set
            {
                Set("sThumbPicPath", ref _sThumbPicPath, value);
            }
            get
            {
                return _sThumbPicPath;
            }
        }
        private int _iOverheadLevel;
        /// <summary>
        /// 开销级别
        /// </summary>
        public int iOverheadLevel
        {
            set
            {
                Set("iOverheadLevel", ref _iOverheadLevel, value);
            }
            get
            {
                return _iOverheadLevel;
            }
        }
        /// <summary>
        /// 包路径
        /// </summary>
        private string _sPackagePath = "";
        public string sPackagePath
        {
            set
            {
                Set("sPackagePath", ref _sPackagePath, value);
            }
            get
            {
                return _sPackagePath;
            }
        }

        /// <summary>
        /// 模块名称
        /// </summary>
        private string _sModelName = "effectmodule.dll";
        /// <summary>
        /// This default file name is joined onto the package directory by GetPackageDllPath, so
        /// changing it changes only the last path segment.
        /// </summary>
        public string sModelName
        {
            set
            {
                Set("sModelName", ref _sModelName, value);
            }
            get
            {
                return _sModelName;
            }
        }
        /// <summary>
        /// 是否开启
        /// </summary>
        private bool _bPowerOn = false;

        public bool bPowerOn
        {
            set
            {
                Set("bPowerOn", ref _bPowerOn, value);
            }
            get
            {
                return _bPowerOn;
            }
        }
        /// <summary>
        /// 获取包的路径
        /// </summary>
        public string GetPackagePath()
        {
            // With no identify key, sPackagePath is ignored and the bare root is returned; for
            // example, a Default item yields AppDomain.CurrentDomain.BaseDirectory itself.
            if (string.IsNullOrEmpty(sIdentifyKey))
            {
                if (this.iResourceType == (int)Models.Constants.PluginSourceEnum.Default)
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                return EffectPath();
            }
            // Only a colon followed by a backslash marks a path as absolute. "D:\packs\a" is
            // returned unchanged, while any other form is treated as relative and joined to a root
            // below.
            if (sPackagePath.IndexOf(":\\") != -1)//绝对路径
            {
                return sPackagePath;
            }
            // For the relative case, key "k", sPackagePath "skins\blue" and a Default type give
            // BaseDirectory + "\" + "skins\blue"; any other type uses the effect path as the root
            // instead.
            if (this.iResourceType == (int)Models.Constants.PluginSourceEnum.Default)
            {
                return AppDomain.CurrentDomain.BaseDirectory + "\\" + sPackagePath;
            }
            return EffectPath() + "\\" + sPackagePath;
        }
        // MainVM's type holds WPF types; reading it here keeps GetPackagePath usable where WPF
        // cannot load (the tests).
        static string EffectPath() => MainVM.Instance.sEffectPath;
        /// <summary>
        /// 获取dll文件路径
        /// </summary>
        public string GetPackageDllPath()
        {
            // Only Default and EffectWallpaper sources get a DLL path. With the default sModelName
            // and a Default item whose key is empty, the result is BaseDirectory +
            // "\effectmodule.dll". Every other type returns an empty string rather than null.
            if (this.iResourceType == (int)Models.Constants.PluginSourceEnum.Default || this.iResourceType == (int)Models.Constants.PluginSourceEnum.EffectWallpaper)
            {
                return GetPackagePath() + "\\" + sModelName;
            }
            return "";
        }
    }
}
