/*
 * Code-behind for a WPF list of local wallpapers. The constructor builds the shared default view
 * over MainVM's vLocalWallpaperList, grouped by DateTime and sorted descending on it, and hands
 * the list control to MainVM. Each context-menu handler reads the clicked item from the MenuItem's
 * DataContext and passes it to a MainVM method or command. The find button and filter box set
 * MainVM's show flag and filter string, which act as state shared with MainVM. The toolbar hover
 * handlers only change how the toolbar looks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeVan
{
    /// <summary>
    /// LocalWallpaperList.xaml 的交互逻辑
    /// </summary>
    public partial class LocalWallpaperList : UserControl
    {


        public LocalWallpaperList()
        {
            InitializeComponent();

            this.IsVisibleChanged += LocalWallpaperList_IsVisibleChanged;


            // GetDefaultView returns the one view WPF shares for this source, so the grouping and
            // sorting added here apply to every control bound to vLocalWallpaperList.
            MainVM.Instance.LocalWallpaperCollectionView = CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalWallpaperList);
            // Grouping and sorting use the same DateTime property, so items with equal DateTime
            // fall into one group and the groups come out newest first.
            MainVM.Instance.LocalWallpaperCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("DateTime"));
            MainVM.Instance.LocalWallpaperCollectionView.SortDescriptions.Add(new SortDescription("DateTime", ListSortDirection.Descending));

            MainVM.Instance.LocalWallpaperList = this.LocalWallpaper;
        }

        private void LocalWallpaperList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
       
        }

        /// <summary>
        ///   添加到播放列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddPlayList_Click(object sender, RoutedEventArgs e)
        {
            // The MenuItem inherits the DataContext of the row whose menu was opened, so the cast
            // yields that row's item; a row holding any other type makes the cast throw.
            LocalWallpaperItem item = (LocalWallpaperItem)((MenuItem)sender).DataContext;
            MainVM.Instance.InsertPlayList(item);
        }

        private void AddPlayList2_Click(object sender, RoutedEventArgs e)
        {
            LocalWallpaperItem item = (LocalWallpaperItem)((MenuItem)sender).DataContext;
            MainVM.Instance.InsertPlayList2(item);
        }

        /// <summary>
        ///   播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            LocalWallpaperItem item = (LocalWallpaperItem)((MenuItem)sender).DataContext;
            // The null-conditional call means nothing happens while the command has not been set.
            MainVM.Instance.SwichWallpaperCmd?.Execute(item);
        }

        /// <summary>
        ///   移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            LocalWallpaperItem item = (LocalWallpaperItem)((MenuItem)sender).DataContext;
            MainVM.Instance.DeleteWallpaperCmd?.Execute(item);
        }

        /// <summary>
        ///   打开包含文件的文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            LocalWallpaperItem item = (LocalWallpaperItem)((MenuItem)sender).DataContext;
            MainVM.Instance.OpenWallpaperFolderCmd?.Execute(item);
        }

        /// <summary>
        ///   显示查找框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void find_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the box also clears both the MainVM filter and the text box, so no stale
            // filter stays applied and the box reopens empty.
            MainVM.Instance.bShowLocalWallpaperFind = !MainVM.Instance.bShowLocalWallpaperFind;

            if (MainVM.Instance.bShowLocalWallpaperFind == false)
            {
                MainVM.Instance.sShowLocalWallpaperFilter = "";
                LocalWallpaperFilter.Text = "";
            }
        }

        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {

            ToolBar.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#30000000")));

            // On hover the toolbar becomes fully opaque; mouse-leave dims it back to 0.3.
            ToolBar.Opacity = 1;


        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {


            ToolBar.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#01000000")));

            ToolBar.Opacity = 0.3;
        }

        private void LocalWallpaperFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Typing alone does not filter; the text is copied to MainVM only when Enter is
            // pressed.
            if (e.Key == Key.Enter)
            {
                MainVM.Instance.sShowLocalWallpaperFilter = LocalWallpaperFilter.Text;
            }

            // Escape hides the box and clears the filter, the same as toggling it off with the
            // find button.
            if (e.Key == Key.Escape)
            {
                MainVM.Instance.bShowLocalWallpaperFind = false;
                MainVM.Instance.sShowLocalWallpaperFilter = "";
                LocalWallpaperFilter.Text = "";
            }


            // This full collect, wait for finalizers, collect sequence runs for every key pressed
            // in the box, not only Enter or Escape.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        ///   显示为静态图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Play2_Click(object sender, RoutedEventArgs e)
        {
            LocalWallpaperItem item = (LocalWallpaperItem)((MenuItem)sender).DataContext;
            MainVM.Instance.SwichStaticImageCmd?.Execute(item);
        }
    }
}
