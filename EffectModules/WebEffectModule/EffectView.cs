/*
 * Shows a web effect in a Chromium browser control, loading the page named in a base64 JSON block
 * that the host sends with init or switch. The start and stop commands only show or hide the
 * control, and other commands are ignored.
 */
using CefSharp;
using CefSharp.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace EffectModules
{
    /// <summary>
    /// WebEffectModule_v1.0: shows in the browser control the page of the web effect its command
    /// carries (the web item as base64 of its JSON; EffectPath is the page).
    /// </summary>
    public class EffectView : UserControl
    {
        ChromiumWebBrowser _browser;

        public EffectView(int monitorIndex, string dllPath)
        {
            // CefSharp may be initialized only once per process, so a later view skips it.
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(new CefSettings());
            }
            _browser = new ChromiumWebBrowser();
            Content = _browser;
        }

        internal void NotifyEffect(Dictionary<string, object> cfg)
        {
            switch (cfg["command"].ToString())
            {
                case "init":
                    if (cfg.ContainsKey("infos")) Load(cfg["infos"].ToString());
                    break;
                case "switch":
                    if (cfg.ContainsKey("path")) Load(cfg["path"].ToString());
                    break;
                case "start":
                    Visibility = Visibility.Visible;
                    break;
                case "stop":
                case "exit":
                    Visibility = Visibility.Hidden;
                    break;
            }
        }

        void Load(string webInfo)
        {
            try
            {
                // Bad base64, bad JSON or a missing EffectPath throw and are ignored, leaving the
                // page already shown.
                using (var doc = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(webInfo))))
                {
                    string path = doc.RootElement.GetProperty("EffectPath").GetString();
                    // A local file becomes a file URI; anything else, such as a web address, is
                    // passed as it is.
                    _browser.Load(File.Exists(path) ? new Uri(path).AbsoluteUri : path);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
