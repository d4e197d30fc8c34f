using System;
using CefSharp;
using CefSharp.Structs;

namespace WelmeVan.CefSharpBrower
{
    /// <summary>
    /// Reports the page's cursor changes, as the engine's cursor type number, through
    /// CursorChangeEvnet.
    /// </summary>
    public class CefDisplayHandler : IDisplayHandler
    {
        public event Action<int> CursorChangeEvnet;

        public bool OnCursorChange(IWebBrowser chromiumWebBrowser, IBrowser browser, IntPtr cursor, CursorType type, CursorInfo customCursorInfo)
        {
            CursorChangeEvnet?.Invoke((int)type);
            // Not handled here: the browser keeps its own cursor handling too.
            return false;
        }
    }
}
