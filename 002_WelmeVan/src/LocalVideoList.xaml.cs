/*
 * Code-behind for the local video list. The constructor groups MainVM's video collection by sName,
 * sorts it by iId through the collection's default view, then hands the list control to MainVM.
 * Context-menu handlers cast the menu's DataContext to LocalVideoItem and pass it to MainVM for
 * playing, queueing, removing, deleting the file and opening its folder. The find button and
 * filter box drive MainVM's bShowVideoFind and sShowVideoFilter, and the tool bar brightens while
 * hovered.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeVan
{
    /// <summary>
    /// Interaction logic for LocalVideoList.xaml
    /// </summary>
    public partial class LocalVideoList : UserControl
    {
        public LocalVideoList()
        {
            InitializeComponent();
            this.IsVisibleChanged += LocalVideoList_IsVisibleChanged;

            MainVM.Instance.LocalVideoCollectionView = CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalVideoList);
            MainVM.Instance.LocalVideoCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("sName"));
            // Inside each sName group, items sort by ascending iId, so ids 3, 1, 2 show as 1, 2,
            // 3.
            MainVM.Instance.LocalVideoCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("iId", System.ComponentModel.ListSortDirection.Ascending));

            MainVM.Instance.LocalVideoList = VideoList;
        }

        private void LocalVideoList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalVideoItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.SwichVideoCmd?.Execute(di);
        }

        private void AddPlayList_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalVideoItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            // InsertPlayList is called directly rather than through a nullable command, so it runs
            // on every click.
            MainVM.Instance.InsertPlayList(di);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalVideoItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            // Remove and RemoveFile differ only in the command they run: DeleteVideoCmd here,
            // DeleteVideoFileCmd below.
            MainVM.Instance.DeleteVideoCmd?.Execute(di);
        }

        private void RemoveFile_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalVideoItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.DeleteVideoFileCmd?.Execute(di);
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalVideoItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.OpenVideoFolderCmd?.Execute(di);
        }

        private void find_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.bShowVideoFind = !MainVM.Instance.bShowVideoFind;

            // Hiding the search clears the applied filter as well as the box text.
            if (!MainVM.Instance.bShowVideoFind)
            {
                MainVM.Instance.sShowVideoFilter = "";
                VideoFilter.Text = "";
            }
        }

        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000"));
            this.ToolBar.Opacity = 1;
        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01000000"));
            // Opacity 0.3 with an almost transparent background dims the tool bar until the
            // pointer returns.
            this.ToolBar.Opacity = 0.3;
        }

        private void VideoFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Only Enter applies the typed text, while Escape hides the search and clears it.
                MainVM.Instance.sShowVideoFilter = VideoFilter.Text;
            }
            if (e.Key == Key.Escape)
            {
                MainVM.Instance.bShowVideoFind = false;
                MainVM.Instance.sShowVideoFilter = "";
                VideoFilter.Text = "";
            }

            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
    }
}
