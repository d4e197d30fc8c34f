using System;
using CefSharp;
using CefSharp.Wpf;
using RenvaNia;

namespace WelmeVan.CefSharpBrower
{
    /// <summary>
    /// Sets the browser engine up once for the process, before the first ChromiumWebBrowser.
    /// </summary>
    public class CefSharpHelp
    {
        private static readonly Lazy<CefSharpHelp> _lazyInstance = new Lazy<CefSharpHelp>();

        public static CefSharpHelp Instance => _lazyInstance.Value;

        /// <summary>
        /// An empty cache path keeps the browser cache in the app-data folder.
        /// </summary>
        public void Initialize(string cachePath)
        {
            if (Cef.IsInitialized)
            {
                return;
            }
            CefSettings settings = new CefSettings();
            settings.CachePath = string.IsNullOrEmpty(cachePath) ? AssistTools.Instance.GetAppdataPath("WelmeVan\\CefCache") : cachePath;
            Cef.Initialize(settings);
        }
    }
}
