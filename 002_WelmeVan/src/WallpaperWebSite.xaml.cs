using CydeRel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    /// <summary>
    /// The online image library (tab 6): the site chosen by iImgLibSelIndex in the browser, and a
    /// button that downloads the wallpaper on screen with the MainVM method that fits the site.
    /// </summary>
    public partial class WallpaperWebSite : UserControl
    {
        bool _loaded;

        public WallpaperWebSite()
        {
            InitializeComponent();
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            MainVM.Instance.CloseDonwloadPageTick = 0;
            if (!_loaded)
            {
                RefreshImgLib();
            }
        }

        /// <summary>
        /// From now MainWindow's timer counts the time hidden (CloseDonwloadPageTick).
        /// </summary>
        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            MainVM.Instance.CloseDonwloadPageTick = TimeHelp.GetTickCount64();
        }

        /// <summary>
        /// Frees the page; the next Show loads it again.
        /// </summary>
        public void Release()
        {
            Browser.Load("about:blank");
            _loaded = false;
        }

        public void RefreshImgLib()
        {
            var vm = MainVM.Instance;
            if (vm.iImgLibSelIndex < 0 || vm.iImgLibSelIndex >= vm.MainPageAddress.Length)
            {
                return;
            }
            Browser.Load(vm.MainPageAddress[vm.iImgLibSelIndex]);
            _loaded = true;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            Browser.Back();
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            RefreshImgLib();
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var vm = MainVM.Instance;
                string address = Browser.Address;
                if (string.IsNullOrEmpty(address))
                {
                    return;
                }
                switch (vm.iImgLibSelIndex)
                {
                    case 0:
                        {
                            // A wallpaper page of wallhaven.cc: https://wallhaven.cc/w/<key>
                            int index = address.IndexOf("/w/", StringComparison.OrdinalIgnoreCase);
                            if (index == -1)
                            {
                                return;
                            }
                            string key = address.Substring(index + 3).Split('?', '#', '/')[0];
                            vm.DownloadCCImage(key, OnDownloaded);
                        }
                        break;
                    case 1:
                        vm.DownloadMaidenImage(address, OnDownloaded);
                        break;
                    default:
                        {
                            // The other sites: the picture itself is open in the browser.
                            string fileName = Path.GetFileName(new Uri(address).LocalPath);
                            if (string.IsNullOrEmpty(fileName))
                            {
                                return;
                            }
                            vm.DownloadImage(address, Path.Combine(vm.GetTempDownloadFolder(), fileName), OnDownloaded);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                RenvaNia.LogHelper.LogError(ex.Message);
            }
        }

        private void OnDownloaded(string fileName)
        {
            // Downloads finish on a worker thread; the new wallpaper joins the list and may be
            // switched to, which touches the screens.
            _ = Application.Current.Dispatcher.InvokeAsync(() => MainVM.Instance.OnDownlaoadFinish(fileName));
        }
    }
}
