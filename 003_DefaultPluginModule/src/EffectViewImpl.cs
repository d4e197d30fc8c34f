/*
 * Keeps one EffectView per guid in a static dictionary shared by all callers: CreateView returns
 * the stored view for a known guid or creates and stores a new one. NotifyEffect forwards a
 * command to the view named by its "guid" entry.
 */
using System.Collections.Generic;
using System.Windows;
using CydeRel;

namespace DefaultPluginModule
{
    public class EffectViewImpl
    {
        private static Dictionary<string,  EffectView> _effectManger = new Dictionary<string, EffectView>();
        public static FrameworkElement? CreateView(string guid, int monitorIndex, string dllPath)
        {
            if(_effectManger.ContainsKey(guid))
            {
                return _effectManger[guid];
            }
            _effectManger[guid] = new EffectView(monitorIndex, dllPath);
            return _effectManger[guid];
        }

        public static void NotifyEffect(Dictionary<string, object> cfg)
        {
            try
            {
                // Commands without a guid or with an unknown guid are ignored; any exception,
                // including one from a null cfg, is swallowed.
                if (!cfg.ContainsKey("guid")) return;
                string guid = cfg["guid"].ToString();
                if (_effectManger.ContainsKey(guid))
                {
                    _effectManger[guid]?.NotifyEffect(cfg);
                }
            }
            catch
            {

            }
        }
    }
}
