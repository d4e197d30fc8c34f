/*
 * Holds the editable configuration state of one effect for a WPF view. That state is a list of
 * config items, optional named value sets for multi-config mode, and a list of saved config files
 * that a timer can cycle through. In multi-config mode, _multiConfigs maps a lowercased set key to
 * item-key/value strings, and SwicthMultiByKey moves values between that map and the live items,
 * saving the outgoing set before loading the incoming one. LoadConfigPath fills either the items
 * directly or the set map from a file. StartSwtich runs a one-second timer that loads the next
 * listed file on the dispatcher thread once the span has passed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using ColkFx.UI;
namespace CydeRel
{
    /// <summary>
    /// Every public property below writes through Set and passes its own name as a string, so
    /// renaming a property means changing that string too.
    /// </summary>
    public class EffectConfigInfo : ViewModelBase
    {
        /// <summary>
        /// Possible effectType values; a new instance starts as TYPE_PROGRAM.
        /// </summary>
        public const int TYPE_PROGRAM = 1;
        public const int TYPE_VIDEO = 2;
        string _effectName = "";
        int _effectType = TYPE_PROGRAM;
        bool _isMultiConfigs = false;
        /// <summary>
        /// Names the set in _multiConfigs whose values the items currently show. A switch saves the
        /// live item values back under this key before it changes, so it must keep pointing at the
        /// outgoing set until then.
        /// </summary>
        string _curConfigKey = "default";
        string _effectFullPath = "";
        string _effectDictPath = "";
        string _effectConfigPath = "";
        string _effectConfigFolder = "";
        /// <summary>
        /// Set key to a map of item key to value string. Every method that adds a set lowercases
        /// its key first, and each set is its own dictionary, so editing one set never changes
        /// another.
        /// </summary>
        Dictionary<string, Dictionary<string,string> > _multiConfigs = new Dictionary<string, Dictionary<string, string> >();
        /// <summary>
        /// One head entry per set key, in the order the keys were first seen. The init, add and
        /// delete methods keep it in step with _multiConfigs.
        /// </summary>
        ObservableCollection<EffectMultiHeadItem> _vMultiConfigHeadItem = new ObservableCollection<EffectMultiHeadItem>();

        ObservableCollection<EffectConfigItem> _items = new ObservableCollection<EffectConfigItem>();

        int _effectConfigShowMore = 0;
        ObservableCollection<EffectConfigFileInfo> _configFileItems = new ObservableCollection<EffectConfigFileInfo>();
        /// <summary>
        /// 1 after StartSwtich has started the timer and 0 after StopSwtich; StartSwtich on an
        /// empty file list leaves it unchanged.
        /// </summary>
        int _effectAutoSwitchConfig = 0;
        /// <summary>
        /// Gap between automatic switches in minutes: the timer handler multiplies it by 60 * 1000
        /// to get milliseconds.
        /// </summary>
        int _effectAutoSwitchSpan = 1;
        /// <summary>
        /// Seconds left until the next automatic switch, as last reported by the timer handler.
        /// </summary>
        int _effectAutoSwitchLeftSec = 1;


        /// <summary>
        /// Position in configFileItems of the file the switcher last loaded. -1 means none, which
        /// makes StartSwtich load entry 0 at once instead of resuming.
        /// </summary>
        int _curSwitchIndex = -1;

        uint _hoverSwitchIndex = 0;
        string _curIndexName = "";
        uint _innerFileIndex = 0;
        /// <summary>
        /// Reference tick for the switch interval. StartSwtich resets it and the timer handler
        /// moves it forward each time a switch falls due.
        /// </summary>
        UInt64 _curTick = 0;
        /// <summary>
        /// Created on the first StartSwtich and reused afterwards, so its Elapsed handler is
        /// attached exactly once however often switching is restarted.
        /// </summary>
        System.Timers.Timer? _timer = null;
        public string effectName
        {
            get { return _effectName; }
            set { Set("effectName", ref _effectName, value); }
        }
        public int effectType
        {
            get { return _effectType; }
            set { Set("effectType", ref _effectType, value); }
        }

        public bool isMultiConfigs
        {
            get { return _isMultiConfigs; }
            set { Set("isMultiConfigs", ref _isMultiConfigs, value); }
        }
        public string curConfigKey
        {
            get { return _curConfigKey; }
            set { Set("curConfigKey", ref _curConfigKey, value); }
        }

        public string effectFullPath
        {
            get { return _effectFullPath; }
            set { Set("effectFullPath", ref _effectFullPath, value); }
        }

        public string effectDictPath
        {
            get { return _effectDictPath; }
            set { Set("effectDictPath", ref _effectDictPath, value); }
        }

        public string effectConfigPath
        {
            get { return _effectConfigPath; }
            set { Set("effectConfigPath", ref _effectConfigPath, value); }
        }
        public string effectConfigFolder
        {
            get { return _effectConfigFolder; }
            set { Set("effectConfigFolder", ref _effectConfigFolder, value); }
        }
        /// <summary>
        /// Replaces all sets with a single "default" set built from each item's defaultValue, and
        /// the head list with one matching entry. If two items share a key, the later item's
        /// default wins. Both collections are assigned as new objects rather than cleared.
        /// curConfigKey and the live item values are not touched.
        /// </summary>
        public void InitMultiDefualtConfig()
        {
            Dictionary<string, Dictionary<string, string>> multiTemps = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> multiData = new Dictionary<string, string>();
            foreach (var item in items)
            {
                multiData[item.key] = item.defaultValue;
            }
            multiTemps["default"] = multiData;
            _multiConfigs = multiTemps;
            var headItems = new ObservableCollection<EffectMultiHeadItem>();
            headItems.Add(new EffectMultiHeadItem() { key= "default" });
            vMultiConfigHeadItem= headItems;
        }
        /// <summary>
        /// Rebuilds the set map and head list from a parsed file. Set keys are lowercased in place
        /// on the passed list, so the caller's objects change too. When two entries share a key
        /// after lowercasing, the later entry's values replace the earlier ones, but the head keeps
        /// its first position. For example, entries "A", "b", "a" give heads a and b, and set a
        /// holds the third entry's values.
        /// </summary>
        public void InitMultiConfig(EffectConfigList cfgList)
        {
            Dictionary<string, Dictionary<string, string>> multiTemps = new Dictionary<string, Dictionary<string, string>>();
            var headItems = new ObservableCollection<EffectMultiHeadItem>();
            foreach (var item in cfgList.vConfigs)
            {
                item.sConfigKey = item.sConfigKey.ToLower();
                if (!multiTemps.ContainsKey(item.sConfigKey))
                {
                    Dictionary<string, string> tmp = new Dictionary<string, string>();
                    foreach (ConfigItem tmpItem in item.vConfig)
                    {
                        tmp[tmpItem.sKey] = tmpItem.sValue;
                    }
                    multiTemps[item.sConfigKey] = tmp;
                    headItems.Add(new EffectMultiHeadItem() { key = item.sConfigKey });
                }
                else
                {
                    Dictionary<string, string> tmp1 = new Dictionary<string, string>();
                    foreach (var tmpItem in item.vConfig)
                    {
                        tmp1[tmpItem.sKey] = tmpItem.sValue;
                    }
                    multiTemps[item.sConfigKey] = tmp1;
                }
            }
            _multiConfigs = multiTemps;
            vMultiConfigHeadItem = headItems;
        }
        public bool IsExistMultiKey(string multiKey)
        {
            return _multiConfigs.ContainsKey(multiKey);
        }
        /// <summary>
        /// Looks a value up by set key and item key. A missing set, a missing item key or a stored
        /// null or empty string all yield defaultValue. For instance, a stored "" with defaultValue
        /// "5" returns "5", so an empty value is never returned unless defaultValue is itself
        /// empty. Any exception during the lookup also returns defaultValue.
        /// </summary>
        public string GetMultiValue(string multiKey, string key, string defaultValue = "")
        {
            try
            {
                string value = "";
                if (_multiConfigs.ContainsKey(multiKey))
                {
                    if (_multiConfigs[multiKey].ContainsKey(key))
                    {
                        value = _multiConfigs[multiKey][key];
                    }
                }
                if (String.IsNullOrEmpty(value))
                {
                    value = defaultValue;
                }
                return value;
            }
            catch { }
            return defaultValue;

        }
        /// <summary>
        /// Writes only into an existing set. An unknown set key is ignored without error, while an
        /// unknown item key is added to that set. The live items are not updated here, even when
        /// multiKey names the current set.
        /// </summary>
        public void SetMultiValue(string multiKey, string key, string value)
        {
            if (_multiConfigs.ContainsKey(multiKey))
            {
                _multiConfigs[multiKey][key] = value;
            }
        }
        public int GetMultiConfigCount()
        {
            return _multiConfigs.Count;
        }
        public ObservableCollection<EffectMultiHeadItem> vMultiConfigHeadItem
        {
            get { return _vMultiConfigHeadItem; }
            set { Set("vMultiConfigHeadItem", ref _vMultiConfigHeadItem, value); }
        }

        public ObservableCollection<EffectConfigItem> items
        {
            get { return _items; }
            set { Set("items", ref _items, value); }
        }

        public int effectConfigShowMore
        {
            get { return _effectConfigShowMore; }
            set { Set("effectConfigShowMore", ref _effectConfigShowMore, value); }
        }
        public ObservableCollection<EffectConfigFileInfo> configFileItems
        {
            get { return _configFileItems; }
            set { Set("configFileItems", ref _configFileItems, value); }
        }
        public int effectAutoSwitchConfig
        {
            get { return _effectAutoSwitchConfig; }
            set { Set("effectAutoSwitchConfig", ref _effectAutoSwitchConfig, value); }
        }
        public int effectAutoSwitchSpan
        {
            get { return _effectAutoSwitchSpan; }
            set { Set("effectAutoSwitchSpan", ref _effectAutoSwitchSpan, value); }
        }
        public int effectAutoSwitchLeftSec
        {
            get { return _effectAutoSwitchLeftSec; }
            set { Set("effectAutoSwitchLeftSec", ref _effectAutoSwitchLeftSec, value); }
        }


        public int curSwitchIndex
        {
            get { return _curSwitchIndex; }
            set { Set("curSwitchIndex", ref _curSwitchIndex, value); }
        }
        public uint hoverSwitchIndex
        {
            get { return _hoverSwitchIndex; }
            set { Set("hoverSwitchIndex", ref _hoverSwitchIndex, value); }
        }
        public string curIndexName
        {
            get { return _curIndexName; }
            set { Set("curIndexName", ref _curIndexName, value); }
        }
        public uint innerFileIndex
        {
            get { return _innerFileIndex; }
            set { Set("innerFileIndex", ref _innerFileIndex, value); }
        }
        /// <summary>
        /// Each command is built on the first read of its property and cached in its backing field,
        /// so every binding shares one instance. The handler ignores any parameter that is not an
        /// EffectConfigItem and discards any exception it throws.
        /// </summary>
        private ConfigCommand? _ResetCommand = null;
        public ConfigCommand ResetCommand
        {
            get
            {
                return _ResetCommand ?? (_ResetCommand = new ConfigCommand((obj) =>
                {

                    try
                    {
                       
                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }

                            // Restores the item's whole value through SetValue, the same path a
                            // multi-config switch uses to push values into items.
                            iItem.SetValue(iItem.defaultValue);
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }

        /// <summary>
        /// Same lazy pattern for a slider: its value is set back to defaultVal by plain assignment,
        /// not through SetValue.
        /// </summary>
        private ConfigCommand? _ResetSliderListCommand = null;
        public ConfigCommand ResetSliderListCommand
        {
            get
            {
                return _ResetSliderListCommand ?? (_ResetSliderListCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is slider)
                        {
                            slider iItem = (obj as slider)!;
                            if (iItem == null)
                            {
                                return;
                            }

                            iItem.value = iItem.defaultVal;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        /// <summary>
        /// Resets the whole size group of a layout item by copying each field from defaultVal to
        /// layoutVal. This covers both type selectors, width and height in ratio and pixel form,
        /// and both aspect ratios. Position fields are left as set; ResetLayoutPositionCommand
        /// covers those.
        /// </summary>
        private ConfigCommand? _ResetLayoutSizeCommand = null;
        public ConfigCommand ResetLayoutSizeCommand
        {
            get
            {
                return _ResetLayoutSizeCommand ?? (_ResetLayoutSizeCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.layoutItem.layoutVal.sizeRatioType = iItem.layoutItem.defaultVal.sizeRatioType;
                            iItem.layoutItem.layoutVal.sizeUnitType = iItem.layoutItem.defaultVal.sizeUnitType;
                            iItem.layoutItem.layoutVal.widthRatio = iItem.layoutItem.defaultVal.widthRatio;
                            iItem.layoutItem.layoutVal.widthPixel = iItem.layoutItem.defaultVal.widthPixel;
                            iItem.layoutItem.layoutVal.heightRatio = iItem.layoutItem.defaultVal.heightRatio;
                            iItem.layoutItem.layoutVal.heightPixel = iItem.layoutItem.defaultVal.heightPixel;
                            iItem.layoutItem.layoutVal.whRatio = iItem.layoutItem.defaultVal.whRatio;
                            iItem.layoutItem.layoutVal.hwRatio = iItem.layoutItem.defaultVal.hwRatio;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        /// <summary>
        /// Resets only the width pair, ratio and pixel, leaving the size type selectors and aspect
        /// ratios as they are.
        /// </summary>
        private ConfigCommand? _ResetSizeWidthCommand = null;
        public ConfigCommand ResetSizeWidthCommand
        {
            get
            {
                return _ResetSizeWidthCommand ?? (_ResetSizeWidthCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.layoutItem.layoutVal.widthRatio = iItem.layoutItem.defaultVal.widthRatio;
                            iItem.layoutItem.layoutVal.widthPixel = iItem.layoutItem.defaultVal.widthPixel;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        /// <summary>
        /// Height counterpart of ResetSizeWidthCommand: resets heightRatio and heightPixel only.
        /// </summary>
        private ConfigCommand? _ResetSizeHeightCommand = null;
        public ConfigCommand ResetSizeHeightCommand
        {
            get
            {
                return _ResetSizeHeightCommand ?? (_ResetSizeHeightCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.layoutItem.layoutVal.heightRatio = iItem.layoutItem.defaultVal.heightRatio;
                            iItem.layoutItem.layoutVal.heightPixel = iItem.layoutItem.defaultVal.heightPixel;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        /// <summary>
        /// Resets whRatio and hwRatio together, leaving width, height and the type selectors as
        /// set.
        /// </summary>
        private ConfigCommand? _ResetSizeRatioCommand = null;
        public ConfigCommand ResetSizeRatioCommand
        {
            get
            {
                return _ResetSizeRatioCommand ?? (_ResetSizeRatioCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.layoutItem.layoutVal.whRatio = iItem.layoutItem.defaultVal.whRatio;
                            iItem.layoutItem.layoutVal.hwRatio = iItem.layoutItem.defaultVal.hwRatio;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        /// <summary>
        /// Resets the horizontal position in both pixel and ratio form; the position unit type is
        /// left as set.
        /// </summary>
        private ConfigCommand? _ResetPostionHorCommand = null;
        public ConfigCommand ResetPostionHorCommand
        {
            get
            {
                return _ResetPostionHorCommand ?? (_ResetPostionHorCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.layoutItem.layoutVal.horPixel = iItem.layoutItem.defaultVal.horPixel;
                            iItem.layoutItem.layoutVal.horRatio = iItem.layoutItem.defaultVal.horRatio;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        /// <summary>
        /// Vertical counterpart of ResetPostionHorCommand: resets verPixel and verRatio only.
        /// </summary>
        private ConfigCommand? _ResetPostionVerCommand = null;
        public ConfigCommand ResetPostionVerCommand
        {
            get
            {
                return _ResetPostionVerCommand ?? (_ResetPostionVerCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.layoutItem.layoutVal.verPixel = iItem.layoutItem.defaultVal.verPixel;
                            iItem.layoutItem.layoutVal.verRatio = iItem.layoutItem.defaultVal.verRatio;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        /// <summary>
        /// Resets the position unit type plus both axes, which is the union of the two single-axis
        /// commands above.
        /// </summary>
        private ConfigCommand? _ResetLayoutPositionCommand = null;
        public ConfigCommand ResetLayoutPositionCommand
        {
            get
            {
                return _ResetLayoutPositionCommand ?? (_ResetLayoutPositionCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.layoutItem.layoutVal.posUnitType = iItem.layoutItem.defaultVal.posUnitType;
                            iItem.layoutItem.layoutVal.horPixel = iItem.layoutItem.defaultVal.horPixel;
                            iItem.layoutItem.layoutVal.horRatio = iItem.layoutItem.defaultVal.horRatio;
                            iItem.layoutItem.layoutVal.verPixel = iItem.layoutItem.defaultVal.verPixel;
                            iItem.layoutItem.layoutVal.verRatio = iItem.layoutItem.defaultVal.verRatio;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }

        /// <summary>
        /// Each animation reset below copies one field, or one pair, from animationItem.defaultVal
        /// to animationVal. This one and the next use a plain as-cast, which yields null for any
        /// other parameter type and so returns early, the same outcome as the is test used
        /// elsewhere.
        /// </summary>
        private ConfigCommand? _ResetAniLoopModeCmd = null;
        public ConfigCommand ResetAniLoopModeCmd
        {
            get
            {
                return _ResetAniLoopModeCmd ?? (_ResetAniLoopModeCmd = new ConfigCommand((obj) =>
                {

                    try
                    {

                        EffectConfigItem? iItem = obj as EffectConfigItem;
                        if (iItem == null)
                        {
                            return;
                        }

                        iItem.animationItem.animationVal.loopType = iItem.animationItem.defaultVal.loopType;
                    }
                    catch { }
                    return;
                }));
            }
        }

        private ConfigCommand? _ResetAniSpeedModeCmd = null;
        public ConfigCommand ResetAniSpeedModeCmd
        {
            get
            {
                return _ResetAniSpeedModeCmd ?? (_ResetAniSpeedModeCmd = new ConfigCommand((obj) =>
                {

                    try
                    {

                        EffectConfigItem? iItem = obj as EffectConfigItem;
                        if (iItem == null)
                        {
                            return;
                        }

                        iItem.animationItem.animationVal.speedMode = iItem.animationItem.defaultVal.speedMode;
                    }
                    catch { }
                    return;
                }));
            }
        }
        private ConfigCommand? _ResetAniSpeedCmd = null;
        public ConfigCommand ResetAniSpeedCmd
        {
            get
            {
                return _ResetAniSpeedCmd ?? (_ResetAniSpeedCmd = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }

                            iItem.animationItem.animationVal.speed = iItem.animationItem.defaultVal.speed;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }

        private ConfigCommand? _ResetAniTimeCmd = null;
        public ConfigCommand ResetAniTimeCmd
        {
            get
            {
                return _ResetAniTimeCmd ?? (_ResetAniTimeCmd = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }

                            iItem.animationItem.animationVal.totalTime = iItem.animationItem.defaultVal.totalTime;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }

        /// <summary>
        /// Resets the begin and end colours together, so the pair never ends up half restored.
        /// </summary>
        private ConfigCommand? _ResetAniColorCmd = null;
        public ConfigCommand ResetAniColorCmd
        {
            get
            {
                return _ResetAniColorCmd ?? (_ResetAniColorCmd = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }

                            iItem.animationItem.animationVal.begColor = iItem.animationItem.defaultVal.begColor;
                            iItem.animationItem.animationVal.endColor = iItem.animationItem.defaultVal.endColor;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }

        private ConfigCommand? _ResetAniRngBegCmd = null;
        public ConfigCommand ResetAniRngBegCmd
        {
            get
            {
                return _ResetAniRngBegCmd ?? (_ResetAniRngBegCmd = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }

                            iItem.animationItem.animationVal.begValue = iItem.animationItem.defaultVal.begValue;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }

        private ConfigCommand? _ResetAniRngEndCmd = null;
        public ConfigCommand ResetAniRngEndCmd
        {
            get
            {
                return _ResetAniRngEndCmd ?? (_ResetAniRngEndCmd = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }

                            iItem.animationItem.animationVal.endValue = iItem.animationItem.defaultVal.endValue;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        private ConfigCommand? _ResetAniInitValCmd = null;
        public ConfigCommand ResetAniInitValCmd
        {
            get
            {
                return _ResetAniInitValCmd ?? (_ResetAniInitValCmd = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.animationItem.animationVal.initValue = iItem.animationItem.defaultVal.initValue;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }


        /// <summary>
        /// Resets loop type, speed mode, speed, total time and the begin, end and initial values in
        /// one step. The begin and end colours are not included, so ResetAniColorCmd is still
        /// needed to restore those.
        /// </summary>
        private ConfigCommand? _ResetAnimationCommand = null;
        public ConfigCommand ResetAnimationCommand
        {
            get
            {
                return _ResetAnimationCommand ?? (_ResetAnimationCommand = new ConfigCommand((obj) =>
                {

                    try
                    {

                        if (obj != null && obj is EffectConfigItem)
                        {
                            EffectConfigItem iItem = (obj as EffectConfigItem)!;
                            if (iItem == null)
                            {
                                return;
                            }
                            iItem.animationItem.animationVal.loopType = iItem.animationItem.defaultVal.loopType;
                            iItem.animationItem.animationVal.speedMode = iItem.animationItem.defaultVal.speedMode;
                            iItem.animationItem.animationVal.speed = iItem.animationItem.defaultVal.speed;
                            iItem.animationItem.animationVal.totalTime = iItem.animationItem.defaultVal.totalTime;

                            iItem.animationItem.animationVal.begValue = iItem.animationItem.defaultVal.begValue;
                            iItem.animationItem.animationVal.endValue = iItem.animationItem.defaultVal.endValue;
                            iItem.animationItem.animationVal.initValue = iItem.animationItem.defaultVal.initValue;
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }



        /// <summary>
        /// Switches the live items to the clicked head's set; SwicthMultiByKey handles saving the
        /// outgoing set first.
        /// </summary>
        private ConfigCommand? _SwichMultiConfigCmd = null;
        public ConfigCommand SwichMultiConfigCmd
        {
            get
            {
                return _SwichMultiConfigCmd ?? (_SwichMultiConfigCmd = new ConfigCommand((obj) =>
                {
                    try
                    {
                        if (obj != null && obj is EffectMultiHeadItem)
                        {
                            EffectMultiHeadItem? iItem = obj as EffectMultiHeadItem;
                            if (iItem == null)
                            {
                                return;
                            }
                            SwicthMultiByKey(iItem.key);
                        }
                    }
                    catch { }
                    return;
                }));
            }
        }
        /// <summary>
        /// Removes the clicked head's set, moving the items to "default" first when that set is the
        /// active one.
        /// </summary>
        private ConfigCommand? _DeleteMultiConfigCmd = null;
        public ConfigCommand DeleteMultiConfigCmd
        {
            get
            {
                return _DeleteMultiConfigCmd ?? (_DeleteMultiConfigCmd = new ConfigCommand((obj) =>
                {
                    try
                    {

                        if (obj != null && obj is EffectMultiHeadItem)
                        {
                            EffectMultiHeadItem? iItem = obj as EffectMultiHeadItem;
                            if (iItem == null)
                            {
                                return;
                            }
                            DelMultiListByKey(iItem.key);

                        }
                    }
                    catch { }
                    return;
                }));
            }
        }

        /// <summary>
        /// Picks the first free key of the form cfg0, cfg1 and so on; with cfg0 and cfg2 present,
        /// the loop stops at i = 1 and adds cfg1. The keys are already lowercase, so they match the
        /// map's keys as stored. The new set gets each item's defaultValue and becomes current.
        /// </summary>
        private ConfigCommand? _InsetNewMultiConfigCmd = null;
        public ConfigCommand InsetNewMultiConfigCmd
        {
            get
            {
                return _InsetNewMultiConfigCmd ?? (_InsetNewMultiConfigCmd = new ConfigCommand((obj) =>
                {
                    try
                    {

                        string newKey = "";
                        for (int i = 0; ; i++)
                        {
                            newKey = $"cfg{i}";
                            if (!_multiConfigs.ContainsKey(newKey))
                            {
                                break;
                            }

                        }
                        AddMultiList(newKey);
                    }
                    catch { }
                    return;
                }));
            }
        }

        /// <summary>
        /// Same key search, but the new set copies the values stored in the map for the current
        /// set. Items that set lacks are filled from defaultValue, and the copy then becomes
        /// current.
        /// </summary>
        private ConfigCommand? _CopySelectMultiConfigCmd = null;
        public ConfigCommand CopySelectMultiConfigCmd
        {
            get
            {
                return _CopySelectMultiConfigCmd ?? (_CopySelectMultiConfigCmd = new ConfigCommand((obj) =>
                {
                    try
                    {

                        string newKey = "";
                        for (int i = 0; ; i++)
                        {
                            newKey = $"cfg{i}";
                            if (!_multiConfigs.ContainsKey(newKey))
                            {
                                break;
                            }

                        }
                        AddMultiList(newKey, true, true);
                    }
                    catch { }
                    return;
                }));
            }
        }





        /// <summary>
        /// True when an entry's fullPath equals the lowercased path. AddConfigPath stores paths
        /// lowercased, so for its entries the match ignores case.
        /// </summary>
        public bool GetExitsConfig(string path)
        {
            path = path.ToLower();
            foreach (var item in configFileItems)
            {
                if (item.fullPath == path)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Index of the first entry that matches in the same way, or -1 when none does.
        /// </summary>
        public int FindExitsConfigIndex(string path)
        {
            path = path.ToLower();
            for (int i = 0; i < configFileItems.Count; i++)
            {
                if (configFileItems[i].fullPath == path)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Callbacks for set add, remove and switch. They fire after the map and head list are
        /// updated, and SetMultiConfigAction adds to them rather than replacing them.
        /// </summary>
        public Action<string>? actAddNew { get; set; } = null;

        public Action<string>? actRemove { get; set; } = null;

        public Action<string>? actSwitch { get; set; } = null;

        /// <summary>
        /// Returns the first head whose key equals head ignoring case, or null; callers pass
        /// lowercased keys.
        /// </summary>
        public EffectMultiHeadItem? GetMultiHeadItem(string head)
        {
            foreach (var item in vMultiConfigHeadItem)
            {
                if (String.Compare(item.key, head, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds set cfgkey, lowercased, if it is missing and makes sure it has a head entry. It
        /// then reports the key through actAddNew and, when bSwitch is set, makes the set current.
        /// A key that already exists keeps its values and only gets a head if it lacks one;
        /// actAddNew still fires for it.
        /// </summary>
        public void AddMultiList(string cfgkey, bool bSwitch = true, bool copySel = false)
        {
            cfgkey = cfgkey.ToLower();
            // With copySel, the current set is the source. An empty or unknown curConfigKey is
            // first reset to "default", which changes the property itself, not just a local choice
            // of source.
            if (copySel && !_multiConfigs.ContainsKey(cfgkey))
            {
                if (String.IsNullOrEmpty(curConfigKey) || !_multiConfigs.ContainsKey(curConfigKey))
                {
                    curConfigKey = "default";
                }
                if (_multiConfigs.ContainsKey(curConfigKey))
                {
                    Dictionary<string, string> tmp = new Dictionary<string, string>();
                    Dictionary<string, string> sel = _multiConfigs[curConfigKey];
                    foreach (var item in items)
                    {
                        if (sel.ContainsKey(item.key))
                        {
                            tmp[item.key] = sel[item.key];
                        }
                        else
                        {
                            tmp[item.key] = item.defaultValue;
                        }
                    }
                    _multiConfigs.Add(cfgkey, tmp);
                }
                else if (_multiConfigs.Count > 0)
                {
                    // Neither the current set nor "default" exists, so the copy is taken from the
                    // first set the dictionary enumerates. In both copy branches, items missing
                    // from the source take their defaultValue, so the copy has one entry per item
                    // key.
                    Dictionary<string, string> tmp = new Dictionary<string, string>();
                    Dictionary<string, string> sel = _multiConfigs.First().Value;
                    foreach (var item in items)
                    {
                        if (sel.ContainsKey(item.key))
                        {
                            tmp[item.key] = sel[item.key];
                        }
                        else
                        {
                            tmp[item.key] = item.defaultValue;
                        }
                    }
                    _multiConfigs.Add(cfgkey, tmp);
                }
            }
            // Reached without copySel, or when copySel found no source because the map was empty;
            // the new set is then filled from each item's defaultValue.
            if(!_multiConfigs.ContainsKey(cfgkey))
            {
                Dictionary<string, string> sel = new Dictionary<string, string>();

                foreach (var item in items)
                {
                    sel[item.key] = item.defaultValue;
                }
                _multiConfigs.Add(cfgkey, sel);
            }
            EffectMultiHeadItem? findItem = GetMultiHeadItem(cfgkey);
            if (findItem == null)
            {
                findItem = new EffectMultiHeadItem() { key = cfgkey };
                vMultiConfigHeadItem.Add(findItem);
            }



            // Fires before the switch, so a handler runs while the previous set is still current.
            actAddNew?.Invoke(cfgkey);
            if (bSwitch)
            {
                SwicthMultiByKey(cfgkey);
            }


        }
        
        /// <summary>
        /// Deleting the active set first switches to "default", which saves the live item values
        /// into the set about to go and loads "default" into the items. The head entry and the set
        /// are then dropped if present. actRemove fires even when the key matched nothing.
        /// </summary>
        public void DelMultiListByKey(string cfgkey)
        {
            cfgkey = cfgkey.ToLower();
            if(String.Compare(cfgkey, _curConfigKey, true)==0)
            {
                SwicthMultiByKey("default");
            }
            EffectMultiHeadItem? findItem = GetMultiHeadItem(cfgkey);
            if (findItem != null)
            {
                vMultiConfigHeadItem.Remove(findItem);
            }
            if (_multiConfigs.ContainsKey(cfgkey))
            {
                _multiConfigs.Remove(cfgkey);
            }
            actRemove?.Invoke(cfgkey);
        }

        /// <summary>
        /// Does nothing for an unknown key or the key already current, and then actSwitch is not
        /// called. Otherwise the live values are written back into the outgoing set before
        /// curConfigKey changes. Doing that afterwards would store them under the new key and lose
        /// the outgoing edits. If the outgoing key has no set, as after LoadConfigPath blanks it,
        /// the save is skipped.
        /// </summary>
        public void SwicthMultiByKey(string cfgkey)
        {
            cfgkey = cfgkey.ToLower();
            if (!_multiConfigs.ContainsKey(cfgkey)|| String.Compare(cfgkey, curConfigKey, true)==0)
            {
                
                return;
            }
            if (_multiConfigs.ContainsKey(curConfigKey))
            {
                foreach (var item in items)
                {
                    var itemValue = item.GetValue();
                    _multiConfigs[curConfigKey][item.key] = itemValue;
                }
            }
            curConfigKey = cfgkey;
            // Each item takes its value from the incoming set, or its defaultValue when that set
            // lacks the key, so items with no stored entry still get a defined value.
            foreach (var item in items)
            {
                if (_multiConfigs[cfgkey].ContainsKey(item.key))
                {
                    item.SetValue(_multiConfigs[cfgkey][item.key]);
                }
                else
                {
                    item.SetValue(item.defaultValue);
                }
            }
            actSwitch?.Invoke(cfgkey);
        }
        /// <summary>
        /// Listeners for a single value change and for a full refresh. In single mode
        /// LoadConfigPath calls actAllChange after the items are set. In multi mode it calls it
        /// once the set map is rebuilt but before the items receive the "default" values.
        /// </summary>
        public Action<string, string>? actValueChange { get; set; } = null;
        public Action<object>? actAllChange { get; set; } = null;

        /// <summary>
        /// Stops the timer and forgets the current file, so the next StartSwtich loads the first
        /// entry instead of resuming where it was.
        /// </summary>
        public void CleanStopSwich()
        {
            StopSwtich();
            curSwitchIndex = -1;
            curIndexName = "";
            innerFileIndex = 0;
        }
        /// <summary>
        /// Does nothing on an empty file list. Resetting _curTick makes the first automatic switch
        /// come one full span after the start. An index of -1 loads entry 0 immediately; any other
        /// index resumes without reloading.
        /// </summary>
        public void StartSwtich()
        {
            if (configFileItems.Count == 0)
            {
                return;
            }
            if (_timer == null)
            {
                _timer = new System.Timers.Timer();
                _timer.AutoReset = true;
                _timer.Interval = 1000;
                _timer.Elapsed += OnSwichTimer;
            }
            _curTick = TimeHelp.GetTickCount64();
            if (curSwitchIndex == -1)
            {
                curSwitchIndex = 0;
                string fullPath = configFileItems[curSwitchIndex].fullPath;
                curIndexName = configFileItems[curSwitchIndex].fileName;
                innerFileIndex = configFileItems[curSwitchIndex].index;
                LoadConfigPath(fullPath);
            }
            _timer?.Start();
            effectAutoSwitchConfig = 1;
        }
        /// <summary>
        /// Stops the ticks but keeps curSwitchIndex, so a later StartSwtich resumes on the same
        /// file without reloading it.
        /// </summary>
        public void StopSwtich()
        {
            _timer?.Stop();
            effectAutoSwitchConfig = 0;
        }
        /// <summary>
        /// Runs once per second on a timer thread, not the UI thread. The code treats a zero result
        /// from CheckIntervalLeft as not yet due and shows leftSec. A nonzero result becomes the
        /// new reference tick, and the countdown restarts at span * 60 seconds. With a span of 5
        /// the interval is 5 * 60 * 1000 = 300000 ms, and the countdown restarts at 300. The cast
        /// to UInt64 comes first, so that product is computed in 64 bits.
        /// </summary>
        private void OnSwichTimer(Object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                int leftSec = 0;
                UInt64 tmpVal = TimeHelp.CheckIntervalLeft(_curTick, (UInt64)effectAutoSwitchSpan * 60 * 1000, ref leftSec);
                if (tmpVal == 0)
                {
                    effectAutoSwitchLeftSec = leftSec;
                    return;
                }
                else
                {
                    effectAutoSwitchLeftSec = effectAutoSwitchSpan * 60;
                }
                _curTick = tmpVal;

                // The index change and LoadConfigPath are posted to the application dispatcher so
                // they run on its thread rather than the timer thread. The list count is read
                // again there because the list can change between the tick and the posted call.
                Application.Current.Dispatcher.InvokeAsync(
                 () =>
                 {
                     if (configFileItems.Count == 0)
                     {
                         StopSwtich();
                         return;
                     }
                     // Wraps to 0 from the last entry, and also when the list has shrunk and left
                     // the index at or past the end. With three files the order is 0, 1, 2, 0.
                     if (curSwitchIndex >= configFileItems.Count - 1)
                     {
                         curSwitchIndex = 0;
                     }
                     else
                     {
                         curSwitchIndex++;
                     }

                     string fullPath = configFileItems[curSwitchIndex].fullPath;
                     curIndexName = configFileItems[curSwitchIndex].fileName;
                     innerFileIndex = configFileItems[curSwitchIndex].index;
                     LoadConfigPath(fullPath);
                 }
                 );

            }
            catch { }
        }
        /// <summary>
        /// Adds a file entry unless the lowercased path is already listed; the stored path and file
        /// name are therefore lowercase. The entry gets an id from AssistHelp.GetInnerCfgIndex,
        /// which SelectConfigPath and DeleteConfig match on, and the file's last write time in
        /// yyMMdd-HH:mm:ss form. An exception before the final Add leaves the list unchanged.
        /// </summary>
        public void AddConfigPath(string path)
        {
            try
            {
                path = path.ToLower();
                if (!GetExitsConfig(path))
                {
                    EffectConfigFileInfo fileInfo = new EffectConfigFileInfo();
                    fileInfo.index = AssistHelp.GetInnerCfgIndex();
                    fileInfo.fullPath = path;
                    fileInfo.fileName = Path.GetFileName(path);

                    DateTime dateTime = System.IO.File.GetLastWriteTime(path);
                    fileInfo.dateTime = dateTime.ToString("yyMMdd-HH:mm:ss");
                    configFileItems.Add(fileInfo);
                }
            }
            catch { }
        }
        /// <summary>
        /// Makes the entry with this id current for the switcher and loads it when load is set. The
        /// loop does not stop at a match, so with duplicate ids the last match ends up current and
        /// each match is loaded in turn. The result is false on every path; the outcome shows only
        /// through the changed properties.
        /// </summary>
        public bool SelectConfigPath(UInt32 innerId, bool load = false)
        {
            for (int i = 0; i < configFileItems.Count; i++)
            {
                if (configFileItems[i].index == innerId)
                {
                    curSwitchIndex = i;
                    curIndexName = configFileItems[i].fileName;
                    innerFileIndex = configFileItems[curSwitchIndex].index;
                    if (load)
                    {
                        LoadConfigPath(configFileItems[i].fullPath);
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Deletes the file on disk before removing its entry and stops at the first match. An
        /// exception from File.Delete is not caught here, so it reaches the caller with the entry
        /// still listed. curSwitchIndex is not adjusted when an entry is removed.
        /// </summary>
        public bool DeleteConfig(UInt32 innerId)
        {
            int removeIndex = -1;
            for (int i = 0; i < configFileItems.Count; i++)
            {
                if (configFileItems[i].index == innerId)
                {
                    File.Delete(configFileItems[i].fullPath);
                    
                    removeIndex = i;
                    configFileItems.RemoveAt(removeIndex);
                    return true;

                }
            }

            return false;
        }
        /// <summary>
        /// Reads a config file into the items in single mode or into the set map in multi mode,
        /// discarding any exception. In single mode an empty result returns early, so the items
        /// keep their values and no refresh fires. Keys absent from the file also leave their items
        /// as they are.
        /// </summary>
        public void LoadConfigPath(string path)
        {
            try
            {
                if (!isMultiConfigs)
                {
                    var enables = EffectConfigTool.GetLastConfig(path);
                    if (enables.Count == 0)
                    {
                        return;
                    }
                    foreach (var item in items)
                    {
                        if (enables != null && enables.ContainsKey(item.key))
                        {
                            // File-list values without a ':' are treated as relative to the config
                            // file's folder. With path d:\fx\a.cfg and value img\b.png, the item
                            // gets d:\fx\img\b.png. A value containing ':' is used unchanged, and
                            // an empty value clears the item.
                            if (item.typeIndex == (int)ConfigItemType.SELECT_MORE_FILE_STR)
                            {
                                var tmp = enables[item.key];
                                if (String.IsNullOrEmpty(tmp))
                                {
                                    item.SetValue("");
                                }
                                else if (tmp.IndexOf(":", 0) == -1)
                                {
                                    tmp = Path.GetDirectoryName(path) + "\\" + tmp;
                                    item.SetValue(tmp);
                                }
                                else
                                {
                                    item.SetValue(tmp);
                                }
                            }
                            else
                            {
                                item.SetValue(enables[item.key]);
                            }
                        }
                    }
                    // Passes null to the refresh handlers, which take an object argument.
                    actAllChange?.Invoke(null!);
                }
                else
                {
                    var decCfg = EffectConfigTool.GetMultiConfig(path);
                    if(decCfg==null||decCfg.vConfigs == null|| decCfg.vConfigs.Count==0)
                    {

                        // No sets could be read, so the map starts over with a single "default"
                        // set built from the item defaults.
                        InitMultiDefualtConfig();
                    }
                    else
                    {
                        // Collects the keys of file-list items so that relative paths can be made
                        // absolute in the parsed data before InitMultiConfig copies it. The
                        // rewrite changes the parsed objects in place and uses the same ':' rule
                        // as single mode.
                        Dictionary<string, bool> pathMorekey = new Dictionary<string, bool>();
                        foreach (var item in items)
                        {
                            if (item.typeIndex == (int)ConfigItemType.SELECT_MORE_FILE_STR)
                            {
                                pathMorekey[item.key] = true;
                            }
                        }
                        // Skipped when no item is a file list, which leaves every parsed value as
                        // read.
                        if (pathMorekey.Count > 0)
                        {
                            foreach (var tmpCfg in decCfg.vConfigs)
                            {
                                foreach (var tmpItem in tmpCfg.vConfig)
                                {
                                    if (pathMorekey.ContainsKey(tmpItem.sKey))
                                    {
                                        if (tmpItem.sValue.IndexOf(":", 0) == -1)
                                        {
                                            tmpItem.sValue = Path.GetDirectoryName(path) + "\\" + tmpItem.sValue;
                                        }
                                    }
                                }
                            }
                        }

                        InitMultiConfig(decCfg);
                    }
                    actAllChange?.Invoke(null!);
                    // Reloading always lands on the "default" set. If another set was active,
                    // the key is cleared first: the item values on screen belong to the sets
                    // just replaced, so the switch must not store them into the loaded ones. If
                    // "default" was already active, SwicthMultiByKey would return early because
                    // the key is unchanged, so the values are pushed into the items directly
                    // here instead; so too when the file has no "default" set, as a parse gives.
                    if(curConfigKey!="default" && _multiConfigs.ContainsKey("default"))
                    {
                        curConfigKey = "";
                        SwicthMultiByKey("default");
                    }
                    else
                    {
                        curConfigKey = "default";
                        foreach (var item in items)
                        { 
                            // A file with no "default" set gives every item its defaultValue.
                            if (_multiConfigs.ContainsKey(curConfigKey) && _multiConfigs[curConfigKey].ContainsKey(item.key))
                            {
                                item.SetValue(_multiConfigs[curConfigKey][item.key]);
                            }
                            else
                            {
                                item.SetValue(item.defaultValue);
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Adds the handlers to any already registered rather than replacing them, so calling this
        /// twice with the same delegates makes each fire twice.
        /// </summary>
        public void SetConfigAction(Action<string, string> actChange, Action<object> actRefresh)
        { 
            actValueChange += actChange;
            actAllChange += actRefresh; 
        }
        /// <summary>
        /// Combines the add, remove and switch callbacks in the same way; the parameter names
        /// shadow the properties, so this. is needed to reach them.
        /// </summary>
        public void SetMultiConfigAction(Action<string> actAddNew, Action<string> actRemove, Action<string> actSwitch)
        {
            this.actAddNew += actAddNew;
            this.actRemove += actRemove;
            this.actSwitch += actSwitch;
        }
    }
}
