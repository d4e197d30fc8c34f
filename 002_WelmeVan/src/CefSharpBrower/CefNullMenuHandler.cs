using CefSharp;

namespace WelmeVan.CefSharpBrower
{
    /// <summary>
    /// Shows no context menu in the browser.
    /// </summary>
    public class CefNullMenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            model.Clear();
        }
    }
}
