// One config item (a root property of an effect's config description) with a sub-item per kind, and the value
// records of the layout and animation kinds (JSON, read and written with System.Text.Json).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using ColkFx.UI;

namespace CydeRel
{
    /// <summary>
    /// One item of the config editor: key, type and text describe it, and typeIndex picks which of
    /// the twelve sub-items below holds its value. GetValue and SetValue convert that value to and
    /// from the text saved in config files. All twelve sub-items exist at once, but those two
    /// methods read or write only the one matching typeIndex.
    /// </summary>
    public class EffectConfigItem : ViewModelBase
    {
        /// <summary>
        /// The indexes take the EffectConfigType values so typeIndex can be matched in switch
        /// cases. Title, split and button have no sub-item here and fall to the default branch of
        /// GetValue.
        /// </summary>
        public const int TITLE_INDEX = (int)EffectConfigType.titleType;
        public const int SPLIT_INDEX = (int)EffectConfigType.splitType;
        public const int LABEL_INDEX = (int)EffectConfigType.labelType;
        public const int CHECKBOX_INDEX = (int)EffectConfigType.checkType;
        public const int COLOR_INDEX = (int)EffectConfigType.colorType;
        public const int SLIDER_INDEX = (int)EffectConfigType.sliderType;
        public const int DROPDOWN_INDEX = (int)EffectConfigType.dropdownType;
        public const int FOLDER_DROPDOWN_INDEX = (int)EffectConfigType.folderDropdownType;
        public const int FOLDER_SELECT_INDEX = (int)EffectConfigType.folderSelect;
        public const int FONT_INDEX = (int)EffectConfigType.fontType;
        public const int LIST_INDEX = (int)EffectConfigType.listType;
        public const int BUTTON_INDEX = (int)EffectConfigType.buttonType;
        public const int SLIDERLIST_INDEX = (int)EffectConfigType.sliderListType;
        public const int LAYOUT_INDEX = (int)EffectConfigType.layoutType;
        public const int ANIMATION_INDEX = (int)EffectConfigType.animationType;
        /// <summary>
        /// Start value of typeIndex. No case in GetValue or SetValue names it, so until typeIndex
        /// is set, GetValue returns defaultValue and SetValue changes nothing.
        /// </summary>
        public const int UNKNOWN_INDEX = (int)EffectConfigType.MaxType;

        string _key = "";
        string _type = "";
        string _text = "";
        string _defaultValue = "";
        int _typeIndex = UNKNOWN_INDEX;

        public string key { get { return _key; } set { Set("key", ref _key, value); } }
        public string type { get { return _type; } set { Set("type", ref _type, value); } }
        public string text { get { return _text; } set { Set("text", ref _text, value); } }
        public string defaultValue { get { return _defaultValue; } set { Set("defaultValue", ref _defaultValue, value); } }
        /// <summary>
        /// Changing typeIndex copies no value between sub-items; GetValue simply reads the other
        /// sub-item, with whatever that one held.
        /// </summary>
        public int typeIndex { get { return _typeIndex; } set { Set("typeIndex", ref _typeIndex, value); } }

        /// <summary>
        /// labelItem, colorItem, folderSelItem and fontItem share textValueItem, so their text is
        /// saved exactly as held.
        /// </summary>
        public textValueItem labelItem { get; } = new textValueItem();
        public checkItem checkboxItem { get; } = new checkItem();
        public textValueItem colorItem { get; } = new textValueItem();
        public slider sliderItem { get; } = new slider();
        public dropdownInfo dropdownItem { get; } = new dropdownInfo();
        public folderInfo folderItem { get; } = new folderInfo();
        public textValueItem folderSelItem { get; } = new textValueItem();
        public textValueItem fontItem { get; } = new textValueItem();
        public listInfo listItem { get; } = new listInfo();
        public sliderListInfo sliderListItem { get; } = new sliderListInfo();
        public layoutItemInfo layoutItem { get; } = new layoutItemInfo();
        /// <summary>
        /// The sub-items are get-only, so the instances subscribed in the constructor stay the ones
        /// bound and saved for the item's whole life.
        /// </summary>
        public animationItemInfo animationItem { get; } = new animationItemInfo();

        /// <summary>Raised (as "itemValue") whenever the value of this item's kind changes.</summary>
        public EffectConfigItem()
        {
            // One handler shared by all sub-items. Any property change inside any of them is
            // raised as itemValue, including a change to a kind other than typeIndex or to a field
            // that is not saved, such as a slider's min.
            PropertyChangedEventHandler changed = (s, e) => RaisePropertyChanged("itemValue");
            labelItem.PropertyChanged += changed;
            checkboxItem.PropertyChanged += changed;
            colorItem.PropertyChanged += changed;
            sliderItem.PropertyChanged += changed;
            dropdownItem.PropertyChanged += changed;
            folderItem.PropertyChanged += changed;
            folderSelItem.PropertyChanged += changed;
            fontItem.PropertyChanged += changed;
            listItem.PropertyChanged += changed;
            sliderListItem.PropertyChanged += changed;
            layoutItem.PropertyChanged += changed;
            animationItem.PropertyChanged += changed;
        }

        /// <summary>The value as saved in config files; kinds without a value give their default.</summary>
        public string GetValue()
        {
            switch (typeIndex)
            {
                case LABEL_INDEX: return labelItem.value;
                // bool.ToString gives "True" or "False", which bool.TryParse in SetValue reads
                // back; TryParse ignores case.
                case CHECKBOX_INDEX: return checkboxItem.value.ToString();
                case COLOR_INDEX: return colorItem.value;
                // Only the slider's value is saved; min, max, tick and text are not part of this
                // text.
                case SLIDER_INDEX: return sliderItem.value.ToString();
                // Saves the dropdown's integer value, not the text of any of its items.
                case DROPDOWN_INDEX: return dropdownItem.value.ToString();
                case FOLDER_DROPDOWN_INDEX: return folderItem.value;
                case FOLDER_SELECT_INDEX: return folderSelItem.value;
                case FONT_INDEX: return fontItem.value;
                case LIST_INDEX: return listItem.GetValue();
                case SLIDERLIST_INDEX: return sliderListItem.GetValue();
                case LAYOUT_INDEX: return layoutItem.GetValue();
                case ANIMATION_INDEX: return animationItem.GetValue();
                // Title, split, button and unknown kinds land here, since they have no sub-item.
                default: return defaultValue;
            }
        }

        /// <summary>Sets the value from its saved text; text the kind cannot read leaves the value as it was.</summary>
        public void SetValue(string value)
        {
            switch (typeIndex)
            {
                case LABEL_INDEX: labelItem.value = value; break;
                // e.g. "true" or "TRUE" sets the checkbox, while "yes" fails to parse and keeps
                // the old value.
                case CHECKBOX_INDEX: if (bool.TryParse(value, out var b)) checkboxItem.value = b; break;
                case COLOR_INDEX: colorItem.value = value; break;
                // int.TryParse rejects "3.5" or an empty string, leaving the slider as it was; no
                // check against min or max is made here.
                case SLIDER_INDEX: if (int.TryParse(value, out var i)) sliderItem.value = i; break;
                case DROPDOWN_INDEX: if (int.TryParse(value, out var d)) dropdownItem.value = d; break;
                case FOLDER_DROPDOWN_INDEX: folderItem.value = value; break;
                case FOLDER_SELECT_INDEX: folderSelItem.value = value; break;
                case FONT_INDEX: fontItem.value = value; break;
                // The list, slider-list and JSON kinds delegate to their own SetValue. The bool
                // returned by the JSON kinds is ignored, so unreadable JSON keeps the old record.
                case LIST_INDEX: listItem.SetValue(value); break;
                case SLIDERLIST_INDEX: sliderListItem.SetValue(value); break;
                case LAYOUT_INDEX: layoutItem.SetValue(value); break;
                case ANIMATION_INDEX: animationItem.SetValue(value); break;
            }
        }
    }

    public class textValueItem : ViewModelBase
    {
        string _value = "";
        public string value { get { return _value; } set { Set("value", ref _value, value); } }
    }

    public class checkItem : ViewModelBase
    {
        /// <summary>
        /// Starts false, so a checkbox item reads "False" until a value is set.
        /// </summary>
        bool _value = false;
        public bool value { get { return _value; } set { Set("value", ref _value, value); } }
    }

    public class slider : ViewModelBase
    {
        int _index, _min, _max, _tick, _value, _defaultVal;
        string _text = "";
        public int index { get { return _index; } set { Set("index", ref _index, value); } }
        public int min { get { return _min; } set { Set("min", ref _min, value); } }
        public int max { get { return _max; } set { Set("max", ref _max, value); } }
        public int tick { get { return _tick; } set { Set("tick", ref _tick, value); } }
        public int value { get { return _value; } set { Set("value", ref _value, value); } }
        public int defaultVal { get { return _defaultVal; } set { Set("defaultVal", ref _defaultVal, value); } }
        public string text { get { return _text; } set { Set("text", ref _text, value); } }
    }

    public class dropdownInfo : ViewModelBase
    {
        int _value = 0;
        public int value { get { return _value; } set { Set("value", ref _value, value); } }
        /// <summary>
        /// Get-only: callers fill this existing collection rather than replacing it.
        /// </summary>
        public ObservableCollection<string> items { get; } = new ObservableCollection<string>();
    }

    /// <summary>A choice among the files of a folder of the effect (folder, filtered by extension patterns).</summary>
    public class folderInfo : ViewModelBase
    {
        string _value = "";
        public string value { get { return _value; } set { Set("value", ref _value, value); } }
        /// <summary>
        /// Unlike value, these are plain auto-properties that raise no change, and they are not
        /// part of the saved value.
        /// </summary>
        public string filter { get; set; } = "";
        public string folder { get; set; } = "";
        public string path { get; set; } = "";
        public ObservableCollection<string> items { get; } = new ObservableCollection<string>();
    }

    /// <summary>A list of texts, saved joined by separator.</summary>
    public class listInfo : ViewModelBase
    {
        public string separator { get; set; } = ",";
        public ObservableCollection<string> items { get; } = new ObservableCollection<string>();
        /// <summary>
        /// value has no field: getting it joins items and setting it rebuilds them, so the text and
        /// the list cannot disagree.
        /// </summary>
        public string value { get { return GetValue(); } set { SetValue(value); } }

        public void SetValue(string value)
        {
            // Clearing first makes SetValue replace the list rather than append. The guard keeps
            // an empty or null string from becoming a list with one empty item, since "".Split
            // gives one empty part.
            items.Clear();
            if (!string.IsNullOrEmpty(value))
            {
                // e.g. "a,b,,c" with separator "," gives four items, the third one empty; GetValue
                // joins them back to the same text.
                foreach (var v in value.Split(separator))
                    items.Add(v);
            }
            // Raised once, after all adds, so listeners of value read the finished list.
            RaisePropertyChanged("value");
        }

        public string GetValue()
        {
            // An empty list gives "", which SetValue turns back into an empty list.
            return string.Join(separator, items);
        }
    }

    /// <summary>Several sliders saved as one value, their values joined by separator.</summary>
    public class sliderListInfo : ViewModelBase
    {
        ObservableCollection<slider> _items = new ObservableCollection<slider>();
        public string separator { get; set; } = ",";
        public int itemCount { get; set; }
        public ObservableCollection<slider> items
        {
            get { return _items; }
            set
            {
                // Handlers go onto the sliders of the collection being assigned. A change in any
                // of those sliders is raised as items, which the owning EffectConfigItem's handler
                // then raises as itemValue.
                foreach (var s in value)
                    s.PropertyChanged += (o, e) => RaisePropertyChanged("items");
                Set("items", ref _items, value);
            }
        }

        public void SetValue(string value)
        {
            // null is read as "". The loop runs over the sliders, not the parts, so extra parts
            // are ignored. e.g. "10,20" for three sliders sets the first two to 10 and 20, and the
            // third from what GetArray and GetStringInt return for a missing index.
            var vals = (value ?? "").Split(separator);
            for (int i = 0; i < items.Count; i++)
                items[i].value = EffectConfigTool.GetStringInt(EffectConfigTool.GetArray(vals, i));
        }

        public string GetValue()
        {
            // e.g. sliders at 10, 20 and 30 with separator "," give "10,20,30".
            return string.Join(separator, items.Select(s => s.value));
        }
    }

    /// <summary>Size and position of an effect element; ratios are per mille (see LayoutSettingHelp).</summary>
    public class layoutInfo : ViewModelBase
    {
        int _sizeRatioType, _sizeUnitType, _posUnitType;
        double _widthRatio, _widthPixel, _heightRatio, _heightPixel, _whRatio, _hwRatio, _horRatio, _horPixel, _verRatio, _verPixel;
        /// <summary>1: width set, height from whRatio; 2: height set, width from hwRatio; else both set.</summary>
        public int sizeRatioType { get { return _sizeRatioType; } set { Set("sizeRatioType", ref _sizeRatioType, value); } }
        /// <summary>0: sizes as ratios of the parent; else pixels.</summary>
        public int sizeUnitType { get { return _sizeUnitType; } set { Set("sizeUnitType", ref _sizeUnitType, value); } }
        public double widthRatio { get { return _widthRatio; } set { Set("widthRatio", ref _widthRatio, value); } }
        public double widthPixel { get { return _widthPixel; } set { Set("widthPixel", ref _widthPixel, value); } }
        public double heightRatio { get { return _heightRatio; } set { Set("heightRatio", ref _heightRatio, value); } }
        public double heightPixel { get { return _heightPixel; } set { Set("heightPixel", ref _heightPixel, value); } }
        public double whRatio { get { return _whRatio; } set { Set("whRatio", ref _whRatio, value); } }
        public double hwRatio { get { return _hwRatio; } set { Set("hwRatio", ref _hwRatio, value); } }
        /// <summary>0: position as ratios (-500..500 from the centre); else pixel offsets.</summary>
        public int posUnitType { get { return _posUnitType; } set { Set("posUnitType", ref _posUnitType, value); } }
        public double horRatio { get { return _horRatio; } set { Set("horRatio", ref _horRatio, value); } }
        public double horPixel { get { return _horPixel; } set { Set("horPixel", ref _horPixel, value); } }
        public double verRatio { get { return _verRatio; } set { Set("verRatio", ref _verRatio, value); } }
        public double verPixel { get { return _verPixel; } set { Set("verPixel", ref _verPixel, value); } }
    }

    /// <summary>An animated value: loopType 0 off, 1 loop, 2 back and forth; speedMode 0 by speed (units a
    /// second), 1 by totalTime (ms for begValue to endValue); isColorType items use begColor/endColor.</summary>
    public class animationInfo : ViewModelBase
    {
        int _loopType, _speedMode;
        double _speed, _totalTime, _begValue, _endValue, _initValue;
        string _begColor = "", _endColor = "";
        public int loopType { get { return _loopType; } set { Set("loopType", ref _loopType, value); } }
        public int speedMode { get { return _speedMode; } set { Set("speedMode", ref _speedMode, value); } }
        public double speed { get { return _speed; } set { Set("speed", ref _speed, value); } }
        public double totalTime { get { return _totalTime; } set { Set("totalTime", ref _totalTime, value); } }
        public string begColor { get { return _begColor; } set { Set("begColor", ref _begColor, value); } }
        public string endColor { get { return _endColor; } set { Set("endColor", ref _endColor, value); } }
        public double begValue { get { return _begValue; } set { Set("begValue", ref _begValue, value); } }
        public double endValue { get { return _endValue; } set { Set("endValue", ref _endValue, value); } }
        public double initValue { get { return _initValue; } set { Set("initValue", ref _initValue, value); } }
    }

    /// <summary>Holds a JSON-valued record and its default; changes inside the record are raised as "val".</summary>
    public class jsonValueItem<T> : ViewModelBase where T : ViewModelBase, new()
    {
        /// <summary>
        /// Starts with a new record so val is never null; the constructor attaches OnValChanged to
        /// this first record.
        /// </summary>
        T _val = new T();
        protected T val
        {
            get { return _val; }
            set
            {
                // Detaching from the old record before the swap stops its later changes from
                // raising val on this item.
                _val.PropertyChanged -= OnValChanged;
                _val = value;
                _val.PropertyChanged += OnValChanged;
                // A new record: every binding on this item reads again.
                RaisePropertyChanged("");
            }
        }
        /// <summary>
        /// A plain property: replacing it raises no change, and nothing in this class copies it
        /// into val.
        /// </summary>
        public T defaultVal { get; set; } = new T();

        public jsonValueItem()
        {
            _val.PropertyChanged += OnValChanged;
        }

        void OnValChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("val");
        }

        /// <summary>
        /// Any exception from Deserialize becomes null, including one thrown for a null string. The
        /// JSON literal null also deserializes to null for a class T, so all three count as
        /// failure.
        /// </summary>
        static T Parse(string value)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(value);
            }
            catch
            {
                return null;
            }
        }

        public bool SetDefaultValue(string value)
        {
            // On failure defaultVal keeps its old record and false is returned.
            var v = Parse(value);
            if (v == null)
                return false;
            defaultVal = v;
            return true;
        }

        public bool SetValue(string value)
        {
            var v = Parse(value);
            if (v == null)
                return false;
            // Assigned through the val setter so the change handler moves to the new record and
            // every binding refreshes.
            val = v;
            return true;
        }

        public string GetValue()
        {
            // Default options write property names exactly as declared, the same casing that
            // default deserialization in Parse expects to read back.
            return JsonSerializer.Serialize(val);
        }
    }

    public class layoutItemInfo : jsonValueItem<layoutInfo>
    {
        /// <summary>
        /// Returns the current record each time. After SetValue replaces it, the empty-name
        /// notification makes bindings read layoutVal again.
        /// </summary>
        public layoutInfo layoutVal { get { return val; } }
    }

    public class animationItemInfo : jsonValueItem<animationInfo>
    {
        public animationInfo animationVal { get { return val; } }
        /// <summary>
        /// These range and display fields are plain properties outside val, so GetValue leaves them
        /// out of the saved JSON and SetValue never changes them.
        /// </summary>
        public bool showLoopType { get; set; }
        public int speedMin { get; set; }
        public int speedMax { get; set; }
        public int timeMin { get; set; }
        public int timeMax { get; set; }
        public int rangeMin { get; set; }
        public int rangeMax { get; set; }
        public bool isColorType { get; set; }
    }
}
