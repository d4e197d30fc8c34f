/*
 * Opens a window for naming a new plugin group and forwards the entered name to MainVM, and routes
 * the group menu's switch, delete and open-folder actions to MainVM commands, using the menu
 * item's DataContext as the group. Only one naming window is kept in _newPluginGroupWin at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ColkFx.UI.Controls.Buttons;
using System.Security.Cryptography;

namespace WelmeVan
{
    /// <summary>
    /// PluginGroupListPanle.xaml 的交互逻辑
    /// </summary>
    public partial class PluginGroupListPanle : UserControl
    {

        /// <summary>
        /// Holds the open naming window, or null once it has closed.
        /// </summary>
        NewPluginGroupWindow _newPluginGroupWin;
        public PluginGroupListPanle()
        {
            this.InitializeComponent();
            this.Loaded += PluginGroupListPanle_Loaded;
        }

        private void panelGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void panelGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void PluginGroupListPanle_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void SavePluginGroup_Click(object sender, RoutedEventArgs e)
        {
            // A repeated save click closes any window still open before a new one is made, so at
            // most one is shown.
            if (_newPluginGroupWin != null)
            {
                _newPluginGroupWin.Close();
                _newPluginGroupWin = null;
            }
            _newPluginGroupWin = new NewPluginGroupWindow();
            _newPluginGroupWin.Owner = MainVM.Instance._mainWindow;
            // Clearing the field on close lets the next click skip the close step.
            _newPluginGroupWin.Closed += (s, d) => { try { _newPluginGroupWin = null; } catch { } };
            _newPluginGroupWin.NewPluginGroupAct += NewPluginGroupCallback;
            // Show is modeless, so the name arrives later through NewPluginGroupAct while the
            // window stays owned by the main window.
            _newPluginGroupWin.Show();
        }

        void NewPluginGroupCallback(string name)
        {
            // Exceptions from saving are swallowed, so a failed save reports nothing to the user
            // or caller.
            try
            {
                MainVM.Instance.SaveNewPluginGroup(name);
            }
            catch (Exception)
            {
            }
        }
        private void SwitchPluginGroup_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // The group is read from the menu item's DataContext, not from Tag as in the playlist
            // panel's menus.
            LocalPluginGroupItem pItem = (LocalPluginGroupItem)menuItem.DataContext;
            MainVM.Instance.SwicthPluginGroupItemCmd?.Execute(pItem);
        }
        private void DelPluginGroup_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            LocalPluginGroupItem pItem = (LocalPluginGroupItem)menuItem.DataContext;
            MainVM.Instance.DeletePluginGroupCmd?.Execute(pItem);
        }
        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            LocalPluginGroupItem pItem = (LocalPluginGroupItem)menuItem.DataContext;
            MainVM.Instance.OpenPluginGroupFolder?.Execute(pItem);
        }
    }
}
