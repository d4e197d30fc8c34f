/*
 * Code-behind for a user control that turns clicks into calls on the shared MainVM.Instance.
 * Monitor choice goes through a popup, and the effect settings always come from
 * MainVM.Instance.curMonitorEffectSetting.
 */
using WelmeVan.ViewModel;
using RenvaNia;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    /// <summary>
    /// MonitorSettingPanel.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorSettingPanel : UserControl
    {
        public MonitorSettingPanel()
        {
            InitializeComponent();
            this.Loaded += MonitorSettingPanel_Loaded;
        }

        private void MonitorSettingPanel_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void MonitorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void MonitorBtn_Click(object sender, RoutedEventArgs e)
        {
            // The popup opens only when there is more than one monitor. With one monitor or none,
            // the click does nothing.
            if (MainVM.Instance.vMonitorList.Count > 1)
            {
                MonitorPopup.IsOpen = true;
            }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Each radio button's DataContext is read as a MonitorItem, and its sMonitorName picks
            // the monitor. The popup then closes.
            MonitorItem monitorItem = (sender as RadioButton).DataContext as MonitorItem;
            MainVM.Instance.SelectMoitorByName(monitorItem.sMonitorName, false);
            MonitorPopup.IsOpen = false;
        }

        private void UserEffect_Click(object sender, RoutedEventArgs e)
        {
            // The toggle runs only when CheckOperateInterval returns true for this key and 300, so
            // some repeated clicks are dropped.
            if (AssistTools.Instance.CheckOperateInterval("UserEffect_Click", 300ul))
            {
                MainVM.Instance.curMonitorEffectSetting.bStartEffect = !MainVM.Instance.curMonitorEffectSetting.bStartEffect;
                // Called after the flip, so it sees the new bStartEffect value.
                MainVM.Instance.UpdataCurrentMoitor();
            }
        }

        private void SetAutoStart_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.bAutoStart = !MainVM.Instance.bAutoStart;
        }

        private void ShowEffectConfig_Click(object sender, RoutedEventArgs e)
        {
            // Acts on whichever monitor setting is current when the button is clicked.
            MainVM.Instance.curMonitorEffectSetting.ShowConfig();
        }

        private void ShowEffectDesign_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.curMonitorEffectSetting.ShowDesign();
        }

        private void SaveDefaultConfig_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.curMonitorEffectSetting.SaveConfigToDefault();
        }
    }
}
