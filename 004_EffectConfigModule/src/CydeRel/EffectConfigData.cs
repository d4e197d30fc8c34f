// Saved forms of effect configs (one set, several named sets), the design record written to design.cfg
// (the same record as the program's EffectDesignJson and GalnoRel.RefreshDesignProtocol), and the design-refresh event.
using System;
using System.Collections.Generic;

namespace CydeRel
{
    public enum ConfigItemType
    {
        /// <summary>A file path item: saved relative to its config file when copied beside it.</summary>
        SELECT_MORE_FILE_STR = (int)EffectConfigType.folderSelect,
    }

    public class ConfigItem
    {
        public string sKey { get; set; } = "";
        public string sValue { get; set; } = "";
    }

    /// <summary>One set of values; sConfigKey names the set among several.</summary>
    public class EffectConfig
    {
        public string sConfigKey { get; set; } = "";
        public List<ConfigItem> vConfig { get; set; } = new List<ConfigItem>();
    }

    public class EffectConfigList
    {
        public List<EffectConfig> vConfigs { get; set; } = new List<EffectConfig>();
    }

    public class EffectMultiHeadItem
    {
        public string key { get; set; } = "";
    }

    /// <summary>A config file in the rotation list.</summary>
    public class EffectConfigFileInfo
    {
        public UInt32 index { get; set; }
        public string fullPath { get; set; } = "";
        public string fileName { get; set; } = "";
        public string dateTime { get; set; } = "";
    }

    /// <summary>
    /// The design record written to design.cfg: the same record the effect process sends the program as
    /// RefreshDesign, and that the program reads back as EffectDesignJson.
    /// </summary>
    public class EffectDesign : GalnoRel.RefreshDesignProtocol
    {
    }

    public class EffectConfigEvent
    {
        public static EffectConfigEvent Instance { get; } = new EffectConfigEvent();

        /// <summary>The path of the written design.cfg and its record.</summary>
        public event Action<string, EffectDesign> RefreshDesignEvent;

        public void RefhreshDesign(string designPath, EffectDesign design)
        {
            RefreshDesignEvent?.Invoke(designPath, design);
        }
    }
}
