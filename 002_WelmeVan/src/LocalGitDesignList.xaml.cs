/*
 * Code-behind for the local Git design list. The constructor attaches grouping and sorting to the
 * default collection view of MainVM's Git design collection and hands the named list control to
 * MainVM. Context-menu handlers pass the clicked LocalDesignItem to MainVM commands. The find
 * button and filter box keep MainVM's search flag, its filter and the box text in step, and the
 * tool bar brightens while hovered.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeVan
{
    /// <summary>
    /// Interaction logic for LocalGitDesignList.xaml
    /// </summary>
    public partial class LocalGitDesignList : UserControl
    {
        public LocalGitDesignList()
        {
            InitializeComponent();
            this.IsVisibleChanged += LocalDesignList_IsVisibleChanged;

            // GetDefaultView returns the one default view held for that collection, so the
            // grouping and sorting added below apply to every binding that uses the collection
            // directly, not only to this control.
            MainVM.Instance.LocalGitDesignCollectionView = CollectionViewSource.GetDefaultView(MainVM.Instance.vGitLocalDesignList);
            MainVM.Instance.LocalGitDesignCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("sGroup"));
            // Within each sGroup group, items with the highest lCreateTime come first.
            MainVM.Instance.LocalGitDesignCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("lCreateTime", System.ComponentModel.ListSortDirection.Descending));

            // MainVM gets the list control only after its view is set up.
            MainVM.Instance.LocalGitDesignList = DesignList;
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            // The menu item inherits the clicked row's DataContext, and a value that is not a
            // LocalDesignItem throws InvalidCastException; the ?. makes the click do nothing while
            // the command is null.
            var di = (LocalDesignItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.SwichDesignCmd?.Execute(di);
        }

        private void LocalDesignList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void AddPlayList_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalDesignItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.InsertPlayList(di);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {

        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalDesignItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.OpenDesignFolderCmd?.Execute(di);
        }

        private void GenerateDesignPack_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalDesignItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.GenerateDesignPackCmd?.Execute(di);
        }

        private void GenerateDesignPackTo_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalDesignItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.GenerateDesignPackToCmd?.Execute(di);
        }

        private void find_Click(object sender, RoutedEventArgs e)
        {
            // Closing the search bar also clears the applied filter and the box, so reopening it
            // starts empty and the full list shows again.
            MainVM.Instance.bShowGitDesignFind = !MainVM.Instance.bShowGitDesignFind;

            if (!MainVM.Instance.bShowGitDesignFind)
            {
                MainVM.Instance.sShowGitDesignFilter = "";
                DesignFilter.Text = "";
            }
        }

        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            // The string is ARGB, so alpha 0x30 gives a faint black tint while the pointer is over
            // the tool bar.
            this.ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000"));
            this.ToolBar.Opacity = 1;

        }

        private void ToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ToolBar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#01000000"));
            this.ToolBar.Opacity = 0.3;
        }

        private void DesignFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The filter is applied only on Enter, not as the user types; Escape closes the search
            // and drops the filter.
            if (e.Key == Key.Enter)
            {
                MainVM.Instance.sShowGitDesignFilter = DesignFilter.Text;
            }
            if (e.Key == Key.Escape)
            {
                MainVM.Instance.bShowGitDesignFind = false;
                MainVM.Instance.sShowGitDesignFilter = "";
                DesignFilter.Text = "";
            }
        }

        private void GitUrl_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.wallpaperhelp.example/githelp") { UseShellExecute = true });
        }
    }
}
