/*
 * Reads, parses and writes the JSON settings of effects, and the design packages built from them.
 * The parse methods turn each top-level property of an effect's settings description into an
 * EffectConfigItem. The "type" string picks its kind. Its value comes from the last saved config,
 * or from the "default" group of a multi-group config, before the description's own "value". The
 * save methods walk effectConfig.items the other way and write indented JSON with
 * System.Text.Json. Design saves run on a new thread, write config.cfg and then design.cfg, copy
 * folderSelect files beside them through CopyFileToDir, and finally notify EffectConfigEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel ;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace CydeRel
{
    /// <summary>
    /// Has no fields and every member is static, so the methods share no state. They work together
    /// only through the files they read and write and through the EffectConfigInfo objects passed
    /// in and returned.
    /// </summary>
    public class EffectConfigTool
    {
        //获取文件大小
        public static long GetFileSize(string path)
        {
            // A missing file and an empty file both give 0 here. CopyFileToDir only compares sizes
            // after it has checked that the candidate path exists.
            long size = 0;
            if (File.Exists(path))
            {
                var info = new FileInfo(path);
                size = info.Length;
            }
            return size;
        }

        //CopyFileToDir
        public static string CopyFileToDir(string sourceFile, string dir)
        {
            // Puts a copy of sourceFile into dir and returns the path the caller should reference.
            // It returns "" when dir or the source is missing, and the source itself when it
            // already lives in dir. Otherwise the first candidate name is
            // AssistHelp.GetMD5FromFile(sourceFile) plus the source extension. When that name is
            // taken, numbered names built from the original file name are tried. The search stops
            // at a free name, which receives the copy, or at a file of the same length, which is
            // reused without copying.
            if (!Directory.Exists(dir))
                return "";

            if (string.IsNullOrEmpty(sourceFile) || !File.Exists(sourceFile))
                return "";
            bool bCopy = true;

            // The directory comparison ignores case and works on the raw strings. The design
            // savers pass a folder obtained from Path.GetDirectoryName, the same form as the value
            // compared here, so a source already inside the design folder is referenced in place.
            if (string.Compare(Path.GetDirectoryName(sourceFile), dir, true) == 0)
                return sourceFile;
            var md5 = AssistHelp.GetMD5FromFile(sourceFile) + Path.GetExtension(sourceFile);
            var newPath = Path.Combine(dir, md5);
            //如果是同一个文件, 不处理.
            if (string.Compare(sourceFile, newPath, true) == 0)
                bCopy = false;
            //文件名存在则找新名字.
            else if (File.Exists(newPath))
            {
                int i = 0;
                var namepart = Path.GetFileNameWithoutExtension(sourceFile);
                var extendpart = Path.GetExtension(sourceFile);
                do
                {
                    // Equal byte length is the only test for an existing copy; contents are not
                    // compared. Example: a candidate of 1200 bytes and a source of 1200 bytes set
                    // bCopy to false, and the candidate path is returned. With 1200 against 900,
                    // the next numbered name is tried.
                    var size1 = GetFileSize(newPath);
                    var size2 = GetFileSize(sourceFile);
                    //如果文件已存在, 提前退出
                    if (size1 == size2)
                    {
                        bCopy = false;
                        break;
                    }
                    i++;
                    // Numbered candidates use the source's own name, not the hash name. Example:
                    // for source C:\in\logo.png, when the hash name is held by a file of another
                    // size, the code tries logo(1).png, then logo(2).png, as long as each exists
                    // and differs in size. The first name that does not exist ends the loop and
                    // receives the copy.
                    md5 = $"{namepart}({i}){extendpart}";
                    newPath = Path.Combine(dir, md5);
                } while (File.Exists(newPath));
            }
            if (bCopy)
                File.Copy(sourceFile, newPath, true);
            // The full target path is returned even when nothing was copied. The savers keep only
            // Path.GetFileName of it, so the saved config names the file relative to its own
            // folder.
            return newPath;
        }

        //获取上次保存的配置
        public static Dictionary<string, string> GetLastConfig(string configPath)
        {
            // Flattens a single-group saved config into a key-to-value map. A missing file gives
            // an empty dictionary, so every item falls back to its description default. When the
            // file repeats a key, the later entry wins, because the indexer overwrites. Read and
            // deserialize errors are not caught here and reach the calling parse method.
            Dictionary<string, String> dict = new Dictionary<string, string>();
            if (File.Exists(configPath))
            {
                var strJson = "";
                using (StreamReader sr = new StreamReader(configPath))
                {
                    strJson = sr.ReadToEnd();
                }

                var effectConfig = JsonSerializer.Deserialize<EffectConfig>(strJson);
                foreach (var config in effectConfig.vConfig)
                {
                    dict[config.sKey] = config.sValue;
                }
            }

            // The result is never null: the method either returns a dictionary or throws.
            return dict;
        }

        //保存配置文件
        public static void SaveConfig(EffectConfigInfo effectConfig, string savePath = "")
        {
            // Writes every item of effectConfig, whatever its typeIndex, as its key plus the
            // string from GetValue, inside one EffectConfig. An empty savePath means
            // effectConfigPath, the same file GetLastConfig reads on the next parse. Saving to it
            // is therefore what makes values come back next time.
            try
            {
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = effectConfig.effectConfigPath;
                }

                // When both the argument and effectConfigPath are empty, nothing is written and no
                // message is shown.
                if (!string.IsNullOrEmpty(savePath))
                {
                    // The target folder is created on demand, so a first save for an effect, or a
                    // save into a new folder, does not fail on a missing directory.
                    var dir = Path.GetDirectoryName(savePath);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    var options = new JsonSerializerOptions { WriteIndented = true };

                    var donowShareEffectConfig = new EffectConfig();
                    foreach (var config in effectConfig.items)
                    {
                        donowShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = config.key, sValue = config.GetValue() });
                    }


                    var strJson = JsonSerializer.Serialize(donowShareEffectConfig, options);
                    // File.CreateText truncates an existing file, so the previous contents are
                    // replaced in full rather than merged. Keys that are no longer in items
                    // disappear from the file.
                    using (StreamWriter sw = File.CreateText(savePath))
                    {
                        sw.Write(strJson);
                        sw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack included, is shown and not rethrown. Callers
                // therefore cannot tell a failed save from a successful one by the return.
                MessageBox.Show(ex.ToString());
            }
        }

        //另存设计喵喵配置文件
        public static void SaveConfig(EffectConfigInfo effectConfig, string savePath, bool isDesign)
        {
            // Produces the same output as the first overload, with two differences. Items with a
            // negative typeIndex are left out. When isDesign is set, a folderSelect item's file is
            // copied into the folder of savePath and only the copy's file name is saved. Without
            // isDesign, the folderSelect value is saved unchanged as the full path.
            try
            {
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = effectConfig.effectConfigPath;
                }

                if (!string.IsNullOrEmpty(savePath))
                {
                    var dir = Path.GetDirectoryName(savePath);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    var options = new JsonSerializerOptions { WriteIndented = true };
                    var donowShareEffectConfig = new EffectConfig();
                    foreach (var config in effectConfig.items)
                    {
                        if (config.typeIndex >= 0)
                        {
                            // Example: the value D:\pics\sky.jpg with savePath E:\d\a.cfg copies
                            // the picture into E:\d under the name CopyFileToDir picks. Only that
                            // name, such as the hash name or sky(1).jpg, is stored.
                            if (isDesign && config.typeIndex == EffectConfigItem.FOLDER_SELECT_INDEX)
                            {
                                //复制相关文件.
                                var filename = config.GetValue();
                                string filenameExtername = "";
                                // A missing file or a failed copy leaves the stored value as an
                                // empty string rather than the original path. The key is still
                                // written for every item that passed the typeIndex filter.
                                try
                                {
                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        filenameExtername = Path.GetFileName(CopyFileToDir(filename, dir));
                                    }
                                }
                                catch
                                {
                                    //ignore
                                }
                                donowShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = config.key, sValue = filenameExtername });
                            }
                            else
                            {
                                donowShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = config.key, sValue = config.GetValue() });
                            }
                        }
                    }
                    var strJson = JsonSerializer.Serialize(donowShareEffectConfig, options);
                    using (StreamWriter sw = File.CreateText(savePath))
                    {
                        sw.Write(strJson);
                        sw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        public static string GetDesignPath(string desginName)
        {
            // PathHelp.GetDesignPath supplies the folder for a design name, and the folder is
            // created if it does not exist. The design savers append "config.cfg" and "design.cfg"
            // straight onto the returned string, so it has to end with a path separator for the
            // files to land inside the folder.
            var fullPath = PathHelp.GetDesignPath(desginName);
            if (!Directory.Exists(fullPath))
                Directory.CreateDirectory(fullPath);
            return fullPath;
        }

        public static void SaveThumb(string effectDictPath, string savePath, string configFile = "")
        {
            // Starts the thumbnail tool from the application's base directory and returns at once,
            // without waiting for it or reading its exit code. The three values are passed as
            // separate arguments in a fixed order: effect folder, output path, config file.
            var process = new ProcessStartInfo();
            process.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\ColkEffectShot.exe";
            process.UseShellExecute = false;
            // ArgumentList quotes each entry, so paths with spaces stay single arguments. A null
            // becomes an empty string so the later arguments keep their positions.
            process.ArgumentList.Add(effectDictPath ?? "");
            process.ArgumentList.Add(savePath ?? "");
            process.ArgumentList.Add(configFile ?? "");
            Process.Start(process);
        }

        /// <summary>
        /// Saves the current single-group values as a named design in the folder from
        /// GetDesignPath(fileName). config.cfg gets the item values and design.cfg the metadata
        /// passed in. The work runs on a new thread, so the method returns before anything is
        /// written and reports nothing back. Completion is signalled only through
        /// EffectConfigEvent.Instance.RefhreshDesign, and errors only through a message box.
        /// </summary>
        public static void SaveDesign(EffectConfigInfo effectConfig,
            string fileName, string designName, string designDesc, string author = "", string email = "", string designRatio = "", bool bSavePlugin = false,
            string groupName = "", int iEnergyLevel = 3)
        {
            // A plain Thread is a foreground thread by default, so the process does not exit until
            // the save finishes. effectConfig is read from that thread while the caller carries
            // on, so its items should not change until the save completes.
            Thread t = new Thread(new ThreadStart(() => {
                try
                {
                    var dir = GetDesignPath(fileName) ?? "";
                    // This is plain concatenation, not Path.Combine, so the GetDesignPath result
                    // must end with a separator. Example: "C:\designs\sunset\" + "config.cfg".
                    var savePath = dir + @"config.cfg";

                    if (!string.IsNullOrEmpty(savePath))
                    {
                        // dirPath is the design folder without its trailing separator, the form
                        // CopyFileToDir compares against. Files already inside the folder are
                        // therefore referenced without being copied again.
                        var dirPath = Path.GetDirectoryName(savePath);
                        if (!Directory.Exists(dirPath))
                            Directory.CreateDirectory(dirPath);

                        var options = new JsonSerializerOptions { WriteIndented = true };

                        var donowShareEffectConfig = new EffectConfig();
                        foreach (var config in effectConfig.items)
                        {
                            if (config.typeIndex >= 0)
                            {
                                // Unlike SaveConfig, folderSelect files are always copied into the
                                // design folder here, so the design folder holds the files its
                                // config names. All other items keep their GetValue text.
                                if (config.typeIndex == EffectConfigItem.FOLDER_SELECT_INDEX)
                                {
                                    //复制相关文件.
                                    var filename = config.GetValue();
                                    string filenameExtername = "";
                                    try
                                    {
                                        if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                        {
                                            {
                                                // The message goes through the application
                                                // dispatcher because this code runs off the UI
                                                // thread, and Invoke waits until the message box is
                                                // dismissed. The inner return only leaves the
                                                // dispatched lambda. The return after it ends the
                                                // whole save before config.cfg or design.cfg is
                                                // written.
                                                if (!File.Exists(filename))
                                                {
                                                    Application.Current.Dispatcher.Invoke(() => {
                                                        MessageBox.Show("保存设计失败, 关键文件丢失, 是否此前存在删除操作?");
                                                        return;
                                                    });
                                                    return;
                                                }
                                                // Only the name of the copy is kept, so config.cfg
                                                // refers to the file relative to its own folder.
                                                filenameExtername = Path.GetFileName(CopyFileToDir(filename, dirPath));
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        //ignore
                                    }
                                    // A folderSelect entry whose file is missing, or whose copy
                                    // throws, is stored as an empty string. The key stays present
                                    // in config.cfg either way.
                                    donowShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = config.key, sValue = filenameExtername });
                                }
                                else
                                {
                                    donowShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = config.key, sValue = config.GetValue() });
                                }
                            }
                        }


                        // config.cfg is written before design.cfg. By the time design.cfg exists
                        // and the refresh event fires, the values file is already complete.
                        var strJson = JsonSerializer.Serialize(donowShareEffectConfig, options);
                        using (StreamWriter sw = File.CreateText(savePath))
                        {
                            sw.Write(strJson);
                            sw.Flush();
                        }

                        //产生设计文件, 
                        savePath = dir + @"design.cfg";
                        var effectDesign = new EffectDesign();
                        // The metadata copies the caller's author, email, name, description, ratio
                        // text, plugin flag, group and energy level as given, with no checks or
                        // trimming.
                        effectDesign.author = author;
                        effectDesign.email = email;
                        effectDesign.sName = designName;
                        effectDesign.sDesc = designDesc;

                        effectDesign.sEffectName = effectConfig.effectName;
                        //若设计的MPV但是保存设计的时候当作VideoEffectModule_v1.0设计
                        if (string.Compare(effectConfig.effectName, "MpvEffectModule_v1.0", true) == 0)
                        {
                            effectDesign.sEffectName = "VideoEffectModule_v1.0";
                        }

                        // Both names are relative to the design folder. config.cfg matches the
                        // file written above. thumb.jpg is only named here; this method does not
                        // create it.
                        effectDesign.sConfigFile = "config.cfg";
                        effectDesign.sThumbFile = "thumb.jpg";
                        // The creation time is the local current time as converted by
                        // AssistHelp.ConvertDateTimeToLong. It is taken when this thread reaches
                        // this line, not when SaveDesign was called.
                        effectDesign.lCreatTime = AssistHelp.ConvertDateTimeToLong(DateTime.Now);
                        effectDesign.iEffectType = effectConfig.effectType;
                        effectDesign.sDesignRatio = designRatio;
                        effectDesign.bSavePlugin = bSavePlugin;
                        effectDesign.sGroup = groupName;
                        effectDesign.iEnergyLevel = iEnergyLevel;
                        // design.cfg uses the same indented options as config.cfg and, like it, is
                        // fully overwritten if it already exists.
                        var strDesign = JsonSerializer.Serialize(effectDesign, options);
                        using (StreamWriter sw = File.CreateText(savePath))
                        {
                            sw.Write(strDesign);
                            sw.Flush();
                        }
                        // The event is raised on the save thread with the design.cfg path and the
                        // metadata object just written. A handler that updates WPF elements must
                        // marshal to the UI thread itself.
                        EffectConfigEvent.Instance.RefhreshDesign(savePath, effectDesign);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from folder setup, serialization, the writes or the event
                    // handler stops the save at that point and is shown as text. Files already
                    // written are left in place.
                    MessageBox.Show(ex.ToString());
                }
            }));
            // Start returns at once. The thread object is not stored, so nothing can wait for the
            // save or cancel it.
            t.Start();

            
            
        }

        /// <summary>
        /// Reads a named member of the item's JSON object as text. It falls back to defaultVal when
        /// the member is absent, or when the item's value is not an object, because TryGetProperty
        /// then throws and the catch absorbs it. JsonElement.ToString gives the raw text of strings
        /// and numbers, so {"separator":";"} yields ";" and {"count":4} yields "4".
        /// </summary>
        static string TryGetString(JsonProperty jsonProperty, string par, string defaultVal = "")
        {
            try
            {
                JsonElement propertiesElelment = new JsonElement();
                if (jsonProperty.Value.TryGetProperty(par, out propertiesElelment))
                {
                    return propertiesElelment.ToString();
                }
            }
            catch
            {
                //ignore
            }
            return defaultVal;
        }

        /// <summary>
        /// Parses the member's text with Boolean.Parse, which ignores case. A JSON true, printed as
        /// "True", and the string "false" both parse. Anything else, such as 1 or "yes", and an
        /// absent member give defaultVal.
        /// </summary>
        static bool TryGetBool(JsonProperty jsonProperty, string par, bool defaultVal = false)
        {
            try
            {
                JsonElement propertiesElelment = new JsonElement();
                if (jsonProperty.Value.TryGetProperty(par, out propertiesElelment))
                {
                    return Boolean.Parse(propertiesElelment.ToString());
                }
            }
            catch
            {
                //ignore
            }
            return defaultVal;
        }

        /// <summary>
        /// Accepts an integer written either as a JSON number or as a string, so 20000 and "20000"
        /// both give 20000. A fraction such as 2.5, a number outside the int range, or text falls
        /// back to defaultVal instead of throwing.
        /// </summary>
        static int TryGetInt(JsonProperty jsonProperty, string par, int defaultVal = 0)
        {
            try
            {
                JsonElement propertiesElelment = new JsonElement();
                if (jsonProperty.Value.TryGetProperty(par, out propertiesElelment))
                {
                    return Int32.Parse(propertiesElelment.ToString());
                }
            }
            catch
            {
                //ignore
            }
            return defaultVal;
        }

        /// <summary>
        /// Builds the EffectConfigInfo for an effect of the program type from its settings
        /// description. dirPath is the effect's full file path. It is kept as effectFullPath, and
        /// its parent folder becomes effectDictPath, the base for folderDropdown folders. Saved
        /// values come from the file PathHelp.GetDefaultConfig gives for the effect name and
        /// MonitorHelp.GetMonitorIndex(). Each description property becomes one item, in
        /// description order. A property that fails to parse is left out without notice.
        /// </summary>
        public static EffectConfigInfo EffectConfigParseString(string jsonString, string dirPath, string effectName, int iMonitor)
        {
            // Comments in the description are skipped and trailing commas are accepted, so
            // hand-edited descriptions still parse. A MaxDepth of 0 selects the library's default
            // depth limit of 64. Every parser here uses the same options.
            var options = new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
                MaxDepth = 0,
            };

            EffectConfigInfo effectConfigInfo = new EffectConfigInfo();
            effectConfigInfo.effectName = effectName;
            effectConfigInfo.effectFullPath = dirPath;
            effectConfigInfo.effectType = EffectConfigInfo.TYPE_PROGRAM;

            // From here on dirPath is the folder. Example: "D:\fx\wave\entry" stays in
            // effectFullPath, and "D:\fx\wave" becomes effectDictPath.
            dirPath = Path.GetDirectoryName(dirPath);
            //配置包含MD5
            var dirMd5 = AssistHelp.GetStringMD5(dirPath);
            effectConfigInfo.effectDictPath = dirPath;
            // The config path, the folder of saved config files and its listing all come from
            // PathHelp by effect name. effectConfigPath is also where SaveConfig writes when given
            // no path, which closes the loop between loading and saving.
            effectConfigInfo.effectConfigPath = PathHelp.GetDefaultConfig(effectName, MonitorHelp.GetMonitorIndex());
            effectConfigInfo.effectConfigFolder = PathHelp.GetConfigListFolder(effectName);
            effectConfigInfo.configFileItems = PathHelp.GetConfigList(effectConfigInfo.effectConfigFolder);
            //get default value
            var lastConfig = GetLastConfig(effectConfigInfo.effectConfigPath);

            // The document is disposed at the end of this block. Every value taken from it is
            // turned into a string or number first. The background folder listings read only
            // configItem fields, so nothing outlives the document.
            using (JsonDocument document = JsonDocument.Parse(jsonString, options))
            {
                JsonElement root = document.RootElement;
                //遍历Key值
                foreach (var jsonProperty in root.EnumerateObject())
                {
                    // Because of the per-item try, a missing "type", "text" or "value" member
                    // drops just that item. So does any error in a case below that the case does
                    // not catch itself. The remaining items still load.
                    try
                    {
                        var configItem = new EffectConfigItem();
                        configItem.key = jsonProperty.Name;
                        configItem.type = jsonProperty.Value.GetProperty("type").ToString();
                        configItem.text = jsonProperty.Value.GetProperty("text").ToString();
                        configItem.defaultValue = jsonProperty.Value.GetProperty("value").ToString();
                        // A saved value overrides the description default. Example: description
                        // value "50" and saved "80" for the same key give a current value of 80.
                        // defaultValue stays "50" for the layout and animation fallbacks below.
                        var itemValue = configItem.defaultValue;
                        if (lastConfig != null && lastConfig.ContainsKey(configItem.key))
                        {
                            itemValue = lastConfig[configItem.key];
                        }

                        // The type string is matched exactly and with case. An unrecognised string
                        // still produces an item, tagged UNKNOWN_INDEX.
                        switch (configItem.type)
                        {
                            //解析标题
                            case "title":
                                {
                                    configItem.typeIndex = EffectConfigItem.TITLE_INDEX;
                                    break;
                                }
                            //解析文本描述
                            case "label":
                                {
                                    configItem.typeIndex = EffectConfigItem.LABEL_INDEX;
                                    configItem.labelItem.value = itemValue;
                                    break;
                                }
                            case "split":
                                {
                                    configItem.typeIndex = EffectConfigItem.SPLIT_INDEX;
                                    break;
                                }
                            //解析勾选框
                            case "checkbox":
                                {
                                    // Only this parser tolerates a bad stored boolean. The index
                                    // is already set, so the item is kept and its checkbox value
                                    // is left as constructed. The other parsers let Boolean.Parse
                                    // throw, which drops the item.
                                    try
                                    {
                                        configItem.typeIndex = EffectConfigItem.CHECKBOX_INDEX;
                                        configItem.checkboxItem.value = Boolean.Parse(itemValue);
                                        break;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }
                            //解析颜色选择
                            case "color":
                                {
                                    configItem.typeIndex = EffectConfigItem.COLOR_INDEX;
                                    configItem.colorItem.value = itemValue;
                                    break;
                                }
                            //解析滑动条
                            case "slider":
                                {
                                    configItem.typeIndex = EffectConfigItem.SLIDER_INDEX;
                                    // min, max and tick are required here, unlike in sliderList
                                    // where they are optional. A missing member, or a non-integer
                                    // such as 0.5, throws and drops the item. The current value is
                                    // not limited to the range from min to max.
                                    configItem.sliderItem.min = Int32.Parse(jsonProperty.Value.GetProperty("min").ToString());
                                    configItem.sliderItem.max = Int32.Parse(jsonProperty.Value.GetProperty("max").ToString());
                                    configItem.sliderItem.tick = Int32.Parse(jsonProperty.Value.GetProperty("tick").ToString());
                                    configItem.sliderItem.value = Int32.Parse(itemValue);
                                    break;
                                }
                            //解析下拉菜单
                            case "dropdown":
                                {
                                    configItem.typeIndex = EffectConfigItem.DROPDOWN_INDEX;
                                    // The value is the selected option's index as an integer,
                                    // taken from the saved or default value. The option texts come
                                    // from the items array, in order, after any earlier entries
                                    // are cleared.
                                    configItem.dropdownItem.value = Int32.Parse(itemValue);
                                    configItem.dropdownItem.items.Clear();
                                    var vItems = jsonProperty.Value.GetProperty("items");
                                    foreach (var item in vItems.EnumerateArray())
                                    {
                                        // Each element is stored through ToString, so a number 3
                                        // in the items array becomes the option text "3".
                                        configItem.dropdownItem.items.Add(item.ToString());
                                    }
                                    break;
                                }
                            //解析文件列表
                            case "folderDropdown":
                                {
                                    configItem.typeIndex = EffectConfigItem.FOLDER_DROPDOWN_INDEX;
                                    configItem.folderItem.filter = jsonProperty.Value.GetProperty("filter").ToString();
                                    configItem.folderItem.folder = jsonProperty.Value.GetProperty("folder").ToString();
                                    configItem.folderItem.value = itemValue;
                                    // The list folder is effectDictPath, a backslash, and the
                                    // description's folder member. Example: effectDictPath
                                    // "D:\fx\wave" and folder "images" give "D:\fx\wave\images".
                                    configItem.folderItem.path = effectConfigInfo.effectDictPath + @"\" + configItem.folderItem.folder ;
                                    configItem.folderItem.items.Clear();
                                    //异步加载文件
                                    Task.Run(() => {
                                        /*启动一个异步线程*/
                                        try
                                        {
                                            // This runs on the thread pool and can finish after
                                            // the parser has returned, so the items list may still
                                            // be empty when the caller first reads it. The lambda
                                            // captures the configItem declared inside the loop
                                            // body, so each task fills its own item's list.
                                            if (Directory.Exists(configItem.folderItem.path))
                                            {
                                                foreach (var f in Directory.GetFiles(configItem.folderItem.path))
                                                {
                                                    if (string.IsNullOrEmpty(configItem.folderItem.filter))
                                                    {
                                                        configItem.folderItem.items.Add(Path.GetFileName(f));
                                                    }
                                                    else
                                                    {
                                                        // The filter test builds "*" plus the file's
                                                        // extension and looks for it inside the filter text,
                                                        // with case. Example: filter "*.png;*.jpg" keeps
                                                        // a.png and b.jpg but not c.PNG or d.gif. An empty
                                                        // filter keeps every file. Only file names are
                                                        // stored, not full paths.
                                                        var ext = "*" + Path.GetExtension(f);
                                                        if (configItem.folderItem.filter.IndexOf(ext) != -1)
                                                        {
                                                            configItem.folderItem.items.Add(Path.GetFileName(f));
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        catch
                                        {
                                            //ignore
                                        }
                                    });
                                        
                                    break;
                                }
                            //解析文件选择
                            case "folderSelect":
                                {
                                    configItem.typeIndex = EffectConfigItem.FOLDER_SELECT_INDEX;
                                    // The value is a file path. The design savers later copy that
                                    // file and store the copy's name in its place.
                                    configItem.folderSelItem.value = itemValue;
                                    break;
                                }

                            //解析文本描述
                            case "font":
                                {
                                    configItem.typeIndex = EffectConfigItem.FONT_INDEX;
                                    // Font values are kept as the raw saved or default text, with
                                    // no checking here.
                                    configItem.fontItem.value = itemValue;
                                    break;
                                }
                            //解析列表
                            case "list":
                                {
                                    configItem.typeIndex = EffectConfigItem.LIST_INDEX;
                                    // The separator defaults to "," when the description has none.
                                    // It is set before SetValue, which receives the whole saved or
                                    // default string.
                                    var paraSeq = TryGetString(jsonProperty, "separator", ",");
                                    configItem.listItem.separator = paraSeq;
                                    configItem.listItem.SetValue(itemValue);
                                    break;
                                }
                            //解析按键
                            case "button":
                                {
                                    configItem.typeIndex = EffectConfigItem.BUTTON_INDEX;
                                    break;
                                }

                            //滑块列表
                            case "sliderList":
                                {
                                    try
                                    {
                                        // Every member is optional. count defaults to 0, which
                                        // yields no sliders. min, max, tick and subtext default to
                                        // empty strings, which MakeSliderList turns into zero
                                        // values and index labels.
                                        var paraSeq = TryGetString(jsonProperty, "separator", ",");

                                        configItem.typeIndex = EffectConfigItem.SLIDERLIST_INDEX;
                                        var paraCount = TryGetInt(jsonProperty, "count" ,0);
                                        var paraMin = TryGetString(jsonProperty, "min", "");
                                        var paraMax = TryGetString(jsonProperty, "max", "");
                                        var paraTick = TryGetString(jsonProperty, "tick", "");
                                        var paraSubText = TryGetString(jsonProperty, "subtext", "");

                                        // itemValue, the saved or default string, supplies both
                                        // the slider values and their defaultVal. The separator
                                        // and count are stored on the item next to the new slider
                                        // collection.
                                        var vSubItems = MakeSliderList(paraCount, paraSeq, paraMin, paraMax, paraTick, itemValue, paraSubText);
                                        configItem.sliderListItem.separator = paraSeq;
                                        configItem.sliderListItem.itemCount = paraCount;
                                        configItem.sliderListItem.items = new ObservableCollection<slider>(vSubItems);

                                        break;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }



                            case "layout":
                                {
                                    configItem.typeIndex = EffectConfigItem.LAYOUT_INDEX;
                                    // The default is registered first, then the saved value is
                                    // tried. When SetValue reports false, the item is set back to
                                    // the description default, so a malformed saved layout does
                                    // not stop the item from loading.
                                    configItem.layoutItem.SetDefaultValue(configItem.defaultValue);
                                    if (!configItem.layoutItem.SetValue(itemValue))
                                    {
                                        configItem.layoutItem.SetValue(configItem.defaultValue);
                                        itemValue = configItem.defaultValue;
                                    }
                                    break;
                                }


                            case "animation":
                                {
                                    configItem.typeIndex = EffectConfigItem.ANIMATION_INDEX;
                                    var paraShowLoopType = TryGetBool(jsonProperty, "showLoopType", false);
                                    var paraSpeedMin = TryGetInt(jsonProperty, "speedMin", 0);
                                    var paraSpeedMax = TryGetInt(jsonProperty, "speedMax", 100);
                                    var paraTimeMin = TryGetInt(jsonProperty, "timeMin", 0);
                                    // Each bound falls back when it is absent or not an integer:
                                    // speed 0 to 100, time 0 to 20000, range 0 to 100. Both flags
                                    // fall back to false.
                                    var paraTimeMax = TryGetInt(jsonProperty, "timeMax", 20000);
                                    var paraRangeMin = TryGetInt(jsonProperty, "rangeMin", 0);
                                    var paraRangeMax = TryGetInt(jsonProperty, "rangeMax", 100);
                                    var paraIsColorType = TryGetBool(jsonProperty, "isColorType",false);

                                    configItem.animationItem.showLoopType = paraShowLoopType;
                                    configItem.animationItem.speedMin = paraSpeedMin;
                                    configItem.animationItem.speedMax = paraSpeedMax;
                                    configItem.animationItem.timeMin = paraTimeMin;
                                    configItem.animationItem.timeMax = paraTimeMax;
                                    configItem.animationItem.rangeMin = paraRangeMin;
                                    configItem.animationItem.rangeMax = paraRangeMax;
                                    configItem.animationItem.isColorType = paraIsColorType;
                                    // Same order as for layout: default first, then the saved
                                    // value, reverting to the default when SetValue rejects it.
                                    configItem.animationItem.SetDefaultValue(configItem.defaultValue);
                                    if (!configItem.animationItem.SetValue(itemValue))
                                    {
                                        configItem.animationItem.SetValue(configItem.defaultValue);
                                        itemValue = configItem.defaultValue;
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Unknown types stay in the list rather than being dropped.
                                    // Savers that skip negative typeIndex values decide later
                                    // whether they are written.
                                    configItem.typeIndex = EffectConfigItem.UNKNOWN_INDEX;
                                    break;
                                }
                        }

                        // The item is added only when nothing above threw outside an inner catch.
                        // It takes the position its property has in the description.
                        effectConfigInfo.items.Add(configItem);
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }

            // An empty description object, or one whose every property fails, yields an info
            // object with its paths set but no items.
            return effectConfigInfo;
        }

        /// <summary>
        /// A lenient integer parse used for the parts of a slider list. "7" gives 7, while "",
        /// "7x", null or a value beyond the int range give 0 instead of throwing.
        /// </summary>
        public static int GetStringInt(string val)
        {
            try
            {
                return int.Parse(val);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// An index past the end falls back to the first element, so one value can serve every
        /// slider. Example: ["100"] with index 3 gives "100"; ["0","5"] with index 1 gives "5".
        /// String.Split always returns at least one element, so vals[0] exists for the arrays built
        /// in MakeSliderList.
        /// </summary>
        public static string GetArray(string[] vals, int index)
        {
            if (index < vals.Length)
                return vals[index];
            return vals[0];
        }

        /// <summary>
        /// Builds count sliders from separator-joined strings. Slider i takes part i of each
        /// string, or the first part when there are fewer parts. Example: count 3, separator ",",
        /// min "0", max "100,50,10", tick "1", values "10,20", text "". The sliders get max 100, 50
        /// and 10, min 0, tick 1, values 10, 20 and 10, and labels "0", "1" and "2".
        /// </summary>
        public static List<slider> MakeSliderList(int count, string seqStr, string minVals, string maxVals, string tickVals, string defVals, string textVals)
        {
            List<slider> vSubItems = new List<slider>();
            try
            {
                var mins = minVals.Split(seqStr);
                var maxs = maxVals.Split(seqStr);
                var ticks = tickVals.Split(seqStr);
                var defaults = defVals.Split(seqStr);
                var texts = textVals.Split(seqStr);

                //如果是空字符串说明是默认模式, 所有的文字替换为1234...
                bool bEmpty = string.IsNullOrEmpty(texts[0]);


                for (int i = 0; i < count; i++)
                {

                    slider subItem = new slider();
                    subItem.index = i;
                    subItem.min = GetStringInt(GetArray(mins , i));
                    subItem.max = GetStringInt(GetArray(maxs, i));
                    subItem.tick = GetStringInt(GetArray(ticks, i));
                    subItem.value = GetStringInt(GetArray(defaults, i));
                    // defaultVal is copied from the parsed value. The parsers pass the saved
                    // string here, so when a list was saved, the saved numbers also become the
                    // sliders' defaults.
                    subItem.defaultVal = subItem.value;
                    if(bEmpty)
                    {
                        subItem.text = i.ToString();
                    }
                    else
                    {
                        subItem.text = GetArray(texts, i);
                    }

                    vSubItems.Add(subItem);
                }
            }
            catch
            { 
            }
            // When an exception occurs, such as from a null input string, the sliders built so far
            // are returned, possibly none, and nothing is reported.
            return vSubItems;
        }


        /// <summary>
        /// Does the same parse as the overload without iEffectType, with two differences. The
        /// effect type comes from the caller instead of being fixed to the program type. A checkbox
        /// whose value is not a boolean makes the whole item fail and be left out.
        /// </summary>
        public static EffectConfigInfo EffectConfigParseString(string jsonString, string dirPath, string effectName, int iMonitor, int iEffectType)
        {
            var options = new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
                MaxDepth = 0,
            };

            EffectConfigInfo effectConfigInfo = new EffectConfigInfo();
            effectConfigInfo.effectName = effectName;
            effectConfigInfo.effectFullPath = dirPath;
            effectConfigInfo.effectType = iEffectType;

            dirPath = Path.GetDirectoryName(dirPath);
            //配置包含MD5
            var dirMd5 = AssistHelp.GetStringMD5(dirPath);
            effectConfigInfo.effectDictPath = dirPath;
            // As in the first overload, saved values come from the default config for the effect
            // name and current monitor, not from any file under dirPath.
            effectConfigInfo.effectConfigPath = PathHelp.GetDefaultConfig(effectName, MonitorHelp.GetMonitorIndex());
            effectConfigInfo.effectConfigFolder = PathHelp.GetConfigListFolder(effectName);
            effectConfigInfo.configFileItems = PathHelp.GetConfigList(effectConfigInfo.effectConfigFolder);
            //get default value
            var lastConfig = GetLastConfig(effectConfigInfo.effectConfigPath);

            using (JsonDocument document = JsonDocument.Parse(jsonString, options))
            {
                JsonElement root = document.RootElement;
                //遍历Key值
                foreach (var jsonProperty in root.EnumerateObject())
                {
                    try
                    {
                        var configItem = new EffectConfigItem();
                        configItem.key = jsonProperty.Name;
                        configItem.type = jsonProperty.Value.GetProperty("type").ToString();
                        configItem.text = jsonProperty.Value.GetProperty("text").ToString();
                        configItem.defaultValue = jsonProperty.Value.GetProperty("value").ToString();
                        var itemValue = configItem.defaultValue;
                        if (lastConfig != null && lastConfig.ContainsKey(configItem.key))
                        {
                            itemValue = lastConfig[configItem.key];
                        }

                        switch (configItem.type)
                        {
                            //解析标题
                            case "title":
                                {
                                    configItem.typeIndex = EffectConfigItem.TITLE_INDEX;
                                    break;
                                }
                            //解析文本描述
                            case "label":
                                {
                                    configItem.typeIndex = EffectConfigItem.LABEL_INDEX;
                                    configItem.labelItem.value = itemValue;
                                    break;
                                }
                            case "split":
                                {
                                    configItem.typeIndex = EffectConfigItem.SPLIT_INDEX;
                                    break;
                                }
                            //解析勾选框
                            case "checkbox":
                                {
                                    configItem.typeIndex = EffectConfigItem.CHECKBOX_INDEX;
                                    // There is no inner try here, so a value such as "yes", or an
                                    // empty saved value, throws, and the per-item catch drops the
                                    // item.
                                    configItem.checkboxItem.value = Boolean.Parse(itemValue);
                                    break;
                                }
                            //解析颜色选择
                            case "color":
                                {
                                    configItem.typeIndex = EffectConfigItem.COLOR_INDEX;
                                    configItem.colorItem.value = itemValue;
                                    break;
                                }
                            //解析滑动条
                            case "slider":
                                {
                                    configItem.typeIndex = EffectConfigItem.SLIDER_INDEX;
                                    configItem.sliderItem.min = Int32.Parse(jsonProperty.Value.GetProperty("min").ToString());
                                    configItem.sliderItem.max = Int32.Parse(jsonProperty.Value.GetProperty("max").ToString());
                                    configItem.sliderItem.tick = Int32.Parse(jsonProperty.Value.GetProperty("tick").ToString());
                                    configItem.sliderItem.value = Int32.Parse(itemValue);
                                    break;
                                }
                            //解析下拉菜单
                            case "dropdown":
                                {
                                    configItem.typeIndex = EffectConfigItem.DROPDOWN_INDEX;
                                    configItem.dropdownItem.value = Int32.Parse(itemValue);
                                    configItem.dropdownItem.items.Clear();
                                    var vItems = jsonProperty.Value.GetProperty("items");
                                    foreach (var item in vItems.EnumerateArray())
                                    {
                                        configItem.dropdownItem.items.Add(item.ToString());
                                    }
                                    break;
                                }
                            //解析文件列表
                            case "folderDropdown":
                                {
                                    configItem.typeIndex = EffectConfigItem.FOLDER_DROPDOWN_INDEX;
                                    configItem.folderItem.filter = jsonProperty.Value.GetProperty("filter").ToString();
                                    configItem.folderItem.folder = jsonProperty.Value.GetProperty("folder").ToString();
                                    configItem.folderItem.value = itemValue;
                                    // effectDictPath is the folder of dirPath, so folder names in
                                    // the description are read as relative to the effect's own
                                    // folder.
                                    configItem.folderItem.path = effectConfigInfo.effectDictPath + @"\" + configItem.folderItem.folder;
                                    configItem.folderItem.items.Clear();
                                    //异步加载文件
                                    Task.Run(() => {
                                        /*启动一个异步线程*/
                                        try
                                        {
                                            // The list is filled in the background as in the first
                                            // overload. Readers of folderItem.items may see it
                                            // grow after this method returns.
                                            if (Directory.Exists(configItem.folderItem.path))
                                            {
                                                foreach (var f in Directory.GetFiles(configItem.folderItem.path))
                                                {
                                                    if (string.IsNullOrEmpty(configItem.folderItem.filter))
                                                    {
                                                        configItem.folderItem.items.Add(Path.GetFileName(f));
                                                    }
                                                    else
                                                    {
                                                        var ext = "*" + Path.GetExtension(f);
                                                        if (configItem.folderItem.filter.IndexOf(ext) != -1)
                                                        {
                                                            configItem.folderItem.items.Add(Path.GetFileName(f));
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        catch
                                        {
                                            //ignore
                                        }
                                    });

                                    break;
                                }
                            //解析文件选择
                            case "folderSelect":
                                {
                                    configItem.typeIndex = EffectConfigItem.FOLDER_SELECT_INDEX;
                                    configItem.folderSelItem.value = itemValue;
                                    break;
                                }

                            //解析文本描述
                            case "font":
                                {
                                    configItem.typeIndex = EffectConfigItem.FONT_INDEX;
                                    configItem.fontItem.value = itemValue;
                                    break;
                                }
                            //解析列表
                            case "list":
                                {
                                    configItem.typeIndex = EffectConfigItem.LIST_INDEX;
                                    var paraSeq = TryGetString(jsonProperty, "separator", ",");
                                    configItem.listItem.separator = paraSeq;
                                    configItem.listItem.SetValue(itemValue);
                                    break;
                                }
                            //解析按键
                            case "button":
                                {
                                    configItem.typeIndex = EffectConfigItem.BUTTON_INDEX;
                                    break;
                                }

                            //滑块列表
                            case "sliderList":
                                {
                                    try
                                    {
                                        var paraSeq = TryGetString(jsonProperty, "separator", ",");

                                        configItem.typeIndex = EffectConfigItem.SLIDERLIST_INDEX;
                                        var paraCount = TryGetInt(jsonProperty, "count", 0);
                                        var paraMin = TryGetString(jsonProperty, "min", "");
                                        var paraMax = TryGetString(jsonProperty, "max", "");
                                        var paraTick = TryGetString(jsonProperty, "tick", "");
                                        var paraSubText = TryGetString(jsonProperty, "subtext", "");

                                        // itemValue is the saved value when the key was saved and
                                        // the description value otherwise. It seeds both the
                                        // values and defaultVal of the sliders.
                                        var vSubItems = MakeSliderList(paraCount, paraSeq, paraMin, paraMax, paraTick, itemValue, paraSubText);
                                        configItem.sliderListItem.separator = paraSeq;
                                        configItem.sliderListItem.itemCount = paraCount;
                                        configItem.sliderListItem.items = new ObservableCollection<slider>(vSubItems);

                                        break;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }



                            case "layout":
                                {
                                    configItem.typeIndex = EffectConfigItem.LAYOUT_INDEX;
                                    configItem.layoutItem.SetDefaultValue(configItem.defaultValue);
                                    if (!configItem.layoutItem.SetValue(itemValue))
                                    {
                                        configItem.layoutItem.SetValue(configItem.defaultValue);
                                        itemValue = configItem.defaultValue;
                                    }
                                    break;
                                }


                            case "animation":
                                {
                                    configItem.typeIndex = EffectConfigItem.ANIMATION_INDEX;
                                    var paraShowLoopType = TryGetBool(jsonProperty, "showLoopType", false);
                                    var paraSpeedMin = TryGetInt(jsonProperty, "speedMin", 0);
                                    var paraSpeedMax = TryGetInt(jsonProperty, "speedMax", 100);
                                    var paraTimeMin = TryGetInt(jsonProperty, "timeMin", 0);
                                    var paraTimeMax = TryGetInt(jsonProperty, "timeMax", 20000);
                                    var paraRangeMin = TryGetInt(jsonProperty, "rangeMin", 0);
                                    var paraRangeMax = TryGetInt(jsonProperty, "rangeMax", 100);
                                    var paraIsColorType = TryGetBool(jsonProperty, "isColorType", false);

                                    configItem.animationItem.showLoopType = paraShowLoopType;
                                    configItem.animationItem.speedMin = paraSpeedMin;
                                    configItem.animationItem.speedMax = paraSpeedMax;
                                    configItem.animationItem.timeMin = paraTimeMin;
                                    configItem.animationItem.timeMax = paraTimeMax;
                                    configItem.animationItem.rangeMin = paraRangeMin;
                                    configItem.animationItem.rangeMax = paraRangeMax;
                                    configItem.animationItem.isColorType = paraIsColorType;

                                    configItem.animationItem.SetDefaultValue(configItem.defaultValue);
                                    if (!configItem.animationItem.SetValue(itemValue))
                                    {
                                        configItem.animationItem.SetValue(configItem.defaultValue);
                                        itemValue = configItem.defaultValue;
                                    }
                                    break;
                                }
                            default:
                                {
                                    configItem.typeIndex = EffectConfigItem.UNKNOWN_INDEX;
                                    break;
                                }
                        }

                        effectConfigInfo.items.Add(configItem);
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }

            // The info is returned while background folder listings may still be adding file names
            // to folderDropdown items.
            return effectConfigInfo;
        }

        /// <summary>
        /// Reads the settings description from strFile instead of taking it as a string, and marks
        /// the info as the video type. The file's folder becomes effectDictPath; effectFullPath is
        /// not filled here. When strFile does not exist, only effectType is set: there are no paths
        /// and no items, and no saved config is read.
        /// </summary>
        public static EffectConfigInfo EffectConfigParseFile(string strFile, string effectName, int iMonitor = 0)
        {
            EffectConfigInfo effectConfigInfo = new EffectConfigInfo();
            effectConfigInfo.effectType = EffectConfigInfo.TYPE_VIDEO;
            if (File.Exists(strFile))
            {
                var options = new JsonDocumentOptions
                {
                    CommentHandling = JsonCommentHandling.Skip,
                    AllowTrailingCommas = true,
                    MaxDepth = 0,
                };
                var jsonString = "";
                // Read with StreamReader's defaults: UTF-8 unless a byte order mark says
                // otherwise.
                using (StreamReader sr = new StreamReader(strFile))
                {
                    jsonString = sr.ReadToEnd();
                }
                var dirPath = Path.GetDirectoryName(strFile);
                effectConfigInfo.effectDictPath = dirPath;
                effectConfigInfo.effectName = effectName;
                effectConfigInfo.effectConfigPath = PathHelp.GetDefaultConfig(effectName, MonitorHelp.GetMonitorIndex());
                effectConfigInfo.effectConfigFolder = PathHelp.GetConfigListFolder(effectName);
                effectConfigInfo.configFileItems = PathHelp.GetConfigList(effectConfigInfo.effectConfigFolder);
                //get default value
                var lastConfig = GetLastConfig(effectConfigInfo.effectConfigPath);
                // The per-item parsing matches EffectConfigParseString, with the checkbox value
                // not guarded, as in the iEffectType overload. A malformed file throws out of
                // Parse and out of this method, since only per-item errors are caught.
                using (JsonDocument document = JsonDocument.Parse(jsonString, options))
                {
                    JsonElement root = document.RootElement;
                    //遍历Key值
                    foreach (var jsonProperty in root.EnumerateObject())
                    {
                        try
                        {
                            var configItem = new EffectConfigItem();
                            configItem.key = jsonProperty.Name;
                            configItem.type = jsonProperty.Value.GetProperty("type").ToString();
                            configItem.text = jsonProperty.Value.GetProperty("text").ToString();
                            configItem.defaultValue = jsonProperty.Value.GetProperty("value").ToString();
                            var itemValue = configItem.defaultValue;
                            if (lastConfig != null && lastConfig.ContainsKey(configItem.key))
                            {
                                itemValue = lastConfig[configItem.key];
                            }

                            switch (configItem.type)
                            {
                                //解析标题
                                case "title":
                                    {
                                        configItem.typeIndex = EffectConfigItem.TITLE_INDEX;
                                        break;
                                    }
                                //解析文本描述
                                case "label":
                                    {
                                        configItem.typeIndex = EffectConfigItem.LABEL_INDEX;
                                        configItem.labelItem.value = itemValue;
                                        break;
                                    }
                                case "split":
                                    {
                                        configItem.typeIndex = EffectConfigItem.SPLIT_INDEX;
                                        break;
                                    }
                                //解析勾选框
                                case "checkbox":
                                    {
                                        configItem.typeIndex = EffectConfigItem.CHECKBOX_INDEX;
                                        configItem.checkboxItem.value = Boolean.Parse(itemValue);
                                        break;
                                    }
                                //解析颜色选择
                                case "color":
                                    {
                                        configItem.typeIndex = EffectConfigItem.COLOR_INDEX;
                                        configItem.colorItem.value = itemValue;
                                        break;
                                    }
                                //解析滑动条
                                case "slider":
                                    {
                                        configItem.typeIndex = EffectConfigItem.SLIDER_INDEX;
                                        configItem.sliderItem.min = Int32.Parse(jsonProperty.Value.GetProperty("min").ToString());
                                        configItem.sliderItem.max = Int32.Parse(jsonProperty.Value.GetProperty("max").ToString());
                                        configItem.sliderItem.tick = Int32.Parse(jsonProperty.Value.GetProperty("tick").ToString());
                                        configItem.sliderItem.value = Int32.Parse(itemValue);
                                        break;
                                    }
                                //解析下拉菜单
                                case "dropdown":
                                    {
                                        configItem.typeIndex = EffectConfigItem.DROPDOWN_INDEX;
                                        configItem.dropdownItem.value = Int32.Parse(itemValue);
                                        configItem.dropdownItem.items.Clear();
                                        var vItems = jsonProperty.Value.GetProperty("items");
                                        foreach (var item in vItems.EnumerateArray())
                                        {
                                            configItem.dropdownItem.items.Add(item.ToString());
                                        }
                                        break;
                                    }
                                //解析文件列表
                                case "folderDropdown":
                                    {
                                        configItem.typeIndex = EffectConfigItem.FOLDER_DROPDOWN_INDEX;
                                        configItem.folderItem.filter = jsonProperty.Value.GetProperty("filter").ToString();
                                        configItem.folderItem.folder = jsonProperty.Value.GetProperty("folder").ToString();
                                        configItem.folderItem.value = itemValue;
                                        // Folder paths are relative to the description file's own
                                        // folder.
                                        configItem.folderItem.path = effectConfigInfo.effectDictPath + @"\" + configItem.folderItem.folder;
                                        configItem.folderItem.items.Clear();
                                        //异步加载文件
                                        Task.Run(() => {
                                            /*启动一个异步线程*/
                                            try
                                            {
                                                if (Directory.Exists(configItem.folderItem.path))
                                                {
                                                    foreach (var f in Directory.GetFiles(configItem.folderItem.path))
                                                    {
                                                        if (string.IsNullOrEmpty(configItem.folderItem.filter))
                                                        {
                                                            configItem.folderItem.items.Add(Path.GetFileName(f));
                                                        }
                                                        else
                                                        {
                                                            var ext = "*" + Path.GetExtension(f);
                                                            if (configItem.folderItem.filter.IndexOf(ext) != -1)
                                                            {
                                                                configItem.folderItem.items.Add(Path.GetFileName(f));
                                                            }
                                                        }

                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                //ignore
                                            }
                                        });

                                        break;
                                    }
                                //解析文件选择
                                case "folderSelect":
                                    {
                                        configItem.typeIndex = EffectConfigItem.FOLDER_SELECT_INDEX;

                                        configItem.folderSelItem.value = itemValue;

                                        break;
                                    }

                                //解析文本描述
                                case "font":
                                    {
                                        configItem.typeIndex = EffectConfigItem.FONT_INDEX;
                                        configItem.fontItem.value = itemValue;
                                        break;
                                    }
                                //解析列表
                                case "list":
                                    {
                                        configItem.typeIndex = EffectConfigItem.LIST_INDEX;
                                        var paraSeq = TryGetString(jsonProperty, "separator", ",");
                                        configItem.listItem.separator = paraSeq;
                                        configItem.listItem.SetValue(itemValue);
                                        break;
                                    }
                                //解析按键
                                case "button":
                                    {
                                        configItem.typeIndex = EffectConfigItem.BUTTON_INDEX;
                                        break;
                                    }

                                //滑块列表
                                case "sliderList":
                                    {
                                        try
                                        {
                                            var paraSeq = TryGetString(jsonProperty, "separator", ",");

                                            configItem.typeIndex = EffectConfigItem.SLIDERLIST_INDEX;
                                            var paraCount = TryGetInt(jsonProperty, "count", 0);
                                            var paraMin = TryGetString(jsonProperty, "min", "");
                                            var paraMax = TryGetString(jsonProperty, "max", "");
                                            var paraTick = TryGetString(jsonProperty, "tick", "");
                                            var paraSubText = TryGetString(jsonProperty, "subtext", "");

                                            var vSubItems = MakeSliderList(paraCount, paraSeq, paraMin, paraMax, paraTick, itemValue, paraSubText);
                                            configItem.sliderListItem.separator = paraSeq;
                                            configItem.sliderListItem.itemCount = paraCount;
                                            configItem.sliderListItem.items = new ObservableCollection<slider>(vSubItems);

                                            break;
                                        }
                                        catch
                                        {
                                            break;
                                        }
                                    }


                                case "layout":
                                    {
                                        configItem.typeIndex = EffectConfigItem.LAYOUT_INDEX;
                                        configItem.layoutItem.SetDefaultValue(configItem.defaultValue);
                                        if (!configItem.layoutItem.SetValue(itemValue))
                                        {
                                            configItem.layoutItem.SetValue(configItem.defaultValue);
                                            itemValue = configItem.defaultValue;
                                        }
                                        break;
                                    }


                                case "animation":
                                    {
                                        configItem.typeIndex = EffectConfigItem.ANIMATION_INDEX;
                                        var paraShowLoopType = TryGetBool(jsonProperty, "showLoopType", false);
                                        var paraSpeedMin = TryGetInt(jsonProperty, "speedMin", 0);
                                        var paraSpeedMax = TryGetInt(jsonProperty, "speedMax", 100);
                                        var paraTimeMin = TryGetInt(jsonProperty, "timeMin", 0);
                                        var paraTimeMax = TryGetInt(jsonProperty, "timeMax", 20000);
                                        var paraRangeMin = TryGetInt(jsonProperty, "rangeMin", 0);
                                        var paraRangeMax = TryGetInt(jsonProperty, "rangeMax", 100);
                                        var paraIsColorType = TryGetBool(jsonProperty, "isColorType", false);

                                        configItem.animationItem.showLoopType = paraShowLoopType;
                                        configItem.animationItem.speedMin = paraSpeedMin;
                                        configItem.animationItem.speedMax = paraSpeedMax;
                                        configItem.animationItem.timeMin = paraTimeMin;
                                        configItem.animationItem.timeMax = paraTimeMax;
                                        configItem.animationItem.rangeMin = paraRangeMin;
                                        configItem.animationItem.rangeMax = paraRangeMax;
                                        configItem.animationItem.isColorType = paraIsColorType;

                                        configItem.animationItem.SetDefaultValue(configItem.defaultValue);
                                        if (!configItem.animationItem.SetValue(itemValue))
                                        {
                                            configItem.animationItem.SetValue(configItem.defaultValue);
                                            itemValue = configItem.defaultValue;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        configItem.typeIndex = EffectConfigItem.UNKNOWN_INDEX;
                                        break;
                                    }
                            }

                            effectConfigInfo.items.Add(configItem);
                        }
                        catch
                        {
                            //ignore
                        }
                    }
                }
            }
            // A missing file and an empty description both end here with no items.
            return effectConfigInfo;
        }

        //获取多组参数
        public static EffectConfigList GetMultiConfig(string configPath)
        {
            // Loads a multi-group config. A missing or unreadable file, or malformed JSON, gives
            // an empty EffectConfigList, because every exception is swallowed. A file holding just
            // null deserializes to null and is returned as null, so the multi-group parser checks
            // for it.
            var result = new EffectConfigList();
            try
            { 
                if (File.Exists(configPath))
                {
                    var strJson = "";
                    using (StreamReader sr = new StreamReader(configPath))
                    {
                        strJson = sr.ReadToEnd();
                    }

                    // When the file exists and parses, the deserialized object is returned
                    // directly and the empty fallback created above goes unused.
                    return JsonSerializer.Deserialize<EffectConfigList>(strJson);
                }
            }
            catch(Exception)
            {
            }
            return result;
        }


        //保存多组配置
        public static void SaveMultiConfig(EffectConfigInfo effectConfig, string savePath = "", bool copyPath = false)
        {
            // Writes one EffectConfig for each head entry in vMultiConfigHeadItem, tagged with
            // that entry's key. Each holds a value for every item with a non-negative typeIndex.
            // Values come from GetMultiValue for that group and item, and empty results fall back
            // to the item's description default.
            try
            {
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = effectConfig.effectConfigPath;
                }

                if (!string.IsNullOrEmpty(savePath))
                {
                    var dir = Path.GetDirectoryName(savePath);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    var options = new JsonSerializerOptions { WriteIndented = true };

                    //遍历多组配置
                    var demoMultiShareEffectConfig = new EffectConfigList();
                    //遍历每一个KEY对应的配置信息
                    foreach (var config in effectConfig.vMultiConfigHeadItem)
                    {
                        var demoShareEffectConfig = new EffectConfig();
                        // The group key tags each EffectConfig, so GetMultiConfig can read the
                        // file back with its groups apart.
                        demoShareEffectConfig.sConfigKey = config.key;
                        //遍历配置
                        foreach (var item in effectConfig.items)
                        {
                            if (item.typeIndex >= 0)
                            {
                                // An empty stored value counts as missing. Example: group "night"
                                // with no stored "speed" writes the description's "speed" default,
                                // while group "default" holding "70" writes 70.
                                var value = effectConfig.GetMultiValue(demoShareEffectConfig.sConfigKey, item.key ,"");
                                //如果没有配置那么走默认流程
                                if (string.IsNullOrEmpty(value))
                                {
                                    value = item.defaultValue;
                                }
                                // With copyPath set, folderSelect files are copied into the folder
                                // of savePath, as in the design savers. Without it, the full path
                                // is written.
                                if(copyPath && item.typeIndex == EffectConfigItem.FOLDER_SELECT_INDEX)
                                {
                                    //复制相关文件.
                                    var filename = value;
                                    string filenameExtername = "";
                                    try
                                    {
                                        if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                        {
                                            filenameExtername = Path.GetFileName(CopyFileToDir(filename, dir));
                                        }
                                    }
                                    catch
                                    {
                                        // Here a copy that throws keeps the original full path,
                                        // unlike the design savers, which write an empty string. A
                                        // missing file still gives an empty string, because no
                                        // exception occurs in that case.
                                        filenameExtername = value;
                                    }

                                    demoShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = item.key, sValue = filenameExtername });
                                }
                                else
                                {
                                    demoShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = item.key, sValue = value });
                                }
                            }
                        }
                        // Groups are written in vMultiConfigHeadItem order, and each group's
                        // values in effectConfig.items order.
                        demoMultiShareEffectConfig.vConfigs.Add(demoShareEffectConfig);
                    }

                    //序列化
                    var strJson = JsonSerializer.Serialize(demoMultiShareEffectConfig, options);
                    using (StreamWriter sw = File.CreateText(savePath))
                    {
                        sw.Write(strJson);
                        sw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are shown as text, as in SaveConfig, and not rethrown.
                MessageBox.Show(ex.ToString());
            }
        }

        //产生多组配置设计.
        public static void SaveDesignMulti(EffectConfigInfo effectConfig,
                string fileName, string designName, string designDesc, string author = "", string email = "", string designRatio = "", bool bSavePlugin = false,
                string groupName = "", int iEnergyLevel = 3)
        {
            // The multi-group counterpart of SaveDesign, also run on its own foreground thread.
            // config.cfg holds an EffectConfigList with one entry per group, built as in
            // SaveMultiConfig with copying always on. design.cfg gets the same metadata. Unlike
            // SaveDesign, the effect name is recorded as is, and a missing folderSelect file gives
            // an empty value instead of stopping the save.
            Thread t = new Thread(new ThreadStart(() => {
                try
                {
                    var dir = GetDesignPath(fileName) ?? "";
                    // The same concatenation rule as SaveDesign applies: GetDesignPath must return
                    // a path that ends in a separator.
                    var savePath = dir + @"config.cfg";

                    if (!string.IsNullOrEmpty(savePath))
                    {
                        var dirPath = Path.GetDirectoryName(savePath);
                        if (!Directory.Exists(dirPath))
                            Directory.CreateDirectory(dirPath);

                        var options = new JsonSerializerOptions { WriteIndented = true };

                        //遍历多组配置

                        var demoMultiShareEffectConfig = new EffectConfigList();
                        //遍历每一个KEY对应的配置信息
                        foreach (var config in effectConfig.vMultiConfigHeadItem)
                        {
                            var demoShareEffectConfig = new EffectConfig();
                            demoShareEffectConfig.sConfigKey = config.key;
                            //遍历配置
                            foreach (var item in effectConfig.items)
                            {
                                if (item.typeIndex >= 0)
                                {
                                    var value = effectConfig.GetMultiValue(demoShareEffectConfig.sConfigKey, item.key, "");
                                    //如果没有配置那么走默认流程
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        // An empty group value falls back to the description
                                        // default before any copying, so a default folderSelect
                                        // path is copied as well.
                                        value = item.defaultValue;
                                    }
                                    if (item.typeIndex == EffectConfigItem.FOLDER_SELECT_INDEX)
                                    {
                                        //复制相关文件.
                                        var filename = value;
                                        string filenameExtername = "";
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                            {
                                                {
                                                    // The file is copied into dirPath, the design folder
                                                    // without its trailing separator. If the copy
                                                    // throws, the value becomes empty, not the original
                                                    // path as in SaveMultiConfig.
                                                    filenameExtername = Path.GetFileName(CopyFileToDir(filename, dirPath));
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            //ignore
                                        }
                                        demoShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = item.key, sValue = filenameExtername });
                                    }
                                    else
                                    {
                                        demoShareEffectConfig.vConfig.Add(new ConfigItem() { sKey = item.key, sValue = value });
                                    }
                                }
                            }
                            demoMultiShareEffectConfig.vConfigs.Add(demoShareEffectConfig);
                        }


                        //序列化
                        var strJson = JsonSerializer.Serialize(demoMultiShareEffectConfig, options);
                        // This overwrites any config.cfg already in the folder, so saving a design
                        // under an existing fileName replaces its values.
                        using (StreamWriter sw = File.CreateText(savePath))
                        {
                            sw.Write(strJson);
                            sw.Flush();
                        }


                        //产生指定文件
                        savePath = dir + @"design.cfg";
                        var effectDesign = new EffectDesign();
                        effectDesign.author = author;
                        effectDesign.email = email;
                        effectDesign.sName = designName;
                        effectDesign.sDesc = designDesc;
                        // No effect-name substitution happens here, unlike in SaveDesign.
                        effectDesign.sEffectName = effectConfig.effectName;

                        effectDesign.sConfigFile = "config.cfg";
                        effectDesign.sThumbFile = "thumb.jpg";
                        effectDesign.lCreatTime = AssistHelp.ConvertDateTimeToLong(DateTime.Now);
                        effectDesign.iEffectType = effectConfig.effectType;
                        effectDesign.sDesignRatio = designRatio;
                        effectDesign.bSavePlugin = bSavePlugin;
                        effectDesign.sGroup = groupName;
                        effectDesign.iEnergyLevel = iEnergyLevel;
                        var strDesign = JsonSerializer.Serialize(effectDesign, options);
                        using (StreamWriter sw = File.CreateText(savePath))
                        {
                            sw.Write(strDesign);
                            sw.Flush();
                        }

                        // As in SaveDesign, the refresh runs on the save thread, after both files
                        // have been written.
                        EffectConfigEvent.Instance.RefhreshDesign(savePath, effectDesign);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }));
            // Returns at once. The save finishes later, and no handle to it is kept.
            t.Start();

        }



        /// <summary>
        /// Parses a description for an effect with several setting groups. It marks the info as
        /// multi-group, loads saved groups through GetMultiConfig from the default config path, and
        /// takes each item's current value from the "default" group, falling back to the
        /// description value. iEffectType defaults to the program type.
        /// </summary>
        public static EffectConfigInfo EffectMultiConfigParseString(string jsonString, string dirPath, string effectName, int iMonitor, int iEffectType = EffectConfigInfo.TYPE_PROGRAM)
        {
            var options = new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
                MaxDepth = 0,
            };

            EffectConfigInfo effectConfigInfo = new EffectConfigInfo();
            effectConfigInfo.effectName = effectName;
            effectConfigInfo.effectFullPath = dirPath;
            effectConfigInfo.effectType = iEffectType;
            //开启多组参数设置
            effectConfigInfo.isMultiConfigs = true;


            // As in the single-group parsers, effectFullPath keeps the full path and
            // effectDictPath gets its folder.
            dirPath = Path.GetDirectoryName(dirPath);
            //配置包含MD5
            var dirMd5 = AssistHelp.GetStringMD5(dirPath);
            effectConfigInfo.effectDictPath = dirPath;
            effectConfigInfo.effectConfigPath = PathHelp.GetDefaultConfig(effectName, MonitorHelp.GetMonitorIndex());
            effectConfigInfo.effectConfigFolder = PathHelp.GetConfigListFolder(effectName);
            effectConfigInfo.configFileItems = PathHelp.GetConfigList(effectConfigInfo.effectConfigFolder);
            //get default value
            var multiConfig = GetMultiConfig(effectConfigInfo.effectConfigPath);

            var isInitialEmpty = true;
            var defaultKey = "";

            // Null, a missing list and an empty list all count as no saved groups. The items then
            // use description values only, and InitMultiDefualtConfig runs after the loop.
            if (multiConfig == null || multiConfig.vConfigs == null || multiConfig.vConfigs.Count == 0)
            {
                //只要不保存依然采用初始默认值
                defaultKey = "default";
                isInitialEmpty = true;
            }
            else
            {
                //载入已有多组配置
                effectConfigInfo.InitMultiConfig(multiConfig);
                defaultKey = "default";
                isInitialEmpty = false;
            }




            using (JsonDocument document = JsonDocument.Parse(jsonString, options))
            {
                JsonElement root = document.RootElement;
                //遍历Key值
                foreach (var jsonProperty in root.EnumerateObject())
                {
                    try
                    {
                        var configItem = new EffectConfigItem();
                        configItem.key = jsonProperty.Name;
                        configItem.type = jsonProperty.Value.GetProperty("type").ToString();
                        configItem.text = jsonProperty.Value.GetProperty("text").ToString();

                        //全局设置，作为初始默认值,此处作为解析, 实际载入逻辑在后面
                        configItem.defaultValue = jsonProperty.Value.GetProperty("value").ToString();
                        var itemValue = configItem.defaultValue;
                        // Saved values are read back from the info object that InitMultiConfig
                        // filled above, so the groups have to be loaded before this loop. Only the
                        // "default" group feeds the item values, and an empty stored value is
                        // ignored. Example: a stored "speed" of "" in the default group keeps the
                        // description value.
                        if (!isInitialEmpty)
                        {
                            var temp = effectConfigInfo.GetMultiValue(defaultKey, configItem.key ,"");
                            if(!string.IsNullOrEmpty(temp))
                            {
                                itemValue = temp;
                            }
                        }

                        switch (configItem.type)
                        {
                            //解析标题
                            case "title":
                                {
                                    configItem.typeIndex = EffectConfigItem.TITLE_INDEX;
                                    break;
                                }
                            //解析文本描述
                            case "label":
                                {
                                    configItem.typeIndex = EffectConfigItem.LABEL_INDEX;
                                    configItem.labelItem.value = itemValue;
                                    break;
                                }
                            case "split":
                                {
                                    configItem.typeIndex = EffectConfigItem.SPLIT_INDEX;
                                    break;
                                }
                            //解析勾选框
                            case "checkbox":
                                {
                                    configItem.typeIndex = EffectConfigItem.CHECKBOX_INDEX;
                                    // As in the second single-group overload, a value that is not
                                    // a boolean drops the item.
                                    configItem.checkboxItem.value = Boolean.Parse(itemValue);
                                    break;
                                }
                            //解析颜色选择
                            case "color":
                                {
                                    configItem.typeIndex = EffectConfigItem.COLOR_INDEX;
                                    configItem.colorItem.value = itemValue;
                                    break;
                                }
                            //解析滑动条
                            case "slider":
                                {
                                    configItem.typeIndex = EffectConfigItem.SLIDER_INDEX;
                                    configItem.sliderItem.min = Int32.Parse(jsonProperty.Value.GetProperty("min").ToString());
                                    configItem.sliderItem.max = Int32.Parse(jsonProperty.Value.GetProperty("max").ToString());
                                    configItem.sliderItem.tick = Int32.Parse(jsonProperty.Value.GetProperty("tick").ToString());
                                    configItem.sliderItem.value = Int32.Parse(itemValue);
                                    break;
                                }
                            //解析下拉菜单
                            case "dropdown":
                                {
                                    configItem.typeIndex = EffectConfigItem.DROPDOWN_INDEX;
                                    configItem.dropdownItem.value = Int32.Parse(itemValue);
                                    configItem.dropdownItem.items.Clear();
                                    var vItems = jsonProperty.Value.GetProperty("items");
                                    foreach (var item in vItems.EnumerateArray())
                                    {
                                        configItem.dropdownItem.items.Add(item.ToString());
                                    }
                                    break;
                                }
                            //解析文件列表
                            case "folderDropdown":
                                {
                                    configItem.typeIndex = EffectConfigItem.FOLDER_DROPDOWN_INDEX;
                                    configItem.folderItem.filter = jsonProperty.Value.GetProperty("filter").ToString();
                                    configItem.folderItem.folder = jsonProperty.Value.GetProperty("folder").ToString();
                                    configItem.folderItem.value = itemValue;
                                    configItem.folderItem.path = effectConfigInfo.effectDictPath + @"\" + configItem.folderItem.folder;
                                    configItem.folderItem.items.Clear();
                                    //异步加载文件
                                    Task.Run(() => {
                                        /*启动一个异步线程*/
                                        try
                                        {
                                            // The listing runs in the background and may finish
                                            // after this method, and after InitMultiDefualtConfig,
                                            // have run.
                                            if (Directory.Exists(configItem.folderItem.path))
                                            {
                                                foreach (var f in Directory.GetFiles(configItem.folderItem.path))
                                                {
                                                    if (string.IsNullOrEmpty(configItem.folderItem.filter))
                                                    {
                                                        configItem.folderItem.items.Add(Path.GetFileName(f));
                                                    }
                                                    else
                                                    {
                                                        var ext = "*" + Path.GetExtension(f);
                                                        if (configItem.folderItem.filter.IndexOf(ext) != -1)
                                                        {
                                                            configItem.folderItem.items.Add(Path.GetFileName(f));
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        catch
                                        {
                                            //ignore
                                        }
                                    });

                                    break;
                                }
                            //解析文件选择
                            case "folderSelect":
                                {
                                    configItem.typeIndex = EffectConfigItem.FOLDER_SELECT_INDEX;
                                    configItem.folderSelItem.value = itemValue;
                                    break;
                                }

                            //解析文本描述
                            case "font":
                                {
                                    configItem.typeIndex = EffectConfigItem.FONT_INDEX;
                                    configItem.fontItem.value = itemValue;
                                    break;
                                }
                            //解析列表
                            case "list":
                                {
                                    configItem.typeIndex = EffectConfigItem.LIST_INDEX;
                                    var paraSeq = TryGetString(jsonProperty, "separator", ",");
                                    configItem.listItem.separator = paraSeq;
                                    configItem.listItem.SetValue(itemValue);
                                    break;
                                }
                            //解析按键
                            case "button":
                                {
                                    configItem.typeIndex = EffectConfigItem.BUTTON_INDEX;
                                    break;
                                }

                            //滑块列表
                            case "sliderList":
                                {
                                    try
                                    {
                                        var paraSeq = TryGetString(jsonProperty, "separator", ",");

                                        configItem.typeIndex = EffectConfigItem.SLIDERLIST_INDEX;
                                        var paraCount = TryGetInt(jsonProperty, "count", 0);
                                        var paraMin = TryGetString(jsonProperty, "min", "");
                                        var paraMax = TryGetString(jsonProperty, "max", "");
                                        var paraTick = TryGetString(jsonProperty, "tick", "");
                                        var paraSubText = TryGetString(jsonProperty, "subtext", "");

                                        // The sliders take their values from the "default" group's
                                        // string, or from the description value when that group
                                        // has none.
                                        var vSubItems = MakeSliderList(paraCount, paraSeq, paraMin, paraMax, paraTick, itemValue, paraSubText);
                                        configItem.sliderListItem.separator = paraSeq;
                                        configItem.sliderListItem.itemCount = paraCount;
                                        configItem.sliderListItem.items = new ObservableCollection<slider>(vSubItems);

                                        break;
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                }



                            case "layout":
                                {
                                    configItem.typeIndex = EffectConfigItem.LAYOUT_INDEX;
                                    configItem.layoutItem.SetDefaultValue(configItem.defaultValue);
                                    if (!configItem.layoutItem.SetValue(itemValue))
                                    {
                                        configItem.layoutItem.SetValue(configItem.defaultValue);
                                        itemValue = configItem.defaultValue;
                                    }
                                    break;
                                }

                            case "animation":
                                {
                                    configItem.typeIndex = EffectConfigItem.ANIMATION_INDEX;
                                    var paraShowLoopType = TryGetBool(jsonProperty, "showLoopType", false);
                                    var paraSpeedMin = TryGetInt(jsonProperty, "speedMin", 0);
                                    var paraSpeedMax = TryGetInt(jsonProperty, "speedMax", 100);
                                    var paraTimeMin = TryGetInt(jsonProperty, "timeMin", 0);
                                    var paraTimeMax = TryGetInt(jsonProperty, "timeMax", 20000);
                                    var paraRangeMin = TryGetInt(jsonProperty, "rangeMin", 0);
                                    var paraRangeMax = TryGetInt(jsonProperty, "rangeMax", 100);
                                    var paraIsColorType = TryGetBool(jsonProperty, "isColorType", false);
                                    configItem.animationItem.showLoopType = paraShowLoopType;
                                    configItem.animationItem.speedMin = paraSpeedMin;
                                    configItem.animationItem.speedMax = paraSpeedMax;
                                    configItem.animationItem.timeMin = paraTimeMin;
                                    configItem.animationItem.timeMax = paraTimeMax;
                                    configItem.animationItem.rangeMin = paraRangeMin;
                                    configItem.animationItem.rangeMax = paraRangeMax;
                                    configItem.animationItem.isColorType = paraIsColorType;

                                    configItem.animationItem.SetDefaultValue(configItem.defaultValue);
                                    // An animation string the item rejects is replaced by the
                                    // description default.
                                    if (!configItem.animationItem.SetValue(itemValue))
                                    {
                                        configItem.animationItem.SetValue(configItem.defaultValue);
                                        itemValue = configItem.defaultValue;
                                    }

                                    break;
                                }
                            default:
                                {
                                    configItem.typeIndex = EffectConfigItem.UNKNOWN_INDEX;
                                    break;
                                }
                        }

                        effectConfigInfo.items.Add(configItem);
                    }
                    catch
                    {
                        //ignore
                    }
                }
            }
            //如果是第一次, 那么保存默认的配置将拷贝写入Design目录.
            if(isInitialEmpty)
            {
                // Runs only when no saved groups were found. It comes after the loop, so the
                // complete item list with description values is in place when it is called.
                effectConfigInfo.InitMultiDefualtConfig();
            }

            // The returned info carries the parsed items and, when a saved file had groups, the
            // groups loaded from it.
            return effectConfigInfo;
        }



    }
}
