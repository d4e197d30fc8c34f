using System;
using System.Windows;

namespace WelmeVan
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // MainVM loads settings, monitors and lists in its constructor and posts work to this
            // dispatcher, so it is first touched here, on the UI thread of the running application.
            MainVM vm = MainVM.Instance;
            MainWindow window = new MainWindow();
            MainWindow = window;
            // Started by autostart with /auto: stay in the tray until the user opens the window.
            if (Array.IndexOf(e.Args, "/auto") == -1)
            {
                window.Show();
            }
        }
    }
}
