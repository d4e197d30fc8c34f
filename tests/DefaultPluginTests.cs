/*
 * Checks the clock plugin's shipped config against the plugin's own code and against the config
 * library. The first test pulls the case labels out of OnValueChange's source text and requires
 * the parsed config to hold exactly those keys, each with the listed item kind. It then checks
 * that the values of the "default" set parse the way that handler needs them. The second test
 * saves a changed copy with two sets to a temp file and loads it into a fresh parse, as the view's
 * switch does, checking the sets, the values and that exactly one refresh callback runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using CydeRel;

namespace Tests
{
    // The clock plugin (003) without WPF: its shipped Resources/config.json, read from the source folder as the
    // view reads it from its resources, through the parse and the multi-config switch it runs on.
    public class DefaultPluginTests
    {
        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so the plugin's folder
        /// is found beside the test sources rather than beside the built test assembly.
        /// </summary>
        static string Src([CallerFilePath] string f = "") => Path.Combine(Path.GetDirectoryName(f)!, "..", "003_DefaultPluginModule", "src");

        /// <summary>
        /// The dll path only has to name a file in the source folder: the parse takes the effect's
        /// folder from it, as EffectConfigTests shows with effectDictPath.
        /// </summary>
        static EffectConfigInfo ParseShipped() => EffectConfigTool.EffectMultiConfigParseString(
            File.ReadAllText(Path.Combine(Src(), "Resources", "config.json")), Path.Combine(Src(), "DefaultPluginModule.dll"), "DefaultPluginModule_v1.0", 0, 1);

        [Fact]
        public void ShippedConfigGivesEveryKeyOfOnValueChangeAnItemOfItsKind()
        {
            int check = EffectConfigItem.CHECKBOX_INDEX, slider = EffectConfigItem.SLIDER_INDEX, drop = EffectConfigItem.DROPDOWN_INDEX,
                color = EffectConfigItem.COLOR_INDEX, label = EffectConfigItem.LABEL_INDEX;
            // The expected item kind for every key. The same table is compared both with the case
            // labels in the source and with the parsed items, so a key added to one place without
            // the other fails the test.
            var kinds = new Dictionary<string, int>
            {
                ["zIndex"] = slider, ["Layout"] = EffectConfigItem.LAYOUT_INDEX, ["ShowDate"] = check, ["ShowTime"] = check,
                ["ShowFont"] = EffectConfigItem.FONT_INDEX, ["BackColor"] = color, ["DiyBackColor"] = color, ["DiyFontColor"] = color,
                ["DateFontColor"] = color, ["TimeFontColor"] = color, ["DateFontSize"] = slider, ["TimeFontSize"] = slider,
                ["FontOpacity"] = slider, ["ShadowColor"] = color, ["ShadowDirection"] = slider, ["ShadowDepth"] = slider,
                ["ShadowOpacity"] = slider, ["ShadowBlurRadius"] = slider, ["DateFomrat"] = drop, ["TimeFomrat"] = drop,
                ["DateFomratText"] = label, ["TimeFomratText"] = label, ["ShowWeek"] = check, ["WeekFomrat"] = drop,
                ["ShowAnte"] = check, ["AnteFomrat"] = drop, ["FirstTime"] = check, ["FirstAnte"] = check,
                ["HorizontalAlignment"] = drop, ["VerticalAlignment"] = drop, ["Margin"] = EffectConfigItem.SLIDERLIST_INDEX,
                ["Angle"] = slider, ["Pivot"] = slider, ["RotateAnimation"] = EffectConfigItem.ANIMATION_INDEX,
                ["PivotAnimation"] = EffectConfigItem.ANIMATION_INDEX,
            };
            // The keys OnValueChange handles, as its source spells them.
            var code = File.ReadAllText(Path.Combine(Src(), "DefaultPluginModuleCtrl.xaml.cs"));
            // Cuts the text from OnValueChange up to SetPivot so only that method's case labels
            // are matched. This relies on SetPivot coming after OnValueChange in the file;
            // otherwise the length goes negative and Substring throws.
            code = code.Substring(code.IndexOf("public void OnValueChange"), code.IndexOf("public void SetPivot") - code.IndexOf("public void OnValueChange"));
            // Both sides are sorted, so the order of the cases does not matter. A label that
            // appears twice is matched twice and makes the sequences differ in length.
            Assert.Equal(kinds.Keys.OrderBy(k => k), Regex.Matches(code, "case \"(\\w+)\"").Select(m => m.Groups[1].Value).OrderBy(k => k));

            var cfg = ParseShipped();

            // ToDictionary throws on a repeated key, so this also requires each key to appear once
            // among the parsed items before the key-to-kind pairs are compared.
            Assert.Equal(kinds.OrderBy(k => k.Key), cfg.items.ToDictionary(i => i.key, i => i.typeIndex).OrderBy(k => k.Key));
            // Assert.Single fails unless the shipped config has exactly one set, and it returns
            // that set for the key check.
            Assert.Equal("default", Assert.Single(cfg.vMultiConfigHeadItem).key);
            var item = cfg.items.ToDictionary(i => i.key);
            // What the view hands OnValueChange for the first set, and what that parses with.
            Assert.Equal("HH:mm:ss", cfg.GetMultiValue("default", "TimeFomratText"));
            Assert.True(bool.Parse(cfg.GetMultiValue("default", "ShowTime")));
            // The margin reaches the handler as one string of four comma-separated numbers.
            Assert.Equal(4, cfg.GetMultiValue("default", "Margin").Split(',').Length);
            // SetValue gives true when the layout default parses. The width and height ratios
            // checked next must come out positive for the view to size the clock.
            Assert.True(item["Layout"].layoutItem.SetValue(item["Layout"].defaultValue));
            Assert.True(item["Layout"].layoutItem.layoutVal.widthRatio > 0 && item["Layout"].layoutItem.layoutVal.heightRatio > 0);
            Assert.True(item["RotateAnimation"].animationItem.SetValue(item["RotateAnimation"].defaultValue));
            Assert.True(item["PivotAnimation"].animationItem.SetValue(item["PivotAnimation"].defaultValue));
        }

        [Fact]
        public void SwitchLoadsTheSavedConfigSets()
        {
            // "saveconfig" with a path: the sets written there as the view writes them.
            var path = Path.Combine(Path.GetTempPath(), "DefaultPluginTests_" + Guid.NewGuid().ToString("N") + ".cfg");
            // A first copy stands for what the view saved: one item edited and that edit written
            // into the "default" set, plus a second set with its own value.
            var saved = ParseShipped();
            saved.items.Single(i => i.key == "TimeFomrat").SetValue("3");
            saved.SetMultiValue("default", "TimeFomrat", "3");
            // The set name goes in as "Second" and is then addressed as "second", since set keys
            // are stored lowercased.
            saved.AddMultiList("Second");
            saved.SetMultiValue("second", "ShowDate", "False");
            EffectConfigTool.SaveMultiConfig(saved, path, true);

            // "switch" with that path, in a view that has parsed its config
            var cfg = ParseShipped();
            int refreshed = 0;
            // The first callback is unused here. The second counts refreshes, and the load is
            // expected to raise exactly one.
            cfg.SetConfigAction((k, v) => { }, o => refreshed++);
            cfg.LoadConfigPath(path);
            File.Delete(path);

            Assert.Equal(1, refreshed);
            Assert.Equal(new[] { "default", "second" }, cfg.vMultiConfigHeadItem.Select(h => h.key));
            // After the load the items show the "default" set, so the saved "3" appears on the
            // item itself and not only in the set.
            Assert.Equal("3", cfg.items.Single(i => i.key == "TimeFomrat").GetValue());
            // The third argument differs from the saved value, so this passes only if the stored
            // "False" is read from the loaded set.
            Assert.Equal("False", cfg.GetMultiValue("second", "ShowDate", "True"));
        }
    }
}
