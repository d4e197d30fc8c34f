/*
 * Builds the main window on the MainVM singleton and registers itself in it. The constructor
 * prepares the grouped package and design lists, the background effect, the tray menu and two
 * timers. Afterwards the window mostly reacts: MainVM property changes switch tabs and panels, and
 * the tray and close button show, hide or exit. Dropped or picked files are sorted into videos,
 * which go to CoverFromVideoShellNew, and design packs, which go to RunInsertDesign.
 */
using CydeRel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace WelmeVan
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑: hosts the tabs SwichTabCmd switches, the tray icon with MainVM's
    /// menu, the background effect, the periodic save and the file drops.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The background's shader effect; MainVM's eff* setters write its parameters.
        /// </summary>
        public CoolDesktopProject.SharderEffect.BrightBlursEffect _effect = new CoolDesktopProject.SharderEffect.BrightBlursEffect();

        MainVM _vm;
        Forms.NotifyIcon _notifyIcon;
        DispatcherTimer _saveTimer;
        DispatcherTimer _effectTimer;
        /// <summary>
        /// Indexed by iTabIndex: index 2 shows VideoTab and collapses the rest, and an index
        /// outside 0 to 8 collapses all of them.
        /// </summary>
        UIElement[] _tabs;

        public MainWindow()
        {
            _vm = MainVM.Instance;
            _vm._mainWindow = this;
            InitializeComponent();
            // Set after InitializeComponent so the bindings of the loaded XAML resolve against
            // MainVM.
            DataContext = _vm;
            _tabs = new UIElement[] { HomeTab, LocalPackageList, VideoTab, WebTab, PluginTab, LocalDesignList, WebSiteTab, WallpaperTab, GitDesignTab };

            // The lists no screen of their own holds: effect packages (tab 1), designs (tab 5)
            // and plugin groups, grouped the way the other lists are.
            _vm.LocalPackageCollectionView = CollectionViewSource.GetDefaultView(_vm.vLocalPackageList);
            // Items with the same sGroup value are shown under one group header.
            _vm.LocalPackageCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("sGroup"));
            _vm.LocalPackageList = LocalPackageList;
            _vm.LocalDesignCollectionView = CollectionViewSource.GetDefaultView(_vm.vLocalDesignList);
            _vm.LocalDesignCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("sGroup"));
            // Sorts designs newest first by lCreateTime.
            _vm.LocalDesignCollectionView.SortDescriptions.Add(new SortDescription("lCreateTime", ListSortDirection.Descending));
            _vm.LocalDesignList = LocalDesignList;
            _vm.wallpaperWebSite = WebSiteTab;

            BgImage.Effect = _effect;
            // Called once here because OnVmPropertyChanged only refreshes the background on later
            // changes of sBackgroundPath.
            RefreshBackground();
            _vm.PropertyChanged += OnVmPropertyChanged;

            // Must run only once: each call adds the three menu entries to the shared menu again.
            InitNotifyIcon();

            // Settings and lists are written while a change is newer than the last save; the home
            // page loads again every RefreshMainPageSpan, and the image library's browser, hidden
            // longer than CloseDonwloadPageMaxTick, is released.
            _saveTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            _saveTimer.Tick += (s, e) =>
            {
                // A change made at any point in the last 5 seconds is saved on the next tick, so a
                // burst of changes costs one save.
                if (_vm._lastChangeTick > _vm._lastSaveTick)
                {
                    _vm.SaveLastConfig();
                }
                ulong now = TimeHelp.GetTickCount64();
                // A tick of 0 turns the refresh off. With tick 1000, span 500 and now 1600, the
                // gap of 600 exceeds 500, so the page reloads and the tick moves to 1600. Because
                // the check runs every 5 seconds, a reload can come up to one interval late.
                if (_vm.RefreshMainPageTick != 0 && now - _vm.RefreshMainPageTick > _vm.RefreshMainPageSpan)
                {
                    _vm.RefreshMainPageTick = now;
                    _vm.MainPage?.RefreshMainPage();
                }
                if (_vm.CloseDonwloadPageTick != 0 && now - _vm.CloseDonwloadPageTick > _vm.CloseDonwloadPageMaxTick)
                {
                    // Cleared first so the browser is released once, until something sets the tick
                    // again.
                    _vm.CloseDonwloadPageTick = 0;
                    WebSiteTab.Release();
                }
            };
            _saveTimer.Start();

            // Moves the background while the background animation is on.
            _effectTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(60) };
            _effectTimer.Tick += (s, e) =>
            {
                if (_vm.bUseBgAnimation && IsVisible)
                {
                    // Ticks come about 16 times a second, so Timer grows by about 0.5 per second
                    // and feeds the shader's time register. It pauses while the window is hidden.
                    _effect.Timer += 0.03;
                }
            };
            _effectTimer.Start();
        }

        void InitNotifyIcon()
        {
            _vm._menu.Items.Add("显示主界面", null, (s, e) => ShowMainWindow());
            _vm._menu.Items.Add("设置", null, (s, e) =>
            {
                // The settings window is owned by this window, which must have been shown.
                ShowMainWindow();
                _vm.ShowSettingCmd.Execute(null);
            });
            _vm._menu.Items.Add("退出", null, (s, e) => ExitApp());
            _notifyIcon = new Forms.NotifyIcon
            {
                Icon = System.Drawing.SystemIcons.Application,
                Text = "酷壁",
                ContextMenuStrip = _vm._menu,
                Visible = true
            };
            // A double-click brings the window back from the tray as well.
            _notifyIcon.MouseDoubleClick += (s, e) => ShowMainWindow();
        }

        public void ShowMainWindow()
        {
            // Show, restore and Activate together bring the window up whether it was hidden to the
            // tray, minimized or behind other windows.
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
        }

        void ExitApp()
        {
            // The icon is hidden before the cleanup, so it does not stay in the tray after exit.
            _notifyIcon.Visible = false;
            _vm.CloseAndClean();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Exit style 1 hides to the tray; 0 saves and exits.
            if (_vm.iExitStyle == 1)
            {
                // Cancelling keeps the window object alive, so ShowMainWindow can show it again
                // from the tray.
                e.Cancel = true;
                Hide();
                return;
            }
            // Any exit style other than 1 ends the program.
            ExitApp();
        }

        void OnVmPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "iTabIndex":
                    for (int i = 0; i < _tabs.Length; i++)
                    {
                        _tabs[i].Visibility = i == _vm.iTabIndex ? Visibility.Visible : Visibility.Collapsed;
                    }
                    break;
                case "iShowPlayList":
                    PlayListPanel.Visibility = _vm.iShowPlayList != 0 ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case "iShowPluginGroupList":
                    PluginGroupPanel.Visibility = _vm.iShowPluginGroupList != 0 ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case "sBackgroundPath":
                    RefreshBackground();
                    break;
            }
        }

        void RefreshBackground()
        {
            try
            {
                // A path that ConvImage cannot turn into an image, returning null or throwing,
                // shows the default image.
                BgImage.Source = MainVM.ConvImage(_vm.sBackgroundPath) ?? MainVM._defaultImage;
            }
            catch (Exception ex)
            {
                BgImage.Source = MainVM._defaultImage;
                RenvaNia.LogHelper.LogError(ex.Message);
            }
        }

        private void AddPackagePlayList_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's DataContext is the list entry it was opened on; another type there
            // makes this cast throw.
            var item = (LocalPackageItem)((MenuItem)sender).DataContext;
            _vm.InsertPlayList(item);
        }

        private void AddDesignPlayList_Click(object sender, RoutedEventArgs e)
        {
            var item = (LocalDesignItem)((MenuItem)sender).DataContext;
            _vm.InsertPlayList(item);
        }

        private void GitSync_Click(object sender, RoutedEventArgs e)
        {
            // SyncGit waits for the git check on the calling thread, so it runs off the UI thread;
            // on success the git design list is read again.
            Task.Run(() => _vm.DesignGitSync.SyncGit(suc =>
            {
                if (!suc)
                {
                    return;
                }
                // Invoke, unlike InvokeAsync, waits until both lists are empty before
                // LoadGitDesign runs on this worker thread.
                Dispatcher.Invoke(() =>
                {
                    _vm.vGitLocalDesignList.Clear();
                    _vm.vExitsGitDesignPath.Clear();
                });
                List<LocalDesignItem> list = _vm.LoadGitDesign();
                // The loaded designs are added on the UI thread, which owns the collection.
                _ = Dispatcher.InvokeAsync(() =>
                {
                    foreach (var d in list)
                    {
                        _vm.vGitLocalDesignList.Add(d);
                    }
                });
            }));
        }

        private void ImportDesign_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Forms.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "CoolLuckWallpaper Design|*.ckdesign";
            if (dialog.ShowDialog() == Forms.DialogResult.OK)
            {
                // FileNames is copied into a new list for RunInsertDesign.
                _vm.RunInsertDesign(new List<string>(dialog.FileNames));
            }
        }

        /// <summary>
        /// Dropped folders are scanned for videos and design packs; dropped videos join the video
        /// list, design packs are installed.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Drops that carry no file list, such as plain text, are ignored.
                if (!(e.Data.GetData(DataFormats.FileDrop) is string[] paths))
                {
                    return;
                }
                List<string> folders = new List<string>();
                List<string> videos = new List<string>();
                List<string> designs = new List<string>();
                foreach (var path in paths)
                {
                    if (Directory.Exists(path))
                    {
                        folders.Add(path);
                        continue;
                    }
                    // Only these extensions count; any other dropped file is skipped.
                    switch (Path.GetExtension(path).ToLower())
                    {
                        case ".mp4":
                        case ".mkv":
                        case ".avi":
                            // Video paths are lowercased, the form used when checking
                            // vExitsVideoList.
                            videos.Add(path.ToLower());
                            break;
                        case ".ckdesign":
                            designs.Add(path);
                            break;
                    }
                }
                if (folders.Count > 0)
                {
                    // Videos and designs found inside the dropped folders join those dropped
                    // directly.
                    _vm.ScanFolder(folders, out List<string> videoList, out List<string> designList, out List<string> zipList);
                    videos.AddRange(videoList);
                    designs.AddRange(designList);
                }
                // Drops videos whose path is already a key of vExitsVideoList, so known files are
                // not scanned again.
                videos.RemoveAll(v => _vm.vExitsVideoList.ContainsKey(v));
                if (videos.Count > 0)
                {
                    Helper.CoverFromVideoShellNew.Instance.RunScanVideo(videos);
                }
                if (designs.Count > 0)
                {
                    _vm.RunInsertDesign(designs);
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere in the drop is logged, and the rest of that drop is not
                // processed.
                RenvaNia.LogHelper.LogError(ex.Message);
            }
        }
    }
}
