using ColkFx.UI;

namespace DefaultPluginModule.ViewModel
{
    /// <summary>
    /// Host state shared by every clock of the plugin: the DPI scales and whether it runs in a floating
    /// window, set by the "init" command.
    /// </summary>
    public class EffectViewModel : ViewModelBase
    {
        public static EffectViewModel Instance { get; } = new EffectViewModel();

        double _mainDpi = 1;
        double _curDpi = 1;
        bool _bCurFloatWindow = false;

        public double MainDpi
        {
            get { return _mainDpi; }
            set { Set("MainDpi", ref _mainDpi, value); }
        }
        public double CurDpi
        {
            get { return _curDpi; }
            set { Set("CurDpi", ref _curDpi, value); }
        }
        public bool bCurFloatWindow
        {
            get { return _bCurFloatWindow; }
            set { Set("bCurFloatWindow", ref _bCurFloatWindow, value); }
        }
    }
}
