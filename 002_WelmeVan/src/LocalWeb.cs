/*
 * Models the metadata of a packaged web effect and the local bookkeeping kept for each installed
 * one. WebEffectInfo carries the descriptive and launch fields. LocalWebItem extends it with a
 * local id and the paths of the unpacked package, its json and its config file, and
 * WebEffectItemConfig wraps a list of those items. Each setter hands its property name, backing
 * field and new value to the base class's Set, and every string field starts empty rather than
 * null.
 */
using ColkFx.UI;
using System;
using System.Collections.Generic;

namespace WelmeVan
{
    public class WebEffectItemConfig
    {
        /// <summary>
        /// With no initializer, the list is null until assigned, so callers must check it before
        /// iterating.
        /// </summary>
        public List<LocalWebItem> vWebList { get; set; }
    }

    /// <summary>
    /// .colkff 后缀文件内的effect.json 文件格式
    /// </summary>
    public class WebEffectInfo : ViewModelBase
    {
        /// <summary>
        /// 应用程序版本
        /// </summary>
        private string _AppVersion = "";

        public string AppVersion
        {
            set
            {
                Set("AppVersion", ref _AppVersion, value);
            }
            get
            {
                return _AppVersion;
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        private string _Title = "";

        public string Title
        {
            set
            {
                Set("Title", ref _Title, value);
            }
            get
            {
                return _Title;
            }
        }
        /// <summary>
        /// 缩略图
        /// <para>本地指的是包内相对路径 网络指的是完整的http路径</para>
        /// </summary>
        private string _Thumbnail = "";

        /// <summary>
        /// Nothing here checks Thumbnail or Preview against Type. A reader must consult Type to
        /// decide whether to join the value to the package path or fetch it over http.
        /// </summary>
        public string Thumbnail
        {
            set
            {
                Set("Thumbnail", ref _Thumbnail, value);
            }
            get
            {
                return _Thumbnail;
            }
        }

        /// <summary>
        /// 预览路径
        /// <para>本地指的是包内相对路径 网络指的是完整的http路径</para>
        /// </summary>
        private string _Preview = "";

        public string Preview
        {
            set
            {
                Set("Preview", ref _Preview, value);
            }
            get
            {
                return _Preview;
            }
        }
       

        /// <summary>
        /// 描述
        /// </summary>
        private string _Desc="";

        public string Desc
        {
            set
            {
                Set("Desc", ref _Desc, value);
            }
            get
            {
                return _Desc;
            }
        }
       
        /// <summary>
        /// 作者
        /// </summary>
        private string _Author = "";

        public string Author
        {
            set
            {
                Set("Author", ref _Author, value);
            }
            get
            {
                return _Author;
            }
        }
      
        /// <summary>
        /// 许可证
        /// </summary>
        private string _License = "";

        public string License
        {
            set
            {
                Set("License", ref _License, value);
            }
            get
            {
                return _License;
            }
        }
       
        /// <summary>
        /// 联系方式
        /// </summary>
        private string _Contact = "";

        public string Contact
        {
            set
            {
                Set("Contact", ref _Contact, value);
            }
            get
            {
                return _Contact;
            }
        }
       
        /// <summary>
        /// 资源类型  0 本地目录 1 网络
        /// </summary>
        private int _Type;

        /// <summary>
        /// This is a plain int with no range check, so values other than 0 and 1 are stored as
        /// given; it defaults to 0.
        /// </summary>
        public int Type
        {
            set
            {
                Set("Type", ref _Type, value);
            }
            get
            {
                return _Type;
            }
        }
       
        /// <summary>
        /// 相对文件名
        /// </summary>
        private string _FileName="";

        /// <summary>
        /// IsAbsolutePath is a separate flag stored beside this value, and no code here checks the
        /// string against it.
        /// </summary>
        public string FileName
        {
            set
            {
                Set("FileName", ref _FileName, value);
            }
            get
            {
                return _FileName;
            }
        }
       
        /// <summary>
        /// 传递的参数
        /// </summary>
        private string _Arguments = "";

        /// <summary>
        /// The arguments are kept as one string, and nothing here splits or quotes them.
        /// </summary>
        public string Arguments
        {
            set
            {
                Set("Arguments", ref _Arguments, value);
            }
            get
            {
                return _Arguments;
            }
        }
        /// <summary>
        /// 是否绝对路径
        /// </summary>
        private bool _IsAbsolutePath = false;
        public bool IsAbsolutePath
        {
            set
            {
                Set("IsAbsolutePath", ref _IsAbsolutePath, value);
            }
            get
            {
                return _IsAbsolutePath;
            }
        }
        /// <summary>
        /// 外部配置文件名
        /// </summary>
        private string _ConfigFileName = "";
        /// <summary>
        /// ConfigFileName and ConfigFunction are stored independently, so either may be empty while
        /// the other is set.
        /// </summary>
        public string ConfigFileName
        {
            set
            {
                Set("ConfigFileName", ref _ConfigFileName, value);
            }
            get
            {
                return _ConfigFileName;
            }
        }
        /// <summary>
        /// 外部配置方法
        /// </summary>
        private string _ConfigFunction = "";
        public string ConfigFunction
        {
            set
            {
                Set("ConfigFunction", ref _ConfigFunction, value);
            }
            get
            {
                return _ConfigFunction;
            }
        }

    }

    /// <summary>
    /// Web云小部件 本地配置
    /// </summary>
    public class LocalWebItem : WebEffectInfo
    {
        /// <summary>
        /// The local id is an int here, unlike the long ids of LocalPluginItem and
        /// LocalWallpaperItem and the uint of LocalVideoBase.
        /// </summary>
        private int _iId;
        /// <summary>
        /// 本地ID
        /// </summary>
        public int iId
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
        /// 缩略图相对路径（临时字段）
        /// </summary>
        private string _ThumbnailPath = "";
        /// <summary>
        /// This is a second thumbnail field beside the inherited Thumbnail; the two are set
        /// separately and neither is derived from the other.
        /// </summary>
        public string ThumbnailPath
        {
            set
            {
                Set("ThumbnailPath", ref _ThumbnailPath, value);
            }
            get
            {
                return _ThumbnailPath;
            }
        }
        /// <summary>
        /// 包解压后的路径
        /// </summary>
        private string _EffectPath = "";
        /// <summary>
        /// This is a per-item instance property, distinct from LocalPluginItem's static
        /// EffectPath(), which reads the shared MainVM setting. Assigning it does not update
        /// EffectJsonPath or EffectConfigPath, which must each be set on their own.
        /// </summary>
        public string EffectPath
        {
            set
            {
                Set("EffectPath", ref _EffectPath, value);
            }
            get
            {
                return _EffectPath;
            }
        }
        /// <summary>
        /// 包json文件的路径
        /// </summary>
        private string _EffectJsonPath = "";
        public string EffectJsonPath
        {
            set
            {
                Set("EffectJsonPath", ref _EffectJsonPath, value);
            }
            get
            {
                return _EffectJsonPath;
            }
        }
        /// <summary>
        /// 包config文件的路径
        /// </summary>
        private string _EffectConfigPath = "";
        public string EffectConfigPath
        {
            set
            {
                Set("EffectConfigPath", ref _EffectConfigPath, value);
            }
            get
            {
                return _EffectConfigPath;
            }
        }
    }
}
