// Stand-in for the browser engine CefSharp: no Chromium here; Initialize only records that it was called.
using System.Collections.Generic;

namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings)
        {
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public abstract class CefSettingsBase
    {
        public string CachePath { get; set; }
        public string Locale { get; set; }
        public string LogFile { get; set; }
        public string UserAgent { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }
}
