// Stand-in for the browser engine CefSharp (CefSharp.Wpf): a WPF control that renders nothing; a load only reports that loading ended.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).ReportLoaded()));

        private readonly Browser _browser = new Browser();

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public bool IsBrowserInitialized => Cef.IsInitialized;

        public IContextMenuHandler MenuHandler { get; set; }

        public IDisplayHandler DisplayHandler { get; set; }

        public IBrowser GetBrowser() => _browser;

        /// <summary>Nothing is fetched; LoadingStateChanged reports the load as finished, later on the dispatcher as the real engine does from its own thread.</summary>
        public void Load(string url)
        {
            if (Address != url)
                Address = url;
            else
                ReportLoaded();
        }

        private void ReportLoaded()
        {
            Dispatcher.InvokeAsync(() => LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false)), DispatcherPriority.Background);
        }

        /// <summary>No history is kept, so going back or forward does nothing.</summary>
        public void Back()
        {
        }

        public void Forward()
        {
        }

        public void Reload()
        {
            ReportLoaded();
        }

        private class Browser : IBrowser, IBrowserHost
        {
            public bool IsLoading => false;
            public void Back() { }
            public void Forward() { }
            public void Reload(bool ignoreCache = false) { }
            public IBrowserHost GetHost() => this;
            public void SendKeyEvent(KeyEvent keyEvent) { }
            public void SendMouseMoveEvent(MouseEvent mouseEvent, bool mouseLeave) { }
            public void SendMouseClickEvent(MouseEvent mouseEvent, MouseButtonType mouseButtonType, bool mouseUp, int clickCount) { }
            public void SendMouseWheelEvent(MouseEvent mouseEvent, int deltaX, int deltaY) { }
            public void ImeCommitText(string text, Structs.Range replacementRange, int relativeCursorPos) { }
        }
    }
}
