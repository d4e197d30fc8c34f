/*
 * WPF user control code-behind whose constructor just loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    /// <summary>
    /// TabPanel.xaml 的交互逻辑
    /// </summary>
    public partial class TabPanel : UserControl
    {
        public TabPanel()
        {
            InitializeComponent();
        }
    }
}
