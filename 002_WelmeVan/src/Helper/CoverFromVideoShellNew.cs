/*
 * Scans video files on a background thread and hands each result to MainVM on the UI thread.
 * RunScanVideo copies the paths in lowercase and starts one STA thread per call. A shared lock
 * makes those calls run one after another, so the files of a second drop wait until the first
 * batch is done. For each file, ScanVideo reads the duration, frame size and thumbnail from the
 * shell. It then posts an update that adds or finds the list item and refreshes only the values
 * that were found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.Shell;
using RenvaNia;

namespace WelmeVan.Helper
{
    /// <summary>
    /// Adds video files to MainVM's video list and fills in, through the shell, the thumbnail
    /// (saved where ConverVideoTool names it), the duration and the frame size of each one.
    /// </summary>
    class CoverFromVideoShellNew
    {
        private static readonly Lazy<CoverFromVideoShellNew> _lazyInstance = new Lazy<CoverFromVideoShellNew>();

        public static CoverFromVideoShellNew Instance => _lazyInstance.Value;

        /// <summary>
        /// Held for a whole batch, so two batches never scan at the same time and their countdowns
        /// never interleave.
        /// </summary>
        private readonly object _scanLock = new object();

        public void RunScanVideo(List<string> videos)
        {
            // The thread works on this lowercased copy, so later changes to the caller's list do
            // not reach it.
            List<string> files = new List<string>();
            foreach (var v in videos)
            {
                files.Add(v.ToLower());
            }
            Thread th = new Thread(() =>
            {
                lock (_scanLock)
                {
                    for (int i = 0; i < files.Count; i++)
                    {
                        // leftCount counts the files still waiting after this one: with three
                        // files it is 2, then 1, then 0, and 0 ends the scan state.
                        ScanVideo(files[i], files.Count - i - 1);
                    }
                }
            })
            {
                IsBackground = true
            };
            // The shell's thumbnail and property interfaces want a single-threaded apartment.
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
        }

        private void ScanVideo(string path, int leftCount)
        {
            bool bThumb = false;
            uint duration = 0;
            int width = 0;
            int height = 0;
            try
            {
                using (ShellFile shellFile = ShellFile.FromFilePath(path))
                {
                    // The shell gives Duration in 100-nanosecond units, so dividing by 10,000,000
                    // yields whole seconds: 905,000,000 becomes 90. A missing value becomes 0, and
                    // the duration is then left untouched.
                    duration = (uint)((shellFile.Properties.System.Media.Duration.Value ?? 0) / 10000000);
                    width = (int)(shellFile.Properties.System.Video.FrameWidth.Value ?? 0);
                    height = (int)(shellFile.Properties.System.Video.FrameHeight.Value ?? 0);
                    BitmapSource bitmap = shellFile.Thumbnail.BitmapSource;
                    if (bitmap != null)
                    {
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bitmap));
                        // FileMode.Create overwrites a thumbnail saved earlier for the same path.
                        using (FileStream fs = new FileStream(ConverVideoTool.GetThumbnailMd5Path(path), FileMode.Create))
                        {
                            encoder.Save(fs);
                        }
                        bThumb = true;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(path + " " + e.Message);
            }
            // Posted even when the shell threw, so the file is still listed, only without the
            // values it could not read. The scan thread goes on without waiting for this update.
            _ = Application.Current.Dispatcher.InvokeAsync(() =>
            {
                MainVM vm = MainVM.Instance;
                // A file already in the list keeps its item; a new one is added, then both get
                // what the shell told.
                LocalVideoItem item = new LocalVideoItem();
                item.sPath = path;
                item.sName = Path.GetFileNameWithoutExtension(path);
                vm.AddVideoItemNew(item);
                uint index = vm.GetVideoIndex(path);
                if (bThumb)
                {
                    vm.RefreshVideoThumb(index);
                }
                if (duration > 0)
                {
                    vm.RefreshVideoDuration(index, duration);
                }
                if (width > 0 && height > 0)
                {
                    vm.RefreshVideoSize(index, width, height);
                }
                vm.bVideoScan = leftCount > 0;
                vm.sAddVideoStateInfo = leftCount > 0 ? string.Format("添加中, 还剩{0}个视频", leftCount) : "";
            });
        }
    }
}
