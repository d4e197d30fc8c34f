/*
 * Finds the folder that holds video thumbnails, under the path from GetAppdataPath, and caches it.
 * It also maps a file path to a .jpg name in that folder, built from the hash of the lowercased
 * path.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using RenvaNia;

namespace WelmeVan.Helper
{
    class ConverVideoTool
    {
        private static string _sDir = "";

       
        public static string GetSaveDir()
        {
            // The folder is resolved and created only on the first call. Later calls return the
            // cached string without checking the disk.
            if (string.IsNullOrEmpty(_sDir))
            {
                _sDir = AssistTools.Instance.GetAppdataPath("") + "\\welmevan\\videothumb\\";
                if (!Directory.Exists(_sDir))
                {
                    Directory.CreateDirectory(_sDir);
                }
            }
         
            return _sDir;
        }

        /// <summary>
        /// 根据文件获取MD5路径。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetThumbnailMd5Path(string filePath)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                    return "";

                // Lowercasing first makes "C:\V\A.MP4" and "c:\v\a.mp4" map to the same thumbnail
                // name.
                string file_path_str = filePath.ToLower();

                string md5 = ColkFx.Tools.StringTools.GetStringMD5(ref file_path_str).ToLower();


                return GetSaveDir() + md5 + ".jpg";

            }
            catch (Exception e)
            {
                LogHelper.LogError(e.Message.ToString());
            }

            return "";
        }
    }
}
