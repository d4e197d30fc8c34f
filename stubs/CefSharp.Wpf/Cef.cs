// Stand-in for the browser engine CefSharp: no Chromium here; Initialize only records that it was called.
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
    }

    public abstract class CefSettingsBase
    {
        public string CachePath { get; set; }
        public string UserAgent { get; set; }
    }
}
