/*
 * Holds the display state of one clock as bindable properties, each setter passing its own
 * property name to Set. The two opacity setters also raise the names of their derived values when
 * Set returns true, because dOpacity and dShadowOpacity are computed from the percent fields and
 * have no setter of their own. The field initializers are what a clock holds before any setting is
 * assigned: date and time shown, week and ante hidden, sizes 24 and 60, full opacity, and a shadow
 * direction of 315 with depth, opacity and blur at 0.
 */
using System;
using System.Windows;
using ColkFx.UI;

namespace DefaultPluginModule.ViewModel
{
    /// <summary>
    /// DataContext of one clock (DefaultPluginModuleCtrl): what it shows and how, as set by OnValueChange.
    /// Opacities are kept in percent; dOpacity and dShadowOpacity give them to WPF as 0 to 1.
    /// </summary>
    public class TimesViewModel : ViewModelBase
    {
        /// <summary>
        /// One System.Drawing.FontConverter per clock, reachable from bindings; it converts
        /// System.Drawing.Font values to and from other types such as strings.
        /// </summary>
        public System.Drawing.FontConverter FontConverter { get; } = new System.Drawing.FontConverter();
        /// <summary>
        /// Taken once when the view model is built; it stays that time until CurDateTime is
        /// assigned.
        /// </summary>
        DateTime _CurDateTime = DateTime.Now;
        bool _bShowDate = true;
        bool _bShowTime = true;
        bool _bShowWeek = false;
        bool _bShowAnte = false;
        bool _bFirstShowTime = true;
        bool _bFirstShowAnte = false;
        string _sDateFormat = "";
        string _sTimeFormat = "";
        /// <summary>
        /// The integer format choices all start at 0, while the format strings above start empty.
        /// </summary>
        int _iDateFomrat = 0;
        int _iTimeFomrat = 0;
        int _iWeekFormat = 0;
        int _iAnteFomrat = 0;
        string _sShowDateTime1 = "";
        string _sShowDateTime2 = "";
        /// <summary>
        /// Stays null until a font is assigned, so anything reading showfont must allow for no
        /// font.
        /// </summary>
        System.Drawing.Font _showfont = null;
        /// <summary>
        /// All colours are held as strings and start empty, so a binding that converts them gets an
        /// empty string until a colour is set.
        /// </summary>
        string _backColor = "";
        string _diyBackColor = "";
        string _txtColor = "";
        string _DateColor = "";
        string _TimeColor = "";
        /// <summary>
        /// float, the same type System.Drawing.Font uses for its size.
        /// </summary>
        float _fDateFontSize = 24;
        float _fTimeFontSize = 60;
        /// <summary>
        /// Starts at 100, so dOpacity reads 1.0 and the clock is fully opaque until changed.
        /// </summary>
        int _iOpacity = 100;
        string _ShadowColor = "";
        int _iShadowDirection = 315;
        int _iShadowDepth = 0;
        /// <summary>
        /// 0 gives dShadowOpacity 0.0, so anything bound to it starts fully transparent, whatever
        /// ShadowColor holds.
        /// </summary>
        int _iShadowOpacity = 0;
        int _iShadowBlurRadius = 0;
        /// <summary>
        /// Thickness is a struct: Margin.Left = 5 does not compile, so one side is changed by
        /// assigning a whole new Thickness to Margin.
        /// </summary>
        Thickness _Margin = new Thickness(0);

        public DateTime CurDateTime
        {
            get { return _CurDateTime; }
            set { Set("CurDateTime", ref _CurDateTime, value); }
        }
        public bool bShowDate
        {
            get { return _bShowDate; }
            set { Set("bShowDate", ref _bShowDate, value); }
        }
        public bool bShowTime
        {
            get { return _bShowTime; }
            set { Set("bShowTime", ref _bShowTime, value); }
        }
        public bool bShowWeek
        {
            get { return _bShowWeek; }
            set { Set("bShowWeek", ref _bShowWeek, value); }
        }
        public bool bShowAnte
        {
            get { return _bShowAnte; }
            set { Set("bShowAnte", ref _bShowAnte, value); }
        }
        public bool bFirstShowTime
        {
            get { return _bFirstShowTime; }
            set { Set("bFirstShowTime", ref _bFirstShowTime, value); }
        }
        public bool bFirstShowAnte
        {
            get { return _bFirstShowAnte; }
            set { Set("bFirstShowAnte", ref _bFirstShowAnte, value); }
        }
        public string sDateFormat
        {
            get { return _sDateFormat; }
            set { Set("sDateFormat", ref _sDateFormat, value); }
        }
        public string sTimeFormat
        {
            get { return _sTimeFormat; }
            set { Set("sTimeFormat", ref _sTimeFormat, value); }
        }
        public int iDateFomrat
        {
            get { return _iDateFomrat; }
            set { Set("iDateFomrat", ref _iDateFomrat, value); }
        }
        public int iTimeFomrat
        {
            get { return _iTimeFomrat; }
            set { Set("iTimeFomrat", ref _iTimeFomrat, value); }
        }
        public int iWeekFormat
        {
            get { return _iWeekFormat; }
            set { Set("iWeekFormat", ref _iWeekFormat, value); }
        }
        public int iAnteFomrat
        {
            get { return _iAnteFomrat; }
            set { Set("iAnteFomrat", ref _iAnteFomrat, value); }
        }
        public string sShowDateTime1
        {
            get { return _sShowDateTime1; }
            set { Set("sShowDateTime1", ref _sShowDateTime1, value); }
        }
        public string sShowDateTime2
        {
            get { return _sShowDateTime2; }
            set { Set("sShowDateTime2", ref _sShowDateTime2, value); }
        }
        public System.Drawing.Font showfont
        {
            get { return _showfont; }
            set { Set("showfont", ref _showfont, value); }
        }
        public string backColor
        {
            get { return _backColor; }
            set { Set("backColor", ref _backColor, value); }
        }
        public string diyBackColor
        {
            get { return _diyBackColor; }
            set { Set("diyBackColor", ref _diyBackColor, value); }
        }
        public string txtColor
        {
            get { return _txtColor; }
            set { Set("txtColor", ref _txtColor, value); }
        }
        public string DateColor
        {
            get { return _DateColor; }
            set { Set("DateColor", ref _DateColor, value); }
        }
        public string TimeColor
        {
            get { return _TimeColor; }
            set { Set("TimeColor", ref _TimeColor, value); }
        }
        public float fDateFontSize
        {
            get { return _fDateFontSize; }
            set { Set("fDateFontSize", ref _fDateFontSize, value); }
        }
        public float fTimeFontSize
        {
            get { return _fTimeFontSize; }
            set { Set("fTimeFontSize", ref _fTimeFontSize, value); }
        }
        public int iOpacity
        {
            get { return _iOpacity; }
            // dOpacity is raised only when Set returns true; e.g. 100 to 50 raises iOpacity and
            // dOpacity, after which dOpacity reads 0.5.
            set { if (Set("iOpacity", ref _iOpacity, value)) RaisePropertyChanged("dOpacity"); }
        }
        /// <summary>
        /// Dividing by 100.0 keeps the fraction: 75 gives 0.75, where integer division 75 / 100
        /// would give 0.
        /// </summary>
        public double dOpacity => _iOpacity / 100.0;
        public string ShadowColor
        {
            get { return _ShadowColor; }
            set { Set("ShadowColor", ref _ShadowColor, value); }
        }
        public int iShadowDirection
        {
            get { return _iShadowDirection; }
            set { Set("iShadowDirection", ref _iShadowDirection, value); }
        }
        public int iShadowDepth
        {
            get { return _iShadowDepth; }
            set { Set("iShadowDepth", ref _iShadowDepth, value); }
        }
        public int iShadowOpacity
        {
            get { return _iShadowOpacity; }
            // Same pattern as iOpacity: dShadowOpacity is raised only when Set returns true.
            set { if (Set("iShadowOpacity", ref _iShadowOpacity, value)) RaisePropertyChanged("dShadowOpacity"); }
        }
        /// <summary>
        /// e.g. 40 gives 0.4; values outside 0 to 100 pass through unclamped.
        /// </summary>
        public double dShadowOpacity => _iShadowOpacity / 100.0;
        public int iShadowBlurRadius
        {
            get { return _iShadowBlurRadius; }
            set { Set("iShadowBlurRadius", ref _iShadowBlurRadius, value); }
        }
        public Thickness Margin
        {
            get { return _Margin; }
            set { Set("Margin", ref _Margin, value); }
        }
    }
}
