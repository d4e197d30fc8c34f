// Stand-in for the browser engine CefSharp: the browser, host, event and input types the code names; the host sends nowhere.
using System;

namespace CefSharp
{
    public interface IWebBrowser
    {
        string Address { get; set; }
        void Load(string url);
    }

    public interface IBrowser
    {
        bool IsLoading { get; }
        void Back();
        void Forward();
        void Reload(bool ignoreCache = false);
        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        void SendKeyEvent(KeyEvent keyEvent);
        void SendMouseMoveEvent(MouseEvent mouseEvent, bool mouseLeave);
        void SendMouseClickEvent(MouseEvent mouseEvent, MouseButtonType mouseButtonType, bool mouseUp, int clickCount);
        void SendMouseWheelEvent(MouseEvent mouseEvent, int deltaX, int deltaY);
        void ImeCommitText(string text, Structs.Range replacementRange, int relativeCursorPos);
    }

    public interface IFrame
    {
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
    }

    public interface IDisplayHandler
    {
        bool OnCursorChange(IWebBrowser chromiumWebBrowser, IBrowser browser, IntPtr cursor, CursorType type, Structs.CursorInfo customCursorInfo);
    }

    public enum CursorType
    {
        Pointer = 0,
        Cross,
        Hand,
        IBeam,
        Wait,
        Help,
    }

    [Flags]
    public enum CefEventFlags : uint
    {
        None = 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
        LeftMouseButton = 1 << 4,
        RightMouseButton = 1 << 6,
    }

    /// <summary>
    /// This stub has no RawKeyDown, so KeyDown is 0, KeyUp 1 and Char 2; in CefSharp RawKeyDown is
    /// 0 and KeyDown, KeyUp and Char are 1 to 3.
    /// </summary>
    public enum KeyEventType
    {
        KeyDown,
        KeyUp,
        Char,
    }

    public struct KeyEvent
    {
        public KeyEventType Type { get; set; }
        public CefEventFlags Modifiers { get; set; }
        public int WindowsKeyCode { get; set; }
        public bool IsSystemKey { get; set; }
        public bool FocusOnEditableField { get; set; }
    }

    public struct MouseEvent
    {
        public MouseEvent(int x, int y, CefEventFlags modifiers)
        {
            X = x;
            Y = y;
            Modifiers = modifiers;
        }

        public int X { get; }
        public int Y { get; }
        public CefEventFlags Modifiers { get; }
    }

    /// <summary>
    /// This stub has no Middle, so Right is 1; in CefSharp Left, Middle and Right are 0, 1 and 2.
    /// </summary>
    public enum MouseButtonType
    {
        Left = 0,
        Right,
    }

    public enum CefErrorCode
    {
        TimedOut = -7,
        ConnectionFailed = -104,
        NameNotResolved = -105,
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(CefErrorCode errorCode, string failedUrl)
        {
            ErrorCode = errorCode;
            FailedUrl = failedUrl;
        }

        public CefErrorCode ErrorCode { get; }
        public string FailedUrl { get; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

namespace CefSharp.Structs
{
    public struct Range
    {
        public Range(int from, int to)
        {
            From = from;
            To = to;
        }

        public int From { get; }
        public int To { get; }
    }

    /// <summary>A custom cursor's image; the stand-in never has one.</summary>
    public struct CursorInfo
    {
    }
}
