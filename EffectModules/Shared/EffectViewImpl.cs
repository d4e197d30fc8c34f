/*
 * Keeps one view per guid and routes the host's commands to it by the cfg's guid; EffectView is
 * whichever one the module compiles with these files.
 */
using System.Collections.Generic;
using System.Windows;

namespace EffectModules
{
    /// <summary>
    /// The entry the host finds by name: one EffectView per guid, driven through NotifyEffect.
    /// </summary>
    public class EffectViewImpl
    {
        private static Dictionary<string, EffectView> _effectManger = new Dictionary<string, EffectView>();
        public static FrameworkElement CreateView(string guid, int monitorIndex, string dllPath)
        {
            // A repeated guid returns the existing view; its monitor index and dll path are not
            // updated.
            if (!_effectManger.ContainsKey(guid))
            {
                _effectManger[guid] = new EffectView(monitorIndex, dllPath);
            }
            return _effectManger[guid];
        }

        public static void NotifyEffect(Dictionary<string, object> cfg)
        {
            try
            {
                // Unknown guids are ignored, and any exception from the view is swallowed.
                if (cfg.ContainsKey("guid") && _effectManger.ContainsKey(cfg["guid"].ToString()))
                {
                    _effectManger[cfg["guid"].ToString()].NotifyEffect(cfg);
                }
            }
            catch
            {
            }
        }
    }
}
