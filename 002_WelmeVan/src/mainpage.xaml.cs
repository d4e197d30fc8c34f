/*
 * Hosts a CEF browser control, loads a primary address and, after a name-resolution, connection or
 * timeout error, moves once to a fallback address, reporting loading and failure text through
 * MainVM. The constructor sets up CEF before the XAML controls are built. On Loaded, the browser
 * and grid handlers are wired once, and a background task waits for Cef.IsInitialized before
 * navigating on the UI thread. _lasterror links LoadError to LoadingStateChanged: a recorded error
 * keeps the status visible after a load ends. Input on BrowerDropGrid is forwarded to the browser
 * host as CEF key, mouse, wheel and text events, with held Ctrl/Shift/Alt kept in _modifiterKey,
 * and the browser's cursor changes are shown only while the pointer is over the grid.
 */
using CefSharp;
using CefSharp.Structs;
using CefSharp.Wpf;
using WelmeVan.CefSharpBrower;
using RenvaNia;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CydeRel;

namespace WelmeVan
{
    /// <summary>
    /// mainpage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage
    {

        #region 私有变量

        /// <summary>
        /// Candidate addresses tried in order, indexed by _curIndex: the first is loaded at start
        /// and the second only after it fails.
        /// </summary>
        private string[] _mainPage = new string[] { "http://www.wallpaper-site.example/index.php/about", "http://blog.wallpaper-site.example/index.php/about/" };
        /// <summary>
        /// Bound for the fallback step in OnLoadedFail; it equals the length of _mainPage.
        /// </summary>
        private const int _mainPageCount = 2;
        /// <summary>
        /// Index into _mainPage. In this class it only goes from 0 to 1, so after a fallback,
        /// Navigate, home and RefreshMainPage keep loading the second address.
        /// </summary>
        private int _curIndex = 0;
        /// <summary>
        /// 最近一次错误码
        /// </summary>
        private int _lasterror = 0;
        /// <summary>
        /// CefEventFlags bits for Ctrl, Shift and Alt. A key-down ORs a bit in and a key-up XORs it
        /// back, and every key and mouse event sent to the browser carries the mask.
        /// </summary>
        private uint _modifiterKey;
        /// <summary>
        /// Position of the last left-button press relative to this page, with its Y moved as set in
        /// OnMouseLButtonDown.
        /// </summary>
        private Point MouseDownPoint;
        /// <summary>
        /// Display handler that raises cursor changes. Null until the first Loaded, so it also
        /// marks whether the handlers are already wired.
        /// </summary>
        private CefDisplayHandler _dh = null;
        private double _timeout = 3;
        /// <summary>
        /// True while the pointer is over BrowerDropGrid; OnCursorChangeEvnet drops cursor changes
        /// while it is false.
        /// </summary>
        private bool _enter = false;
        private double _dDpiScale = 1;
        #endregion
        #region 构造函数

        public MainPage()
        {
            // CEF is set up before InitializeComponent creates the browser control. An exception
            // is shown in a message box and construction goes on.
            InitializeCefSettings();
            InitializeComponent();
            Loaded += MainPage_Loaded;
            // Gives the view model a reference to this page so its public methods can be called
            // from there.
            MainVM.Instance.MainPage = this;

            Browers.Visibility = Visibility.Visible;
        }

        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            // Keeps the scale for this visual as reported by AssistTools.
            _dDpiScale = AssistTools.Instance.GetDpiFromVisual(this);
        }



        /// <summary>
        /// Runs on the UI thread, queued by Browser_LoadError. With two addresses, the first
        /// failure moves _curIndex from 0 to 1 and loads the fallback. A second failure leaves the
        /// index at 1 and only shows the refresh prompt.
        /// </summary>
        private void OnLoadedFail()
        {
            // Retries run only while the browser is visible, as the constructor sets it; otherwise
            // nothing happens here and the failure status set by Browser_LoadError stays on screen.
            if (Browers.Visibility == Visibility.Visible)
            {
                if (_curIndex + 1 < _mainPageCount)
                {
                    _curIndex += 1;
                    _lasterror = 0;
                    MainVM.Instance.bShowMainPageState = true;
                    MainVM.Instance.MainPageState = "连接失败正在重试";
                    // Navigate then loads _mainPage[_curIndex], now the fallback, and sets the
                    // loading status.
                    Browers.Address = _mainPage[_curIndex];
                    Navigate();
                }
                else
                {
                    MainVM.Instance.bShowMainPageState = true;
                    MainVM.Instance.MainPageState = "连接失败, 请刷新";
                }
            }
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; the handlers, the
            // display handler and its cursor subscription are set up only the first time.
            if (_dh == null)
            {
                Browers.MenuHandler = new CefNullMenuHandler();
                Browers.LoadingStateChanged += Browser_LoadingStateChanged;
                Browers.LoadError += Browser_LoadError;
                Browers.ConsoleMessage += Browser_ConsoleMessage;
                _dh = new CefDisplayHandler();
                _dh.CursorChangeEvnet += OnCursorChangeEvnet;
                Browers.DisplayHandler = _dh; ;

                // The grid must be focusable to take keyboard focus in the button handlers, so its
                // preview key events reach OnKeyDown and OnKeyUp.
                BrowerDropGrid.Focusable = true;
                BrowerDropGrid.MouseWheel += OnMouseWheel;
                BrowerDropGrid.PreviewKeyDown += OnKeyDown;
                BrowerDropGrid.PreviewKeyUp += OnKeyUp;
                BrowerDropGrid.MouseMove += OnMouseMove;
                BrowerDropGrid.MouseEnter += OnMouseEnter;
                BrowerDropGrid.MouseLeave += OnMouseLeave;
                BrowerDropGrid.MouseLeftButtonUp += OnMouseLButtonUp;
                BrowerDropGrid.MouseLeftButtonDown += OnMouseLButtonDown;
                BrowerDropGrid.MouseRightButtonDown += OnMouseRButtonDown;
                BrowerDropGrid.MouseRightButtonUp += OnMouseRButtonUp;
                BrowerDropGrid.PreviewTextInput += OnTextInput;
            }

            // Runs on every Loaded, so the control shows the current address, primary or fallback.
            Browers.Address = _mainPage[_curIndex];
            // Polls once per second with no time limit. When CEF is ready, it queues Navigate to
            // the UI thread, because Navigate touches the browser and the view model. An exception
            // in the task is swallowed, and no first navigation happens.
            Task.Run(() =>
            {
                try
                {
                    while (!Cef.IsInitialized)
                    {
                        Thread.Sleep(1000);
                    }
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        Navigate();
                        // Records when the main page was last loaded, as a tick count from
                        // TimeHelp.
                        MainVM.Instance.RefreshMainPageTick = TimeHelp.GetTickCount64();
                    });
                }
                catch { }

            });


        }


        private void InitializeCefSettings()
        {
            try
            {
                CefSharpHelp.Instance.Initialize("");
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        //网页加载状态改变
        private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // A load that ends with _lasterror at 0 hides the status. After one of the three
            // handled errors, the failure text stays until Navigate or refresh clears the error.
            // The event can arrive off the UI thread, so the change goes through the dispatcher.
            if (!e.IsLoading && _lasterror == 0)
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    MainVM.Instance.bShowMainPageState = false;
                });
        }

        private void Browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // Only these three codes count as a failure. Any other error returns here without
            // recording anything, so the end of that load hides the status as if it had succeeded.
            switch (e.ErrorCode)
            {
                case CefErrorCode.NameNotResolved:
                case CefErrorCode.ConnectionFailed:
                case CefErrorCode.TimedOut:
                    break;
                default:
                    return;
            }
            // LoadError is also raised off the UI thread; _lasterror is written here at once, so the
            // load end that follows sees it, and the failure handling goes through the dispatcher
            // so it touches the browser and the view model from the UI thread.
            _lasterror = (int)e.ErrorCode;
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                MainVM.Instance.bShowMainPageState = true;
                MainVM.Instance.MainPageState = "连接失败";
                OnLoadedFail();
            });
        }

        private void Browser_ConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {
            // Page console output goes to the process console.
            Console.WriteLine(e.Message);
        }

        #endregion

        #region 控件点击事件
        private void forward_Click(object sender, RoutedEventArgs e)
        {
            Browers.Forward();
        }

        private void back_Click(object sender, RoutedEventArgs e)
        {
            Browers.Back();
        }

        private void home_Click(object sender, RoutedEventArgs e)
        {
            // Loads _mainPage[_curIndex], which is the fallback once a fallback has happened.
            Navigate();
        }


        private void WebToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            WebToolBar.Opacity = 1;
        }

        private void WebToolBar_MouseLeave(object sender, MouseEventArgs e)
        {
            // The toolbar stays at 30% opacity unless the pointer is over it.
            WebToolBar.Opacity = 0.3;
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Cleared so the end of the reload hides the status. Unlike Navigate, no loading text
            // is set here.
            _lasterror = 0;
            Browers.Reload();
        }
        #endregion

        #region 公共函数


        public void RefreshMainPage()
        {
            Navigate();
        }


        /// <summary>
        /// Polls every 500 ms until the browser stops loading. Both paths return true, including
        /// when GetBrowser throws, so callers can only await it as a wait and not read the result.
        /// </summary>
        public async Task<bool> IsLoading()
        {
            try
            {
                while (Browers.GetBrowser().IsLoading)
                {
                    await Task.Delay(500);
                }
                return true;
            }
            catch { }
            return true;
        }

        /// <summary>
        /// A null or empty argument loads the current address, primary or fallback. The last error
        /// is cleared first, so the end of this load hides the status again. The loading status is
        /// set only after Load returns; if Load throws, the status is left as it was and the
        /// exception is logged.
        /// </summary>
        public void Navigate(string urls = "")
        {
            try
            {
                _lasterror = 0;
                if (string.IsNullOrEmpty(urls))
                {
                    Browers.Load(_mainPage[_curIndex]);
                }
                else
                {
                    Browers.Load(urls);
                }
                MainVM.Instance.bShowMainPageState = true;
                MainVM.Instance.MainPageState = "加载中..";
            }
            catch (Exception e)
            {
                LogHelper.LogError("exception=>" + e.ToString());
            }

        }
        //获取鼠标消息
        private uint GetMouseEventFlags(MouseEventArgs e)
        {
            // Builds Win32 MK_ button bits: left 0x0001, right 0x0002, middle 0x0010. With left
            // and right both held, the result is 0x0003. SendMouseEvent reads only the left bit,
            // and only for moves.
            uint result = 0;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                result |= 0x0001;
            }

            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                result |= 0x0010;
            }

            if (e.RightButton == MouseButtonState.Pressed)
            {
                result |= 0x0002;
            }

            return result;
        }

        //获取按键消息
        private uint GetKeyEventFlags(KeyEventArgs e)
        {
            // Only the repeat bit is set.
            uint result = 0;
            //KF_REPEAT  重复按键。指定上一次的键状态。位设置为 1 表示键在通知发送前至少向下过一次。设置为 0 否则。
            if (e.IsRepeat)
                result |= 0x4000;

            return result;
        }
        /// <summary>
        /// Does nothing until the browser exists, and then the modifier mask is not updated either.
        /// The key-down carries the modifier it sets: pressing 0xA2 ORs ControlDown in first, so
        /// that key-down already reports Ctrl as held.
        /// </summary>
        public void SendKeyDownEvent(int virtualKey, uint flags, bool systemKey)
        {
            try
            {
                if (Browers == null || !Browers.IsBrowserInitialized)
                {
                    return;
                }
                //模拟shift,ctrl,alt
                switch (virtualKey)
                {
                    // Left and right codes of each pair map to one shared flag.
                    case 0xA2:
                    case 0xA3:
                        _modifiterKey |= (uint)CefEventFlags.ControlDown;
                        break;
                    case 0xA0:
                    case 0xA1:
                        _modifiterKey |= (uint)CefEventFlags.ShiftDown;
                        break;
                    case 0xA4:
                    case 0xA5:
                        _modifiterKey |= (uint)CefEventFlags.AltDown;
                        break;
                }

                KeyEvent key = new KeyEvent();
                key.IsSystemKey = systemKey;
                key.Type = KeyEventType.KeyDown;
                key.Modifiers = (CefEventFlags)_modifiterKey;
                key.WindowsKeyCode = virtualKey;
                // Every forwarded key is marked as aimed at an editable field.
                key.FocusOnEditableField = true;
                Browers.GetBrowser().GetHost().SendKeyEvent(key);
            }
            catch (Exception e)
            {
                LogHelper.LogError("exception=>" + e.ToString());
            }
        }

        /// <summary>
        /// XOR clears a bit that the matching key-down set, so a Ctrl key-up is sent without
        /// ControlDown.
        /// </summary>
        public void SendKeyUpEvent(int virtualKey, uint flags, bool systemKey)
        {
            try
            {
                if (Browers == null || !Browers.IsBrowserInitialized)
                {
                    return;
                }
                //模拟shift,ctrl,alt
                switch (virtualKey)
                {
                    case 0xA2:
                    case 0xA3:
                        _modifiterKey ^= (uint)CefEventFlags.ControlDown;
                        break;
                    case 0xA0:
                    case 0xA1:
                        _modifiterKey ^= (uint)CefEventFlags.ShiftDown;
                        break;
                    case 0xA4:
                    case 0xA5:
                        _modifiterKey ^= (uint)CefEventFlags.AltDown;
                        break;
                }
                KeyEvent key = new KeyEvent();
                key.IsSystemKey = systemKey;
                key.Type = KeyEventType.KeyUp;
                key.WindowsKeyCode = virtualKey;
                key.Modifiers = (CefEventFlags)_modifiterKey;
                key.FocusOnEditableField = true;
                Browers.GetBrowser().GetHost().SendKeyEvent(key);

                // Enter (virtual key 13) is followed by a Char event with the same code, so the
                // page gets a character for it after the key-up.
                if (virtualKey == 13)
                {
                    KeyEvent ke = new KeyEvent();
                    ke.IsSystemKey = systemKey;
                    ke.Type = KeyEventType.Char;
                    ke.Modifiers = (CefEventFlags)_modifiterKey;
                    ke.WindowsKeyCode = virtualKey;
                    ke.FocusOnEditableField = true;
                    Browers.GetBrowser().GetHost().SendKeyEvent(ke);
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("exception=>" + e.ToString());
            }
        }

        /// <summary>
        /// message takes Win32 WM_ codes; any code not listed is ignored. Each event carries the
        /// held modifiers. A click always has a click count of 1.
        /// </summary>
        public void SendMouseEvent(uint message, int x, int y, uint flag)
        {
            try
            {
                if (Browers == null || !Browers.IsBrowserInitialized)
                {
                    return;
                }

                switch (message)
                {

                    // Example: flag 0x0001 gives _modifiterKey | LeftMouseButton, and flag 0 sends
                    // _modifiterKey alone.
                    case 0x0200: //WM_MOUSEMOVE
                        // The left-button flag only while MK_LBUTTON is in flag, so a plain move is
                        // not a drag.
                        CefSharp.MouseEvent mouse = new CefSharp.MouseEvent(x, y,
                            (CefSharp.CefEventFlags)(_modifiterKey |
                                ((flag & 0x0001) != 0 ? (uint)CefSharp.CefEventFlags.LeftMouseButton : 0)));
                        Browers.GetBrowser().GetHost().SendMouseMoveEvent(mouse, false);
                        break;
                    case 0x0201: //WM_LBUTTONDOWN
                        CefSharp.MouseEvent mouseDown = new CefSharp.MouseEvent(x, y,
                            (CefSharp.CefEventFlags)(_modifiterKey | (uint)CefSharp.CefEventFlags.LeftMouseButton));
                        Browers?.GetBrowser().GetHost().SendMouseClickEvent(mouseDown, CefSharp.MouseButtonType.Left, false, 1);
                        break;
                    case 0x0202: //WM_LBUTTONUP
                        CefSharp.MouseEvent mouseUp = new CefSharp.MouseEvent(x, y,
                                (CefSharp.CefEventFlags)(_modifiterKey | (uint)CefSharp.CefEventFlags.LeftMouseButton));
                        Browers?.GetBrowser().GetHost().SendMouseClickEvent(mouseUp, CefSharp.MouseButtonType.Left, true, 1);
                        break;
                    case 0x0204: //WM_RBUTTONDOWN
                        CefSharp.MouseEvent mouseRDown = new CefSharp.MouseEvent(x, y,
                            (CefSharp.CefEventFlags)(_modifiterKey | (uint)CefSharp.CefEventFlags.RightMouseButton));
                        Browers?.GetBrowser().GetHost().SendMouseClickEvent(mouseRDown, CefSharp.MouseButtonType.Right, false, 1);
                        break;
                    case 0x0205: //WM_RBUTTONUP
                        CefSharp.MouseEvent mouseRUp = new CefSharp.MouseEvent(x, y,
                               (CefSharp.CefEventFlags)(_modifiterKey | (uint)CefSharp.CefEventFlags.RightMouseButton));
                        Browers?.GetBrowser().GetHost().SendMouseClickEvent(mouseRUp, CefSharp.MouseButtonType.Right, true, 1);
                        break;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("exception=>" + e.ToString());
            }
        }

        public void SendMouseWheelEvent(int x, int y, int delta, uint flag)
        {
            try
            {
                if (Browers == null || !Browers.IsBrowserInitialized)
                {

                    return;

                }
                // Vertical only: delta goes as deltaY with deltaX 0, and no modifier flags are
                // attached.
                var me = new CefSharp.MouseEvent(x, y, CefSharp.CefEventFlags.None);
                Browers.GetBrowser().GetHost().SendMouseWheelEvent(me, 0, delta);
            }
            catch (Exception e)
            {
                LogHelper.LogError("exception=>" + e.ToString());
            }
        }

        public void SendPressEvent(string code, uint flags, bool systemKey)
        {
            try
            {
                if (Browers == null || !Browers.IsBrowserInitialized)
                {
                    return;
                }
                // A backspace as text is dropped; the page gets backspace from the key events.
                if (code == "\b")
                {
                    return;
                }
                // Commits the text with Range(-1, -1) as the replacement range and a relative
                // cursor position of 0.
                Browers.GetBrowser().GetHost().ImeCommitText(code, new CefSharp.Structs.Range(-1, -1), 0);
            }
            catch (Exception e)
            {
                LogHelper.LogError("exception=>" + e.ToString());
            }
        }


        #endregion

        #region webcontrol



        //浏览器动作
        public void Forward()
        {
            // These call the browser object directly, without the IsBrowserInitialized check that
            // the Send methods make.
            Browers.GetBrowser().Forward();
        }
        public void Back()
        {
            Browers.GetBrowser().Back();
        }
        public void Reload()
        {
            // false keeps the cache. Unlike refresh_Click, _lasterror is not cleared here.
            Browers.GetBrowser().Reload(false);
        }
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Positions are taken relative to this page and truncated to int.
            SendMouseWheelEvent((int)e.GetPosition(this).X, (int)e.GetPosition(this).Y, e.Delta,
                                GetMouseEventFlags(e));
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Preview events forward the key before child elements see it, and e.Handled is left
            // false so WPF keeps processing it. Key.System marks the key as a system key.
            SendKeyDownEvent(KeyInterop.VirtualKeyFromKey(e.Key), GetKeyEventFlags(e), e.Key == Key.System);
        }
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            SendKeyUpEvent(KeyInterop.VirtualKeyFromKey(e.Key), GetKeyEventFlags(e), e.Key == Key.System);
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            SendMouseEvent(0x0200, (int)e.GetPosition(this).X, (int)e.GetPosition(this).Y,
                               GetMouseEventFlags(e));
        }
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            _enter = true;
        }
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _enter = false;
            // Gives the normal cursor back once the pointer leaves the grid.
            Mouse.OverrideCursor = null;
        }
        private void OnMouseLButtonDown(object sender, MouseEventArgs e)
        {
            SendMouseEvent(0x0201, (int)e.GetPosition(this).X, (int)e.GetPosition(this).Y,
                                GetMouseEventFlags(e));

            //记住鼠标按下的点
            MouseDownPoint = e.GetPosition(this);
            MouseDownPoint.Y += 20;

            // Keyboard focus returns to the grid, so the next key events go through its preview
            // handlers. Marking the event handled stops it from going further.
            BrowerDropGrid.Focus();
            e.Handled = true;
        }

        private void OnMouseLButtonUp(object sender, MouseEventArgs e)
        {
            SendMouseEvent(0x0202, (int)e.GetPosition(this).X, (int)e.GetPosition(this).Y,
                                GetMouseEventFlags(e));
            BrowerDropGrid.Focus();
            // The override is cleared, and the next cursor change from the browser sets it again
            // while the pointer is over the grid.
            Mouse.OverrideCursor = null;
        }
        private void OnMouseRButtonDown(object sender, MouseEventArgs e)
        {
            // Focuses this page itself, not the grid, before the press is sent.
            Focus();
            SendMouseEvent(0x0204, (int)e.GetPosition(this).X, (int)e.GetPosition(this).Y, GetMouseEventFlags(e));
        }

        private void OnMouseRButtonUp(object sender, MouseEventArgs e)
        {
            SendMouseEvent(0x0205, (int)e.GetPosition(this).X, (int)e.GetPosition(this).Y,
                                GetMouseEventFlags(e));
        }

        private void OnTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Length != 0)
            {
                // Backspace and escape are skipped because they reach the page through the
                // key-down and key-up events.
                if (e.Text == "\b" || e.Text == "\u001B")
                {
                    return;
                }
                SendKeyPressEvent(e.Text, 0, false);
            }
        }
        /// <summary>
        /// Same commit as SendPressEvent, but with no backspace check and no try/catch, so an
        /// exception goes back to the WPF input handler.
        /// </summary>
        public void SendKeyPressEvent(string code, uint flags, bool systemKey)
        {

            if (Browers == null || !Browers.IsBrowserInitialized)
            {
                return;
            }
            Browers.GetBrowser().GetHost().ImeCommitText(code, new CefSharp.Structs.Range(-1, -1), 0);
        }
        /// <summary>
        /// Maps the integer cursor type from the display handler to a WPF cursor; any value not
        /// listed becomes Arrow. Example: 17 and 18 both give SizeNWSE, and 6 falls to the default
        /// Arrow.
        /// </summary>
        private Cursor TranslateCursor(int iCursorType)
        {
            Cursor result = null;

            switch (iCursorType)
            {

                case 0:
                    result = Cursors.Arrow;
                    break;
                case 1:
                    result = Cursors.Cross;
                    break;
                case 2:
                    result = Cursors.Hand;
                    break;
                case 3:
                    result = Cursors.IBeam;
                    break;
                case 4:
                    result = Cursors.Wait;
                    break;
                case 5:
                    result = Cursors.Help;
                    break;
                case 14:
                    result = Cursors.SizeNS;
                    break;
                case 15:
                    result = Cursors.SizeWE;
                    break;
                case 16:
                    result = Cursors.SizeNESW;
                    break;
                case 17:
                    result = Cursors.SizeNWSE;
                    break;
                case 18:
                    result = Cursors.SizeNWSE;
                    break;
                case 38:
                    result = Cursors.No;
                    break;
                default:
                    result = Cursors.Arrow;
                    break;

            }

            return result; ;
        }

        /// <summary>
        /// Raised by _dh, and not necessarily on the UI thread, so the override is queued through
        /// the dispatcher. Changes that come while the pointer is outside the grid are dropped.
        /// </summary>
        private void OnCursorChangeEvnet(int iCursorType)
        {
            try
            {
                if (!_enter)
                {
                    return;
                }

                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Mouse.OverrideCursor = TranslateCursor(iCursorType);
                });
            }
            catch (Exception e)
            {
                LogHelper.LogError("exception=>" + e.ToString());
            }
        }
        #endregion

    }
}
