/*
 * Code-behind for the local plugin list. The constructor groups MainVM's plugin collection by
 * sGroup through that collection's default view and gives MainVM the list control. Menu handlers
 * forward the clicked LocalPluginItem to MainVM. Search visibility and the applied filter live in
 * MainVM's bShowPluginFind and sShowPluginFilter, which the find button and filter box update
 * together with the box text.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeVan
{
    /// <summary>
    /// Interaction logic for LocalPluginList.xaml
    /// </summary>
    public partial class LocalPluginList : UserControl
    {
        public LocalPluginList()
        {
            InitializeComponent();
            this.IsVisibleChanged += LocalPluginList_IsVisibleChanged;
            MainVM.Instance.LocalPluginCollectionView = CollectionViewSource.GetDefaultView(MainVM.Instance.vLocalPluginList);
            // No sort description is added, so items keep their collection order within each
            // group.
            MainVM.Instance.LocalPluginCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("sGroup"));

            MainVM.Instance.LocalPluginList = PluginList;
        }

        private void LocalPluginList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void find_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.bShowPluginFind = !MainVM.Instance.bShowPluginFind;

            // Turning the search off resets both the MainVM filter and the box, so no hidden
            // filter stays applied.
            if (!MainVM.Instance.bShowPluginFind)
            {
                MainVM.Instance.sShowPluginFilter = "";
                PluginFilter.Text = "";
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
            this.ToolBar.Opacity = 0.3;
        }

        private void PluginFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter copies the box text into the filter, and typing alone never changes it.
                MainVM.Instance.sShowPluginFilter = PluginFilter.Text;
            }
            if (e.Key == Key.Escape)
            {
                MainVM.Instance.bShowPluginFind = false;
                MainVM.Instance.sShowPluginFilter = "";
                PluginFilter.Text = "";
            }
        }

        private void PluginConfig_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalPluginItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.PluginConfigCmd?.Execute(di);
        }

        private void PluginOn_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalPluginItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            // On and Off both run the same switch command with the item, so the resulting state
            // depends on the command, not on which menu entry was clicked.
            MainVM.Instance.PluginSwitchCmd?.Execute(di);
        }

        private void PluginOff_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalPluginItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            MainVM.Instance.PluginSwitchCmd?.Execute(di);
        }

        private void ClosePlugin_Click(object sender, RoutedEventArgs e)
        {
            // This handler takes no item and acts through MainVM on all plugins, whichever row
            // opened the menu.
            MainVM.Instance.CloseAllPlugin();
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var di = (LocalPluginItem)((System.Windows.Controls.MenuItem)sender).DataContext;
            // Unlike the other item actions, this calls OpenFolder directly with the package path
            // instead of going through a command.
            MainVM.Instance.OpenFolder(di.sPackagePath);
        }
    }
}
