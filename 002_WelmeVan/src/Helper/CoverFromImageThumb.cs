/*
 * Turns an image file into a LocalWallpaperItem and makes sure a cached JPEG thumbnail exists for
 * it. ConverLocalWallpaperItem lowercases the path, derives the thumbnail name through
 * GetThumbnailMd5Path and reads the modified date and pixel size from the shell property store. It
 * writes the thumbnail only when that cache file is missing. The picture comes from the shell's
 * own thumbnail, or from decoding the image itself at 330 pixels wide when
 * MainVM.Instance.bExplorerOnlyShowIcon is set or no shell thumbnail exists. Failures are logged
 * and turned into a null result rather than thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using RenvaNia;
using Microsoft.WindowsAPICodePack.Shell;

using System.Windows.Media.Imaging;

namespace WelmeVan.Helper
{
    /// <summary>
    /// 获取图像的缩略图
    /// </summary>
    class CoverFromImageThumb
    {
        /// <summary>
        /// Lazy creates the one shared instance the first time Instance is read.
        /// </summary>
        private static System.Lazy<CoverFromImageThumb> _lazyInstance= new System.Lazy<CoverFromImageThumb>();

        private volatile bool _getingMediaInfo = false;

        List<string> _failFilePath = new List<string>();


        public static CoverFromImageThumb Instance => _lazyInstance.Value;


        /// <summary>
        /// 根据文件获取MD5路径。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        static string GetThumbnailMd5Path(string filePath)
        {
            // Maps a path to "<appdata>\WelmeVan\ImageThumb\<hash>.jpg" and creates the folder on
            // every call where it is missing. It returns "" for null or empty input, or when any
            // step throws.
            try
            {
                if (string.IsNullOrEmpty(filePath))
                    return "";

                string file_path_str = filePath.ToLower();

                string md5 = ColkFx.Tools.StringTools.GetStringMD5(ref file_path_str).ToLower();

                string dir = AssistTools.Instance.GetAppdataPath("")+"\\WelmeVan\\ImageThumb\\";
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                return dir + md5 + ".jpg";

            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message.ToString());
            }

            return "";
        }

        /// <summary>
        // 生成壁纸位置文件;
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static LocalWallpaperItem ConverLocalWallpaperItem(long id, string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return null;
            }
            try
            {
                // The lowercased path feeds the item name, the stored sPath and the thumbnail
                // hash, so case variants of one file share one thumbnail. The shell call below
                // still uses the original filepath.
                string lowpath = filepath.ToLower();

                string filename = System.IO.Path.GetFileNameWithoutExtension(lowpath);

                LocalWallpaperItem item = new LocalWallpaperItem();

                item.iId = id;
                item.sName = filename;
                item.sPath = lowpath;

                string strThumbPath = GetThumbnailMd5Path(lowpath);

                using ShellFile shellFile = ShellFile.FromFilePath(filepath);

                if (shellFile == null)
                {
                    return null;
                }

                try
                {
                    // These three reads share one try in this order. If the modified date is
                    // absent, .Value.Value throws, width and height are then not read either, and
                    // both keep their defaults.
                    item.DateTime = shellFile.Properties.System.DateModified.Value.Value;
                    item.iWidth = shellFile.Properties.System.Image.HorizontalSize.Value.Value;
                    item.iHeight = shellFile.Properties.System.Image.VerticalSize.Value.Value;
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.ToString());
                }


                // For a 1920 by 1080 image this gives "1920*1080".
                item.sInfo = string.Format("{0}*{1}", item.iWidth, item.iHeight);
                item.sThumbPath = strThumbPath;
                // An existing thumbnail file is reused as it is, so a changed source image keeps
                // its old thumbnail until the .jpg is removed.
                if (!File.Exists(item.sThumbPath))
                {
                    if (!MainVM.Instance.bExplorerOnlyShowIcon && shellFile.Thumbnail.BitmapSource != null)

                    {
                        BitmapSource bitmap = shellFile.Thumbnail.BitmapSource;
                        try
                        {
                            JpegBitmapEncoder pngEncoder = new JpegBitmapEncoder();
                            pngEncoder.Frames.Add(BitmapFrame.Create(bitmap));
                            using (FileStream fileStream = new FileStream(item.sThumbPath, FileMode.Create))
                            {
                                pngEncoder.Save(fileStream);
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError("获取失败");
                            LogHelper.LogError(e.Message.ToString());
                        }
                    }
                    else
                    {
                        // Create source.
                        Uri originPath = new Uri(filepath, UriKind.Absolute);//图片
                        BitmapImage myBitmapImage = new BitmapImage();
                        // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                        myBitmapImage.BeginInit();
                        // Only the width is set, so WPF scales the height to keep the aspect
                        // ratio. OnLoad makes EndInit read the whole file at once instead of
                        // keeping the source open.
                        myBitmapImage.DecodePixelWidth = 330;
                        myBitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;// 打开本地图片
                        myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;//如果需要实时编辑删除则需要此属性
                        myBitmapImage.UriSource = originPath;
                        // Decoding errors raised at EndInit fall outside the inner try, so they
                        // reach the outer catch and the method returns null instead of an item.
                        myBitmapImage.EndInit();
                    
                        try
                        {             
                            JpegBitmapEncoder pngEncoder = new JpegBitmapEncoder();
                            pngEncoder.Frames.Add(BitmapFrame.Create(myBitmapImage));

           

                            // FileMode.Create overwrites any file already at the thumbnail path.
                            using (FileStream fileStream = new FileStream(item.sThumbPath, FileMode.Create))
                            {
                                pngEncoder.Save(fileStream);
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError("获取失败");
                            LogHelper.LogError(e.Message.ToString());
                        }
                    }

                }

               return item;

                
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.ToString());
            }

            return null;
        }


    }
}
