/*
 * Describes one local wallpaper file as a bindable record with an id, a name, file and thumbnail
 * paths, a category text, a reserved size and a creation time. Each setter passes its property
 * name, backing field and new value to the base class's Set.
 */
using ColkFx.UI;
using System;

namespace WelmeVan
{
    /// <summary>
    /// 本地壁纸项
    /// </summary>
    public class LocalWallpaperItem : ViewModelBase
    {/// <summary>
        /// 本地ID
        /// </summary>
        private long _iId;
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
        /// 本地调用的文件名称
        /// </summary>
        private string _sName = "";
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
        /// 本地文件路径
        /// </summary>
        private string _sPath = "";

        /// <summary>
        /// sPath and sThumbPath are set independently, and nothing here derives the thumbnail
        /// location from the file path.
        /// </summary>
        public string sPath
        {
            set
            {
                Set("sPath", ref _sPath, value);
            }
            get
            {
                return _sPath;
            }
        }

        /// <summary>
        /// 缩略图路径
        /// </summary>
        private string _sThumbPath = "";

        public string sThumbPath
        {
            set
            {
                Set("sThumbPath", ref _sThumbPath, value);
            }
            get
            {
                return _sThumbPath;
            }
        }
        /// <summary>
        /// 信息（暂用作分类）
        /// </summary>
        private string _sInfo = "";

        public string sInfo
        {
            set
            {
                Set("sInfo", ref _sInfo, value);
            }
            get
            {
                return _sInfo;
            }
        }
        /// <summary>
        /// 宽度预留
        /// </summary>
        private uint _iWidth = 1920;

        /// <summary>
        /// Both dimensions are unsigned and preset to 1920 by 1080 together with iHeight, so the
        /// size reads as that frame until something assigns real values.
        /// </summary>
        public uint iWidth
        {
            set
            {
                Set("iWidth", ref _iWidth, value);
            }
            get
            {
                return _iWidth;
            }
        }
        /// <summary>
        /// 高度预留
        /// </summary>
        private uint _iHeight = 1080;

        public uint iHeight
        {
            set
            {
                Set("iHeight", ref _iHeight, value);
            }
            get
            {
                return _iHeight;
            }
        }
        /// <summary>
        /// 创建日期
        /// </summary>
        private DateTime _DateTime;

        /// <summary>
        /// The property is named like its type, yet C# still resolves DateTime to System.DateTime
        /// wherever a type is expected in this class. The backing field holds DateTime.MinValue
        /// until assigned.
        /// </summary>
        public DateTime DateTime
        {
            set
            {
                Set("DateTime", ref _DateTime, value);
            }
            get
            {
                return _DateTime;
            }
        }
    }
}
