/*
 * Code-behind for a WPF list of local web effects. The constructor sets MainVM's shared default
 * view over vLocalWebList, grouped by Title without sorting, and hands the WebsitList control to
 * MainVM. Context-menu handlers take the clicked LocalWebItem from the MenuItem's DataContext and
 * pass it to MainVM's play, delete and folder commands or to InsertPlayList. The find button and
 * the Enter and Escape keys in the filter box drive bShowWebsitFind and sShowWebsitFilter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;

namespace WelmeVan
{
    /// <summary>
    /// LocalWebEffectList.xaml 的交互逻辑
    /// </summary>
    public partial class LocalWebEffectList : UserControl
    {

        public LocalWebEffectList()
        {
            InitializeComponent();

            this.IsVisibleChanged += LocalWebEffectList_IsVisibleChanged;

            MainVM.Instance.LocalWebSitCollectionView = CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalWebList);
            // With no SortDescription the view keeps source order, so each Title group appears
            // where its first item appears in vLocalWebList.
            MainVM.Instance.LocalWebSitCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Title"));

            MainVM.Instance.LocalWebsitList = this.WebsitList;
        }

        private void LocalWebEffectList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           
        }

        /// <summary>
        ///   播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            // The cast relies on the row's DataContext being a LocalWebItem; any other type throws
            // here.
            LocalWebItem item = ((LocalWebItem)((MenuItem)sender).DataContext);
            MainVM.Instance.SwichWebCmd?.Execute(item);
        }

        private void AddPlayList_Click(object sender, RoutedEventArgs e)
        {
            LocalWebItem item = ((LocalWebItem)((MenuItem)sender).DataContext);
            // The same MainVM InsertPlayList entry point the wallpaper list uses is called here
            // with a web item.
            MainVM.Instance.InsertPlayList(item);
        }


        /// <summary>
        ///   移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            LocalWebItem item = ((LocalWebItem)((MenuItem)sender).DataContext);
            MainVM.Instance.DeleteWebCmd?.Execute(item);
        }



        /// <summary>
        ///   打开包含文件的文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            LocalWebItem item = (LocalWebItem)((MenuItem)sender).DataContext;
            MainVM.Instance.OpenWebFolderCmd?.Execute(item);
        }




        /// <summary>
        ///   显示查找框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void find_Click(object sender, RoutedEventArgs e)
        {
            // Toggling the box off also clears the MainVM filter and the text box, so no filter
            // stays applied once the box is hidden.
            MainVM.Instance.bShowWebsitFind = !MainVM.Instance.bShowWebsitFind;

            if (MainVM.Instance.bShowWebsitFind == false)
            {
                MainVM.Instance.sShowWebsitFilter = "";
                WebsitFilter.Text = "";
            }
        }


        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            // On hover the toolbar becomes fully opaque; mouse-leave dims it back to 0.3.
            ToolBar.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#30000000")));

            ToolBar.Opacity = 1;
        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            ToolBar.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#01000000")));

            ToolBar.Opacity = 0.3;
        }

        private void WebsitFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The filter changes only when Enter is pressed; typing alone leaves sShowWebsitFilter
            // unchanged.
            if (e.Key == Key.Enter)
            {
                MainVM.Instance.sShowWebsitFilter = WebsitFilter.Text;
            }

            // Escape hides the box and resets both the filter and the text.
            if (e.Key == Key.Escape)
            {
                MainVM.Instance.bShowWebsitFind = false;
                MainVM.Instance.sShowWebsitFilter = "";
                WebsitFilter.Text = "";
            }
        }
    }
}
