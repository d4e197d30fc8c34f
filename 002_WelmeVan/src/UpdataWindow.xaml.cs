using System.Windows;

namespace WelmeVan
{
    /// <summary>
    /// UpdataWindow.xaml 的交互逻辑: the new version, its description, the download progress and
    /// the button that starts the update.
    /// </summary>
    public partial class UpdataWindow : Window
    {
        public UpdataWindow()
        {
            InitializeComponent();
            DataContext = MainVM.Instance;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
