/*
 * Runs the config library's parse, save, multi-set, config-file, design-export and helper code
 * against one shared description holding one entry of each item kind. It also includes an entry of
 * an unknown type and one without a value. Each test object gets its own effect name and temp
 * folder. Values are planted by writing the saved-config file where the parse looks for it, and
 * Dispose removes the temp folder, the effect's config folder and any design folders the tests
 * created. Several tests trace a value through the whole cycle, from parse to edit to save and
 * then a fresh parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using CydeRel;
using EffectConfigModule.SettingHelp;

namespace Tests
{
    // Part 004 without WPF: config descriptions parsed into items, saved configs, multi-config sets, config rotation,
    // design export, and the value helpers. Configs and designs go where PathHelp puts them (the user's
    // application-data folder, WelmeVan\...), under an effect name of this test's own, removed afterwards.
    public class EffectConfigTests : IDisposable
    {
        /// <summary>
        /// A fresh name for each test object, so configs saved under the shared application-data
        /// folder never meet those of another test or run.
        /// </summary>
        readonly string _effect = "EffectConfigTest_" + Guid.NewGuid().ToString("N");
        readonly string _tmp = Path.Combine(Path.GetTempPath(), "effcfg_" + Guid.NewGuid().ToString("N"));
        readonly List<string> _designs = new List<string>();

        public EffectConfigTests() => Directory.CreateDirectory(_tmp);

        /// <summary>
        /// The config list folder's parent is deleted whole, taking the saved default config and
        /// any multi-set file of this effect with it.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(_tmp, true);
            var config = Path.GetDirectoryName(PathHelp.GetConfigListFolder(_effect));
            if (Directory.Exists(config)) Directory.Delete(config, true);
            // Only the design folders that exist are removed, since an export that failed may not
            // have created one.
            foreach (var d in _designs.Where(Directory.Exists)) Directory.Delete(d, true);
        }

        /// <summary>
        /// Fifteen entries: "novalue" is dropped by the parse, leaving the 14 items the tests
        /// count. "wheel" has a type the parser does not know.
        /// </summary>
        const string Description = @"{
            ""t"":    { ""type"": ""title"", ""text"": ""T"", ""value"": """" },
            ""s"":    { ""type"": ""split"", ""text"": """", ""value"": """" },
            ""lb"":   { ""type"": ""label"", ""text"": ""L"", ""value"": ""hello"" },
            ""cb"":   { ""type"": ""checkbox"", ""text"": ""C"", ""value"": true },
            ""cbBad"":{ ""type"": ""checkbox"", ""text"": ""C2"", ""value"": false },
            ""col"":  { ""type"": ""color"", ""text"": ""Col"", ""value"": ""#FF112233"" },
            ""sl"":   { ""type"": ""slider"", ""text"": ""S"", ""value"": 5, ""min"": 0, ""max"": 10, ""tick"": 1 },
            ""dd"":   { ""type"": ""dropdown"", ""text"": ""D"", ""value"": 1, ""items"": [""a"", ""b"", ""c""] },
            ""fs"":   { ""type"": ""folderSelect"", ""text"": ""F"", ""value"": """" },
            ""ls"":   { ""type"": ""list"", ""text"": ""Li"", ""value"": ""x;y"", ""separator"": "";"" },
            ""sll"":  { ""type"": ""sliderList"", ""text"": ""SL"", ""value"": ""1,2"", ""count"": 3, ""min"": ""0,10"", ""max"": ""100"", ""tick"": ""1"" },
            ""lay"":  { ""type"": ""layout"", ""text"": ""Lay"", ""value"": ""{\""sizeRatioType\"":1,\""widthRatio\"":500}"" },
            ""anim"": { ""type"": ""animation"", ""text"": ""A"", ""value"": ""{\""loopType\"":1,\""speed\"":10}"", ""speedMax"": 50 },
            ""wheel"":{ ""type"": ""wheel"", ""text"": ""W"", ""value"": ""?"" },
            ""novalue"": { ""type"": ""label"", ""text"": ""N"" },
        }";

        /// <summary>
        /// The dll path makes the effect a program type, and its folder, _tmp, becomes
        /// effectDictPath.
        /// </summary>
        EffectConfigInfo Parse() => EffectConfigTool.EffectConfigParseString(Description, Path.Combine(_tmp, "fx.dll"), _effect, 0);
        EffectConfigInfo ParseMulti() => EffectConfigTool.EffectMultiConfigParseString(Description, Path.Combine(_tmp, "fx.dll"), _effect, 0);
        static EffectConfigItem Item(EffectConfigInfo info, string key) => info.items.Single(i => i.key == key);

        void WriteSaved(string json)
        {
            // The path the parse reads saved values from, for the monitor this test runs on.
            // Writing it before Parse makes those values override the description's defaults.
            var path = PathHelp.GetDefaultConfig(_effect, MonitorHelp.GetMonitorIndex());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
        }

        [Fact]
        public void ParseGivesEachKindItsItemAndSavedValuesOverrideDefaults()
        {
            // Holds one value that parses, one that a checkbox cannot read, and one that a layout
            // cannot read.
            WriteSaved(@"{ ""vConfig"": [ { ""sKey"": ""sl"", ""sValue"": ""7"" }, { ""sKey"": ""cbBad"", ""sValue"": ""yes"" },
                                         { ""sKey"": ""lay"", ""sValue"": ""broken"" } ] }");
            var info = Parse();

            // An item without a value is left out; an unknown type is kept, in order.
            Assert.Equal(new[] { "t", "s", "lb", "cb", "cbBad", "col", "sl", "dd", "fs", "ls", "sll", "lay", "anim", "wheel" }, info.items.Select(i => i.key));
            Assert.Equal(new[] { EffectConfigItem.TITLE_INDEX, EffectConfigItem.SPLIT_INDEX, EffectConfigItem.LABEL_INDEX, EffectConfigItem.CHECKBOX_INDEX,
                EffectConfigItem.CHECKBOX_INDEX, EffectConfigItem.COLOR_INDEX, EffectConfigItem.SLIDER_INDEX, EffectConfigItem.DROPDOWN_INDEX,
                EffectConfigItem.FOLDER_SELECT_INDEX, EffectConfigItem.LIST_INDEX, EffectConfigItem.SLIDERLIST_INDEX, EffectConfigItem.LAYOUT_INDEX,
                EffectConfigItem.ANIMATION_INDEX, EffectConfigItem.UNKNOWN_INDEX }, info.items.Select(i => i.typeIndex));
            Assert.Equal(EffectConfigInfo.TYPE_PROGRAM, info.effectType);
            Assert.Equal(_tmp, info.effectDictPath);

            Assert.Equal("7", Item(info, "sl").GetValue());          // saved value
            Assert.Equal("5", Item(info, "sl").defaultValue);
            Assert.True(Item(info, "cb").checkboxItem.value);        // default
            Assert.False(Item(info, "cbBad").checkboxItem.value);    // unreadable saved value: item kept
            Assert.Equal("hello", Item(info, "lb").GetValue());
            Assert.Equal(new[] { "a", "b", "c" }, Item(info, "dd").dropdownItem.items);
            Assert.Equal("x;y", Item(info, "ls").GetValue());
            var sliders = Item(info, "sll").sliderListItem.items;
            // Count 3 with two values and two minimums: the test expects the missing third entry
            // to take 1 and 0, the same as the first entry. The texts are the slider indexes.
            Assert.Equal(new[] { 1, 2, 1 }, sliders.Select(s => s.value));
            Assert.Equal(new[] { 0, 10, 0 }, sliders.Select(s => s.min));
            Assert.Equal(new[] { "0", "1", "2" }, sliders.Select(s => s.text));
            Assert.Equal("1,2,1", Item(info, "sll").GetValue());
            var layout = Item(info, "lay").layoutItem;               // unreadable saved layout: the default
            Assert.Equal(1, layout.layoutVal.sizeRatioType);
            Assert.Equal(500, layout.layoutVal.widthRatio);
            var anim = Item(info, "anim").animationItem;
            // speedMax comes from the description, while timeMax is not given there, so 20000 is
            // the parser's own value.
            Assert.Equal((1, 10.0, 50, 20000), (anim.animationVal.loopType, anim.animationVal.speed, anim.speedMax, anim.timeMax));
        }

        [Fact]
        public void ParseFileReadsAVideoEffectsDescriptionWithItsSavedFile()
        {
            var description = Path.Combine(_tmp, "config.json");
            File.WriteAllText(description, Description);
            WriteSaved(@"{ ""vConfig"": [ { ""sKey"": ""fs"", ""sValue"": ""/pics/a.png"" } ] }");
            var info = EffectConfigTool.EffectConfigParseFile(description, _effect);
            // A description given as a JSON file makes the effect a video type. A missing file
            // gives an info with no items rather than throwing.
            Assert.Equal((EffectConfigInfo.TYPE_VIDEO, _tmp, 14), (info.effectType, info.effectDictPath, info.items.Count));
            Assert.Equal("/pics/a.png", Item(info, "fs").GetValue());
            Assert.Empty(EffectConfigTool.EffectConfigParseFile(Path.Combine(_tmp, "none.json"), _effect).items);
        }

        [Fact]
        public void SavedConfigIsReadBackByTheNextParse()
        {
            var info = Parse();
            Item(info, "sl").SetValue("9");
            Item(info, "cb").SetValue("False");
            // horRatio is changed on the layout value directly, without SetValue, and still
            // reaches the saved file, so SaveConfig reads the layout object itself.
            Item(info, "lay").layoutItem.layoutVal.horRatio = -250;
            EffectConfigTool.SaveConfig(info);

            // GetLastConfig gives the saved key-to-value pairs straight from the file.
            Assert.Equal("9", EffectConfigTool.GetLastConfig(info.effectConfigPath)["sl"]);
            var again = Parse();
            Assert.Equal(9, Item(again, "sl").sliderItem.value);
            Assert.False(Item(again, "cb").checkboxItem.value);
            Assert.Equal(-250, Item(again, "lay").layoutItem.layoutVal.horRatio);
        }

        [Fact]
        public void MultiConfigSetsKeepTheirOwnValuesThroughSwitchSaveAndDelete()
        {
            var info = ParseMulti();
            Assert.Equal(new[] { "default" }, info.vMultiConfigHeadItem.Select(h => h.key));
            var removed = new List<string>();
            // The second callback receives each deleted set key and is checked at the end of the
            // test.
            info.SetMultiConfigAction(k => { }, removed.Add, k => { });

            info.AddMultiList("CFG1");                               // keys are lowercased; the new set is switched to
            Assert.Equal("cfg1", info.curConfigKey);
            Item(info, "sl").SetValue("8");
            // Switching away from cfg1 stores the item's "8" in that set and loads "default" back
            // into the items.
            info.SwicthMultiByKey("default");
            Assert.Equal("5", Item(info, "sl").GetValue());
            Assert.Equal("8", info.GetMultiValue("cfg1", "sl"));
            info.SwicthMultiByKey("cfg1");
            Assert.Equal("8", Item(info, "sl").GetValue());

            // Saved without a path, the sets land where the next ParseMulti looks, and that parse
            // opens on "default".
            EffectConfigTool.SaveMultiConfig(info);
            var again = ParseMulti();
            Assert.Equal(new[] { "default", "cfg1" }, again.vMultiConfigHeadItem.Select(h => h.key));
            Assert.Equal("5", Item(again, "sl").GetValue());         // items start with the "default" set
            Assert.Equal("8", again.GetMultiValue("cfg1", "sl"));

            info.DelMultiListByKey("cfg1");                          // deleting the set in use falls back to "default"
            Assert.Equal("default", info.curConfigKey);
            Assert.Equal("5", Item(info, "sl").GetValue());
            Assert.Equal(1, info.GetMultiConfigCount());
            Assert.Equal(new[] { "cfg1" }, removed);
        }

        [Fact]
        public void LoadingSetsWhileAnotherSetIsActiveKeepsTheFilesValues()
        {
            var info = ParseMulti();
            info.AddMultiList("cfg1");
            info.SetMultiValue("cfg1", "sl", "8");
            var file = Path.Combine(_tmp, "sets.cfg");
            EffectConfigTool.SaveMultiConfig(info, file);
            Item(info, "sl").SetValue("2");                          // an edit of cfg1 made after the save
            // Both the item and the stored set are changed. The load must not write these current
            // values back over the file's "8".
            info.SetMultiValue("cfg1", "sl", "2");

            // Loading switches to "default" and keeps cfg1 as the file had it.
            info.LoadConfigPath(file);
            Assert.Equal("default", info.curConfigKey);
            Assert.Equal("5", Item(info, "sl").GetValue());
            Assert.Equal("8", info.GetMultiValue("cfg1", "sl"));
        }

        [Fact]
        public void MalformedSavedMultiConfigStartsFromTheDefaults()
        {
            // A saved file that is not JSON is ignored: only the "default" set exists, holding the
            // description's values.
            WriteSaved("{ not json");
            var info = ParseMulti();
            Assert.Equal(new[] { "default" }, info.vMultiConfigHeadItem.Select(h => h.key));
            Assert.Equal("5", info.GetMultiValue("default", "sl"));
            Assert.Equal("5", Item(info, "sl").GetValue());
        }

        [Fact]
        public void ConfigFilesRotateByIdAndLoadIntoTheItems()
        {
            var info = Parse();
            var file = Path.Combine(_tmp, "a.cfg");                  // AddConfigPath lowercases the path: keep it lowercase
            Item(info, "sl").SetValue("3");
            EffectConfigTool.SaveConfig(info, file);
            Item(info, "sl").SetValue("6");

            // Adding the same path in upper case is treated as the same file, so only one entry is
            // kept.
            info.AddConfigPath(file);
            info.AddConfigPath(file.ToUpper());
            Assert.Single(info.configFileItems);
            var id = info.configFileItems[0].index;
            // Selecting by the entry's index loads the file's "3" over the item's unsaved "6".
            info.SelectConfigPath(id, true);
            Assert.Equal("3", Item(info, "sl").GetValue());
            Assert.Equal("a.cfg", info.curIndexName);

            // Deleting removes both the file and the entry. A second delete of the same index
            // finds nothing and gives false.
            Assert.True(info.DeleteConfig(id));
            Assert.False(File.Exists(file));
            Assert.Empty(info.configFileItems);
            Assert.False(info.DeleteConfig(id));
        }

        [Fact]
        public void DesignExportWritesDesignCfgConfigCfgAndTheFilesThenRaisesTheRefresh()
        {
            var info = ParseMulti();
            var picture = Path.Combine(_tmp, "pic.png");
            File.WriteAllText(picture, "img");
            Item(info, "fs").SetValue(picture);
            info.SetMultiValue("default", "fs", picture);
            // The design path ends in a separator (design.cfg is appended to it directly), so
            // GetDirectoryName gives the design folder itself for cleanup.
            var folder = _effect + "_design";
            _designs.Add(Path.GetDirectoryName(PathHelp.GetDesignPath(folder)));

            string raisedPath = null;
            var done = new ManualResetEventSlim();
            // EffectConfigEvent.Instance is shared by every subscriber, so the handler only reacts
            // to this test's folder. The test then waits up to ten seconds, since the event may
            // come after SaveDesignMulti returns.
            Action<string, EffectDesign> onRefresh = (p, d) => { if (p.Contains(folder)) { raisedPath = p; done.Set(); } };
            EffectConfigEvent.Instance.RefreshDesignEvent += onRefresh;
            try
            {
                EffectConfigTool.SaveDesignMulti(info, folder, "Name", "Desc", "me", "me@x", "16:9", true, "grp", 2);
                Assert.True(done.Wait(10000));
            }
            finally { EffectConfigEvent.Instance.RefreshDesignEvent -= onRefresh; }

            var dir = PathHelp.GetDesignPath(folder);
            Assert.Equal(dir + "design.cfg", raisedPath);
            var design = JsonSerializer.Deserialize<EffectDesign>(File.ReadAllText(raisedPath));
            Assert.Equal(("Name", "Desc", "me", "me@x", _effect, "config.cfg", "16:9", true, "grp", 2),
                (design.sName, design.sDesc, design.author, design.email, design.sEffectName, design.sConfigFile, design.sDesignRatio,
                 design.bSavePlugin, design.sGroup, design.iEnergyLevel));
            Assert.True(design.lCreatTime > 0);

            // The design names its config file, and that file holds the sets in the multi-config
            // format.
            var sets = EffectConfigTool.GetMultiConfig(dir + design.sConfigFile).vConfigs;
            var stored = sets.Single(s => s.sConfigKey == "default").vConfig.ToDictionary(c => c.sKey, c => c.sValue);
            Assert.Equal("5", stored["sl"]);
            Assert.False(stored.ContainsKey("t"));                   // titles and splits carry no value
            Assert.EndsWith(".png", stored["fs"]);                  // the file is copied beside it, named by its MD5
            Assert.Equal("img", File.ReadAllText(Path.Combine(dir, stored["fs"])));
        }

        [Fact]
        public void AnimationRunsBackAndForthOrLoopsFromItsStartValue()
        {
            // Started with 100 and no setting, the animation is off.
            var anim = new AnimationDefault(100);
            Assert.False(anim.IsPowerOn());
            anim.SetOrgValue(100);
            anim.SetAnimationSetting(@"{""loopType"":2,""speedMode"":1,""totalTime"":400,""begValue"":0,""endValue"":10,""initValue"":5}");
            anim.SetAnimationSetting("not a setting");              // ignored
            Assert.True(anim.IsPowerOn());
            // The current value is the original 100 plus initValue 5.
            Assert.Equal(105, anim.GetCurValue());
            var seen = new List<double>();
            for (int i = 0; i < 7; i++) { anim.NextTick(); seen.Add(anim.GetCurValue()); }
            // Steps of 2.5 from 105 run up to 110, turn back down to 100, and turn up again.
            Assert.Equal(new[] { 107.5, 110, 107.5, 105, 102.5, 100, 102.5 }, seen);

            // With the new setting the values restart from 105 and step by 2.5. On reaching 110
            // the loop jumps back to 100 instead of turning round, and the original value stays
            // 100.
            anim.SetAnimationSetting(@"{""loopType"":1,""speedMode"":0,""speed"":25,""begValue"":0,""endValue"":10,""initValue"":5}");
            seen.Clear();
            for (int i = 0; i < 3; i++) { anim.NextTick(); seen.Add(anim.GetCurValue()); }
            Assert.Equal(new[] { 107.5, 100, 102.5 }, seen);
            Assert.Equal(100, anim.GetOrgValue());
        }

        [Fact]
        public void IntervalLeftCountsDownThenGivesTheNewStart()
        {
            int left = -1;
            var now = TimeHelp.GetTickCount64();
            // A start of now with an interval of 5000 gives 0, meaning no new start yet, and sets
            // left to 5.
            Assert.Equal(0UL, TimeHelp.CheckIntervalLeft(now, 5000, ref left));
            Assert.Equal(5, left);
            // Once the interval has passed, the return value is a new start at or after now.
            Assert.True(TimeHelp.CheckIntervalLeft(now - 6000, 5000, ref left) >= now);
        }
    }
}
