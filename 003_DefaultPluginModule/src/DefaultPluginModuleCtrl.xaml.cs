/*
 * Shows one configurable date and time clock whose text, colors, fonts, shadow, rotation and pivot
 * shader come from string key/value settings. OnValueChange parses each setting into the control's
 * own TimesViewModel (its DataContext) or into local fields. It then either queues RefreshPostion,
 * when the setting affects layout, or rebuilds the text through UpdateDateTime. OnTimer, called
 * repeatedly by its owner, advances the rotate and pivot animations and, about once a second,
 * stamps the current time and rebuilds the two display strings. RefreshPostion sizes and offsets
 * the control from the stored layout string and aligns the inner plugInfo element; it runs after
 * Loaded, on each size change and after layout-affecting settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
namespace DefaultPluginModule
{


    public partial class DefaultPluginModuleCtrl : UserControl
    {
        /// <summary>
        /// Last z-index applied by SetZIndex; read back through GetZIndex so the owner can take the
        /// maximum over all its controls.
        /// </summary>
        private int _curZIndex = 0;
        /// <summary>
        /// Each control owns its own view model, so settings pushed to one clock never reach
        /// another; setting it as DataContext lets the XAML bindings read the strings, colors and
        /// sizes written here.
        /// </summary>
        DefaultPluginModule.ViewModel.TimesViewModel vm = new DefaultPluginModule.ViewModel.TimesViewModel();
        //描述速度
        public double _curSpeed = 0.03;
        /// <summary>
        /// MinWidth and MinHeight of 1 keep the control at least one unit in each direction; Loaded
        /// finishes the transform setup and SizeChanged re-runs the layout.
        /// </summary>
        public DefaultPluginModuleCtrl()
        {
            InitializeComponent();
            this.MinWidth = 1;
            this.MinHeight = 1;

            this.Loaded += OnLoaded;
            this.SizeChanged += OnSizeChanged;
            this.DataContext = vm;
        }

        /// <summary>
        /// Origin (0.5, 0.5) makes the text rotate about its center. The transform and shader
        /// objects are attached once here; later code only changes their Angle, PivotAmount and
        /// Edge, which updates the rendered element without reassigning them.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
            plugInfo.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            plugInfo.RenderTransform = _rotateTime;
            plugInfo.Effect = _pivotEffectTime;

            RefreshPostion();
        }

        //位置
        public Point3D _orgPoint = new Point3D(0, 0, 0);
        public Thickness _thickness = new Thickness(0, 0, 0, 0);

        public void Init()
        {

        }

        /// <summary>
        /// Each animation keeps a base value (set by the Angle or Pivot key) and an animation
        /// setting string; OnTimer advances them only while IsPowerOn is true, and otherwise the
        /// base value is applied directly.
        /// </summary>
        private EffectConfigModule.SettingHelp.AnimationDefault _rotateAnimation = new EffectConfigModule.SettingHelp.AnimationDefault(30);
        private EffectConfigModule.SettingHelp.AnimationDefault _pivotAnimation = new EffectConfigModule.SettingHelp.AnimationDefault(30);

        private Size _showSize = new Size(100, 100);
        private System.Windows.Point _showPoint = new System.Windows.Point(0.0, 0.0);

        private readonly RotateTransform _rotateTime = new RotateTransform();
        private DefaultPluginModule.Shaders.PivotEffect _pivotEffectTime = new DefaultPluginModule.Shaders.PivotEffect();
        /// <summary>
        /// Raw layout string from the Layout key, handed unchanged to GetNewLayouInfo on every
        /// refresh; empty until that key arrives.
        /// </summary>
        public string _lastLayout = "";

        /// <summary>
        /// Custom format strings from DateFomratText and TimeFomratText, kept so that setting the
        /// date or time format number to 0 (or any unlisted number) can restore them.
        /// </summary>
        string _sDateFomrat = "";
        string _sTimeFomrat = "";

        /// <summary>
        /// Alignment codes for plugInfo inside the control: 0 means left or top, 2 means right or
        /// bottom, anything else (including this default of 1) means center.
        /// </summary>
        int _horValue = 1;
        int _verValue = 1;


        /// <summary>
        /// Three blocks of seven day names, each starting at Sunday so DayOfWeek (Sunday = 0)
        /// indexes straight into a block: offset 0 is full English, 7 abbreviated English, 14
        /// Chinese.
        /// </summary>
        private static string[] weekFormat = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday",
        "Sun.", "Mon.", "Tue.", "Wed.", "Thu.", "Fri.", "Sat.",
        "星期日","星期一","星期二","星期三","星期四","星期五","星期六"};

        private readonly string _updateTimeKey = "UpdateTime" + Guid.NewGuid().ToString();

        /// <summary>
        /// Five AM/PM pairs; UpdateDateTime picks the pair by format number and the member by hour,
        /// index = 2 × (format − 1) + (hour ≥ 12 ? 1 : 0).
        /// </summary>
        private static string[] AnteFormat = new string[] { "AM", "PM", "Am", "Pm", "am", "pm", "A.", "P.", "上午", "下午" };
        /// <summary>
        /// The three checks run on the calling thread, but the updates are queued on the
        /// application dispatcher because the transform and shader are WPF objects tied to the UI
        /// thread. Nothing is queued when no animation is on and the one-second interval has not
        /// elapsed.
        /// </summary>
        public void OnTimer()
        {
            // Keyed per instance, so every control updates its own clock once a second.
            bool doUpdateTime = CydeRel.TimeHelp.CheckOperateInterval(_updateTimeKey, 1000);
            if (_rotateAnimation.IsPowerOn() || _pivotAnimation.IsPowerOn() || doUpdateTime)
            {
                Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    if (_rotateAnimation.IsPowerOn())
                    {
                        _rotateAnimation.NextTick();
                        // Not negated again: the Angle case already stores the negated base value.
                        _rotateTime.Angle = Math.Round(_rotateAnimation.GetCurValue(), 1);
                    }

                    if (_pivotAnimation.IsPowerOn())
                    {
                        _pivotAnimation.NextTick();
                        // The animated value goes through SetPivot like the base value, so its
                        // sign still picks the shader edge.
                        SetPivot(_pivotAnimation.GetCurValue());
                    }

                    if (doUpdateTime)
                    {
                        // CurDateTime must be stamped first: UpdateDateTime formats from
                        // vm.CurDateTime, not from DateTime.Now.
                        this.vm.CurDateTime = DateTime.Now;
                        UpdateDateTime();
                    }
                });

            }
        }

        void UpdateDateTime()
        {
            string sYMDTime = "";
            string sHmsTime = "";
            DateTime time = vm.CurDateTime;

            if (vm.bShowDate)
            {
                string sYMDTimeFormat = vm.sDateFormat;
                // An empty format falls back to yyyy/MM/dd; a format that DateTime.ToString
                // rejects throws FormatException, which is swallowed here, leaving the date part
                // empty while the week name can still be appended.
                try
                {
                    if (string.IsNullOrEmpty(sYMDTimeFormat))
                    {
                        sYMDTimeFormat = "yyyy/MM/dd";
                    }
                    sYMDTime = vm.CurDateTime.ToString(sYMDTimeFormat);
                }
                catch
                {

                }

                if (vm.bShowWeek)
                {
                    sYMDTime += ", ";
                    // DayOfWeek runs from 0 (Sunday) to 6, so adding a block offset stays inside
                    // the 21-entry table; Wednesday (3) with format 2 reads index 10, "Wed.".
                    int day = (int)time.DayOfWeek;
                    switch (vm.iWeekFormat)
                    {
                        case 1: sYMDTime += weekFormat[day + 0]; break;
                        case 2: sYMDTime += weekFormat[day + 7]; break;
                        case 3: sYMDTime += weekFormat[day + 14]; break;
                        default:
                            // Format 0 or any number above 3 uses "dddd", the full day name of the
                            // current culture.
                            sYMDTime += time.ToString("dddd");
                            break;
                    }
                }
            }

            if (vm.bShowTime)
            {
                string sTimeFomrat = vm.sTimeFormat;

                // An empty time format falls back to HH:mm:ss; a rejected one leaves the time part
                // empty, though the ante text can still be added.
                try
                {
                    if (string.IsNullOrEmpty(sTimeFomrat))
                    {
                        sTimeFomrat = "HH:mm:ss";
                    }
                    sHmsTime = time.ToString(sTimeFomrat);
                }
                catch
                {

                }

                if (vm.bShowAnte)
                {
                    //目前ante就是那几个上午、下午的文案
                    string sAnte = "";
                    // Hours 12 to 23 select the second entry of a pair. Example: format 2 at 14:00
                    // gives index 1 + 2 = 3, "Pm"; at 09:00 it gives index 2, "Am".
                    int anteindex = time.Hour >= 12 ? 1 : 0;
                    switch (vm.iAnteFomrat)
                    {
                        case 1: sAnte += AnteFormat[anteindex + 0]; break;
                        case 2: sAnte += AnteFormat[anteindex + 2]; break;
                        case 3: sAnte += AnteFormat[anteindex + 4]; break;
                        case 4: sAnte += AnteFormat[anteindex + 6]; break;
                        case 5: sAnte += AnteFormat[anteindex + 8]; break;
                        default:
                            // Any other format number uses "tt", the current culture's AM/PM
                            // designator, which may be an empty string in some cultures.
                            sAnte += time.ToString("tt");
                            break;
                    }

                    if (vm.bFirstShowAnte)
                    {//在前面显示
                        sHmsTime = sAnte + " " + sHmsTime;
                    }
                    else
                    {//在后面显示
                        sHmsTime += " " + sAnte;
                    }
                }
            }

            // True puts the time in sShowDateTime1 and the date in sShowDateTime2; false swaps
            // them.
            if (vm.bFirstShowTime)
            {
                vm.sShowDateTime1 = sHmsTime;
                vm.sShowDateTime2 = sYMDTime;
            }
            else
            {
                vm.sShowDateTime2 = sHmsTime;
                vm.sShowDateTime1 = sYMDTime;
            }
        }

        //当前速率
        public double _curAutoHueSpeed = 0.01;
        /// <summary>
        /// Applies one setting by key. Numbers and booleans go through int.Parse, float.Parse and
        /// bool.Parse, which throw on malformed text and are not caught here; float.Parse also
        /// follows the current culture's decimal separator. Unknown keys change nothing but still
        /// trigger a text rebuild. Layout, format and alignment keys set bRefresh, which queues
        /// RefreshPostion on the dispatcher instead of rebuilding the text at once.
        /// </summary>
        public void OnValueChange(string key, string value)
        {
            bool bRefresh = false;
            switch (key)
            {
                case "zIndex":
                    SetZIndex(int.Parse(value));
                    break;
                case "Layout":
                    _lastLayout = value;
                    bRefresh = true;
                    break;
                case "ShowDate":
                    vm.bShowDate = bool.Parse(value);
                    break;
                case "ShowTime":
                    vm.bShowTime = bool.Parse(value);
                    break;
                case "ShowFont":
                    // The `as` cast stores null when the converter returns anything other than a
                    // System.Drawing.Font.
                    vm.showfont = vm.FontConverter.ConvertFromString(value) as System.Drawing.Font;
                    break;
                case "BackColor":
                    vm.backColor = value;
                    break;
                case "DiyBackColor":
                    vm.diyBackColor = value;
                    break;
                case "DiyFontColor":
                    vm.txtColor = value;
                    break;
                case "DateFontColor":
                    vm.DateColor = value;
                    break;
                case "TimeFontColor":
                    vm.TimeColor = value;
                    break;
                case "DateFontSize":
                    vm.fDateFontSize = float.Parse(value);
                    // The size is divided by the DPI scale of the window hosting the effect:
                    // MainDpi for the main window, CurDpi for a floating window. Example: "24"
                    // with MainDpi 1.5 and no floating window gives 16. A scale of exactly 1 skips
                    // the division.
                    if(!DefaultPluginModule.ViewModel.EffectViewModel.Instance.bCurFloatWindow && DefaultPluginModule.ViewModel.EffectViewModel.Instance.MainDpi != 1)
                    {
                        vm.fDateFontSize = vm.fDateFontSize / (float)DefaultPluginModule.ViewModel.EffectViewModel.Instance.MainDpi;
                    }
                    else if(DefaultPluginModule.ViewModel.EffectViewModel.Instance.bCurFloatWindow && DefaultPluginModule.ViewModel.EffectViewModel.Instance.CurDpi != 1)
                    {
                        vm.fDateFontSize = vm.fDateFontSize / (float)DefaultPluginModule.ViewModel.EffectViewModel.Instance.CurDpi;
                    }
                    // UpdateLayout forces an immediate measure and arrange so sizes reflect the
                    // new font before anything else reads them.
                    DateTxt.UpdateLayout();
                    plugInfo.UpdateLayout();
                    break;
                case "TimeFontSize":
                    vm.fTimeFontSize = float.Parse(value);
                    if (!DefaultPluginModule.ViewModel.EffectViewModel.Instance.bCurFloatWindow && DefaultPluginModule.ViewModel.EffectViewModel.Instance.MainDpi != 1)
                    {
                        vm.fTimeFontSize = vm.fTimeFontSize / (float)DefaultPluginModule.ViewModel.EffectViewModel.Instance.MainDpi;
                    }
                    else if (DefaultPluginModule.ViewModel.EffectViewModel.Instance.bCurFloatWindow && DefaultPluginModule.ViewModel.EffectViewModel.Instance.CurDpi != 1)
                    {
                        vm.fTimeFontSize = vm.fTimeFontSize / (float)DefaultPluginModule.ViewModel.EffectViewModel.Instance.CurDpi;
                    }
                    TimeTxt.UpdateLayout();
                    plugInfo.UpdateLayout();
                    break;
                case "FontOpacity":
                    // The value is stored inverted: "30" becomes 70 and "0" becomes 100;
                    // ShadowOpacity follows the same rule.
                    vm.iOpacity = 100 - int.Parse(value);
                    break;
                case "ShadowColor":
                    vm.ShadowColor = value;
                    break;
                case "ShadowDirection":
                    vm.iShadowDirection = int.Parse(value);
                    break;
                case "ShadowDepth":
                    vm.iShadowDepth = int.Parse(value);
                    break;
                case "ShadowOpacity":
                    vm.iShadowOpacity = 100 - int.Parse(value);
                    break;
                case "ShadowBlurRadius":
                    vm.iShadowBlurRadius = int.Parse(value);
                    break;
                case "DateFomrat":
                    {
                        vm.iDateFomrat = int.Parse(value);
                        // Numbers 1 to 6 pick fixed patterns; 0 or any other number uses the
                        // custom text last received through DateFomratText. If that text has not
                        // arrived yet, sDateFormat becomes empty and UpdateDateTime falls back to
                        // yyyy/MM/dd.
                        switch (vm.iDateFomrat)
                        {
                            case 1: vm.sDateFormat = "yyyy/MM/dd"; break;
                            case 2: vm.sDateFormat = "yyyy-MM-dd"; break;
                            case 3: vm.sDateFormat = "yyyy年MM月dd日"; break;
                            case 4: vm.sDateFormat = "MM/dd"; break;
                            case 5: vm.sDateFormat = "MM-dd"; break;
                            case 6: vm.sDateFormat = "MM月dd日"; break;
                            default:
                                vm.sDateFormat = _sDateFomrat;
                                break;
                        }
                        bRefresh = true;
                    }
                    break;
                case "TimeFomrat":
                    {
                        vm.iTimeFomrat = int.Parse(value);
                        // Numbers 1 to 4 pick fixed patterns ("h" is 12-hour without a leading
                        // zero); any other number uses the custom text, and an empty one falls
                        // back to HH:mm:ss.
                        switch (vm.iTimeFomrat)
                        {
                            case 1: vm.sTimeFormat = "HH:mm:ss"; break;
                            case 2: vm.sTimeFormat = "h:mm:ss"; break;
                            case 3: vm.sTimeFormat = "HH:mm"; break;
                            case 4: vm.sTimeFormat = "h:mm"; break;
                            default:
                                vm.sTimeFormat = _sTimeFomrat;
                                break;
                        }
                        bRefresh = true;
                    }
                    break;
                case "DateFomratText":
                    {
                        _sDateFomrat = value;
                        //当为用户自定义的时候，采用自定义的格式化字符串
                        if (vm.iDateFomrat == 0)
                        {
                            vm.sDateFormat = _sDateFomrat;
                            bRefresh = true;
                        }
                    }
                    break;
                case "TimeFomratText":
                    {
                        _sTimeFomrat = value;
                        //当为用户自定义的时候，采用自定义的格式化字符串
                        if (vm.iTimeFomrat == 0)
                        {
                            vm.sTimeFormat = _sTimeFomrat;
                            bRefresh = true;
                        }
                    }
                    break;
                case "ShowWeek":
                    vm.bShowWeek = bool.Parse(value) ;
                    break;
                case "WeekFomrat":
                    vm.iWeekFormat = int.Parse(value) ;
                    break;
                case "ShowAnte":
                    vm.bShowAnte = bool.Parse(value) ;
                    break;
                case "AnteFomrat":
                    vm.iAnteFomrat = int.Parse(value ) ;
                    break;
                case "FirstTime":
                    vm.bFirstShowTime = bool.Parse(value);
                    break;
                case "FirstAnte":
                    vm.bFirstShowAnte = bool.Parse(value) ;
                    break;

                //特效通用属性项 作位置大小调整的辅助参数
                case "HorizontalAlignment":
                    // Only stored here; RefreshPostion reads it to align plugInfo.
                    _horValue = int.Parse(value);
                    bRefresh = true;
                    break;
                case "VerticalAlignment":
                    _verValue = int.Parse(value);
                    bRefresh = true;
                    break;
                case "Margin":
                    // Stored in the view model only; the control's own Margin is set from the
                    // layout string in RefreshPostion.
                    vm.Margin = EffectConfigModule.SettingHelp.SliderListHelp.ValsToThickness(value, 1);
                    bRefresh = true;
                    break;
                case "Angle": //基础值
                    // The angle is stored negated, so a setting of 30 becomes a base of −30
                    // degrees, which WPF draws as a counter-clockwise turn. It is applied at once
                    // only while no rotate animation runs; otherwise OnTimer owns the angle.
                    _rotateAnimation.SetOrgValue(-double.Parse(value));
                    if (!_rotateAnimation.IsPowerOn())
                    {
                        _rotateTime.Angle = Math.Round(_rotateAnimation.GetOrgValue(), 1);
                    }
                    break;
                case "Pivot":
                    // Same base-value pattern as Angle, but without negation; the sign is passed
                    // on to SetPivot.
                    _pivotAnimation.SetOrgValue(double.Parse(value));
                    if (!_pivotAnimation.IsPowerOn())
                    {
                        SetPivot(_pivotAnimation.GetOrgValue());
                    }
                    SetPivot(double.Parse(value) );
                    break;

                //动画更新相关 注意.OnTime 只更新代理动画、动态动画，不影响基础值

                case "RotateAnimation":
                    // A new setting may switch the animation off; the angle then returns to the
                    // base value so no animated value stays on screen.
                    _rotateAnimation.SetAnimationSetting(value);
                    if (!_rotateAnimation.IsPowerOn())
                    {
                        _rotateTime.Angle = Math.Round(_rotateAnimation.GetOrgValue(), 1);
                    }
                    RestAnimation();
                    break;

                case "PivotAnimation":
                    _pivotAnimation.SetAnimationSetting(value);
                    if (!_pivotAnimation.IsPowerOn())
                    {
                        SetPivot(_pivotAnimation.GetOrgValue());
                    }
                    RestAnimation();
                    break;
            }
            if (bRefresh)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    RefreshPostion();
                });
            }
            else
            {
                UpdateDateTime();
            }
        }


        /// <summary>
        /// The sign picks the edge the shader pivots on and the magnitude divided by 1000 becomes
        /// PivotAmount: −250 gives 0.25 on edge −0.5, 400 gives 0.4 on edge 0.5, and 0 gives 0 on
        /// edge 0.5.
        /// </summary>
        public void SetPivot(double d)
        {
            if (d < 0)
            {
                _pivotEffectTime.PivotAmount = System.Math.Abs(d) / 1000;
                _pivotEffectTime.Edge = -0.5;
            }
            else
            {
                _pivotEffectTime.PivotAmount = d / 1000;
                _pivotEffectTime.Edge = 0.5;
            }
        }

        public void RestAnimation()
        {
        }

        public void SetPointLeft(double left)
        {
            _showPoint.X = left;
        }

        public void SetPointTop(double top)
        {
            _showPoint.Y = top;
        }

        public void SetWidthRatio(double widthRatio)
        {
            _showSize.Width = widthRatio;
        }
        public void SetHeightRatio(double heightRatio)
        {
            _showSize.Height = heightRatio;
        }

     
        /// <summary>
        /// Scales a width to a height using the control's current aspect ratio: w = 50 on a 200 ×
        /// 100 control gives 25. With ActualWidth 0 the double division yields infinity or NaN
        /// rather than throwing.
        /// </summary>
        private double GetImageRatioHeight(double w)
        {
            return w * this.ActualHeight / this.ActualWidth;
        }

        /// <summary>
        /// The reverse scaling: h = 50 on a 200 × 100 control gives 100.
        /// </summary>
        private double GetImageRatioWidth(double h)
        {
            return h * this.ActualWidth / this.ActualHeight;
        }

        void LimitSize()
        {
        }
        /// <summary>
        /// Forcing left and top alignment makes the layout's Margin act as an offset from the
        /// parent's top-left corner and its Width and Height the exact size. GetNewLayouInfo fills
        /// the local size and thickness from _lastLayout and this control; these locals hide the
        /// fields of the same names, so SetWidthRatio and the other setters do not feed this
        /// layout.
        /// </summary>
        public void RefreshPostion()
        {
            Size _showSize = new Size(0.0, 0.0);
            Thickness _thickness = new Thickness(0.0, 0.0, 0.0, 0.0);

            //1表示靠左上角，布局靠左上角 
            //1表示，水平靠左，垂直靠上
            if (HorizontalAlignment != HorizontalAlignment.Left)
            {
                HorizontalAlignment = HorizontalAlignment.Left;
            }
            if (VerticalAlignment != VerticalAlignment.Top)//靠上
            {
                VerticalAlignment = VerticalAlignment.Top;
            }

            EffectConfigModule.SettingHelp.LayoutSettingHelp.GetNewLayouInfo(_lastLayout, this, ref _showSize, ref _thickness);

            this.Width = _showSize.Width;
            this.Height = _showSize.Height;
            LimitSize();
            this.Margin = _thickness;

            // Flushes pending layout on the text and its container before plugInfo is realigned.
            TimeTxt.UpdateLayout();
            plugInfo.UpdateLayout();

            switch(_horValue)
            {
                case 0:
                    plugInfo.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case 2:
                    plugInfo.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                default:
                    plugInfo.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
            }

            switch (_verValue)
            {
                case 0:
                    plugInfo.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case 2:
                    plugInfo.VerticalAlignment = VerticalAlignment.Bottom;
                    break;
                default:
                    plugInfo.VerticalAlignment = VerticalAlignment.Center;
                    break;
            }
        }

        /// <summary>
        /// Canvas.ZIndexProperty is Panel's attached property, so it applies under any Panel
        /// parent. _curZIndex changes only after SetValue succeeds; a failure is swallowed and the
        /// old value stays.
        /// </summary>
        public void SetZIndex(int zIndex)
        {
            try
            {
                this.SetValue(Canvas.ZIndexProperty, zIndex);
                _curZIndex = zIndex;
            }
            catch
            {

            }
        }

        public int GetZIndex()
        {
            return _curZIndex;
        }
        /// <summary>
        /// Each resize re-runs the layout, queued on the dispatcher rather than run inside the
        /// current layout pass.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                RefreshPostion();
            });
        }
    }
}
