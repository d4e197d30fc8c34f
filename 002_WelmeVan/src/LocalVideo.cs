/*
 * Defines the records kept for local videos: a list wrapper, a bindable base record with name,
 * paths, size and duration, and a subclass that adds an in-memory thumbnail image for the UI. Each
 * setter hands its property name, backing field and new value to the base class's Set.
 * VideoItemConfig types its list as the base record, so the subclass's image field is not part of
 * that list's declared shape.
 */
using ColkFx;
using ColkFx.UI;
using System.Collections.Generic;

namespace WelmeVan
{
    public class VideoItemConfig
    {
        /// <summary>
        /// With no initializer, the list is null until a caller assigns it, and code reading it
        /// must allow for that.
        /// </summary>
        public List<LocalVideoBase> vVideoList { get; set; }
    }
    /// <summary>
    /// 本地视频基类
    /// </summary>
    public class LocalVideoBase : ViewModelBase
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        private uint _iId;
        /// <summary>
        /// 视频名称
        /// </summary>
        private string _sName = "";
        /// <summary>
        /// 视频路径
        /// </summary>
        private string _sPath = "";
        /// <summary>
        /// 缩略图目录+文件名
        /// </summary>
        private string _sThumbPicPath = "";
        /// <summary>
        /// 视频原始宽度
        /// </summary>
        private int _iVideoWidth = 1920;
        /// <summary>
        /// 视频原始高度
        /// </summary>
        private int _iVideoHeight = 1080;
        /// <summary>
        /// 视频时长
        /// </summary>
        private long _lDuration;
        /// <summary>
        /// 视频时长 格式已转换
        /// </summary>
        private string _sDuration = "";
        /// <summary>
        /// This id is unsigned, unlike the long ids of the plugin and wallpaper items, so it cannot
        /// hold negative values.
        /// </summary>
        public uint iId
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
        /// 视频名称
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
        /// 视频路径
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
        /// 缩略图目录+文件名
        /// </summary>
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
        /// <summary>
        /// 视频原始宽度
        /// </summary>
        public int iVideoWidth
        {
            // Width and height start at 1920 by 1080 and keep those values until set, so an item
            // whose real size was never filled in still reports that frame size.
            set
            {
                Set("iVideoWidth", ref _iVideoWidth, value);
            }
            get
            {
                return _iVideoWidth;
            }
        }
        /// <summary>
        /// 视频原始高度
        /// </summary>
        public int iVideoHeight
        {
            set
            {
                Set("iVideoHeight", ref _iVideoHeight, value);
            }
            get
            {
                return _iVideoHeight;
            }
        }
        /// <summary>
        /// 视频时长
        /// </summary>
        public long lDuration
        {
            // lDuration and sDuration are separate fields, and setting one never updates the
            // other, so whoever fills in a duration must set both to keep them in step.
            set
            {
                Set("lDuration", ref _lDuration, value);
            }
            get
            {
                return _lDuration;
            }
        }
        /// <summary>
        /// 视频时长 格式已转换
        /// </summary>
        public string sDuration
        {
            set
            {
                Set("sDuration", ref _sDuration, value);
            }
            get
            {
                return _sDuration;
            }
        }



    }
    /// <summary>
    /// 本地视频 基本实时界面使用（不保存数据实体 ）
    /// </summary>
    public class LocalVideoItem : LocalVideoBase
    {
        /// <summary>
        /// Only this subclass references a WPF imaging type. The image is independent of
        /// sThumbPicPath, and assigning the path does not load or replace it.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource _imgThumbPic;
        /// <summary>
        /// 缩略图本地 图片查看器数据源
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource imgThumbPic
        {
            set
            {
                Set("imgThumbPic", ref _imgThumbPic, value);
            }
            get
            {
                return _imgThumbPic;
            }
        }
    }
}
