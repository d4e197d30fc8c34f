/*
 * A settings window whose bindings and handlers all work on the shared MainVM singleton. On load,
 * integer settings are copied into pairs of radio buttons. Enter or the close button closes the
 * window only if the default git address is chosen or the entered one passes CheckGitAddress.
 * Folder and image pickers write their chosen paths into the view model, and a link opens a help
 * page in the browser.
 */
using ColkFx.UI.Controls.Buttons;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace WelmeVan
{
    /// <summary>
    /// CounfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow : Window
    {
        MainVM _vm;
        public ConfigWindow()
        {
            InitializeComponent();
            // DataContext and _vm are the same singleton, so XAML bindings and code-behind edit
            // one shared state.
            DataContext = _vm = MainVM.Instance;
            Loaded += OnLoaded;
            PreviewKeyUp += OnWindowKeyUp;
        }

        /// <summary>
        /// Enter applies the same git check as Close_Click; the empty catch keeps an exception in a
        /// key handler from crashing the window.
        /// </summary>
        private void OnWindowKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                //按回车确认
                if (e.Key == Key.Return)
                {
                    //验证git地址
                    if (!MainVM.Instance.DesignGitSync.UserDefaultGit && !MainVM.Instance.DesignGitSync.CheckGitAddress())
                    {
                        System.Windows.MessageBox.Show("请输入正确的git地址, 或选择默认的GIT地址");
                        return;
                    }

                    Close();
                }
            }
            catch { }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each setting is an int code: 0 checks the first radio and 1 the second, so any
                // other value leaves both unchecked.
                CloseExitRadio.IsChecked = MainVM.Instance.iExitStyle == 0;
                CloseTrayRadio.IsChecked = MainVM.Instance.iExitStyle == 1;
                DefaultVideoRadio.IsChecked = MainVM.Instance.iPlayVideoType == 0;
                MpvVideoRadio.IsChecked = MainVM.Instance.iPlayVideoType == 1;
                PluginIndependent.IsChecked = MainVM.Instance.iPluginIndepType == 0;
                PluginUnIndependent.IsChecked = MainVM.Instance.iPluginIndepType == 1;
            }
            catch { }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down, hence the state check and the
                // catch.
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch { }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            //验证git地址
            if (!MainVM.Instance.DesignGitSync.UserDefaultGit && !MainVM.Instance.DesignGitSync.CheckGitAddress())
            {
                System.Windows.MessageBox.Show("请输入正确的git地址, 或选择默认的GIT地址");
                return;
            }

            Close();
        }

        private void FolderSelect_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
            // Only Cancel aborts; any other result goes on to use SelectedPath.
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            _vm.sTempFolder = folderBrowser.SelectedPath.Trim();
            // Refreshing after setting the folder makes the wallpaper list reflect the new
            // location.
            _vm.RefreshLocalWallpaper();
        }

        private void BgSelect_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            string filter = "*.jpg|*.png|*.bmp";
            if (!string.IsNullOrEmpty(filter))
            {
                // "*.jpg|*.png|*.bmp" becomes "*.jpg;*.png;*.bmp", giving the single filter
                // "Files|*.jpg;*.png;*.bmp", since the filter string uses '|' between a
                // description and its patterns.
                filter = filter.Replace('|', ';');
                openFileDialog.Filter = "Files|" + filter;
            }
            if (System.Windows.Forms.DialogResult.OK == openFileDialog.ShowDialog())
            {
                string filePath = openFileDialog.FileName;
                _vm.sBackgroundPath = filePath;
            }
        }

        private void GitUrl_Click(object sender, RoutedEventArgs e)
        {
            // With UseShellExecute, the shell opens the address in the default browser.
            Process.Start(new ProcessStartInfo { FileName = "http://www.wallpaper-studio.example/githelp", UseShellExecute = true });
        }
    }
}
