// Helpers the config code calls: where configs and designs live, the effect's monitor, the RenvaNia.AssistTools
// helpers under their effect-side names, and millisecond tick checks.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using RenvaNia;

namespace CydeRel
{
    /// <summary>Configs and designs live under the user's application-data folder, WelmeVan (designs in
    /// WelmeVan\Design, where the program reads them).</summary>
    public class PathHelp
    {
        static string GetRoot()
        {
            return AssistTools.Instance.GetAppdataPath("WelmeVan");
        }

        /// <summary>The design's folder, ending with a separator.</summary>
        public static string GetDesignPath(string designName)
        {
            return Path.Combine(GetRoot(), "Design", designName) + Path.DirectorySeparatorChar;
        }

        /// <summary>The effect's saved config on one monitor.</summary>
        public static string GetDefaultConfig(string effectName, int monitorIndex)
        {
            return Path.Combine(GetRoot(), "Config", effectName, "monitor" + monitorIndex + ".cfg");
        }

        /// <summary>The folder of the effect's config files for rotation.</summary>
        public static string GetConfigListFolder(string effectName)
        {
            return Path.Combine(GetRoot(), "Config", effectName, "List");
        }

        /// <summary>The .cfg files of the folder, listed as EffectConfigInfo.AddConfigPath lists a file.</summary>
        public static ObservableCollection<EffectConfigFileInfo> GetConfigList(string folder)
        {
            var list = new ObservableCollection<EffectConfigFileInfo>();
            if (Directory.Exists(folder))
            {
                foreach (var f in Directory.GetFiles(folder, "*.cfg"))
                {
                    list.Add(new EffectConfigFileInfo()
                    {
                        index = AssistHelp.GetInnerCfgIndex(),
                        fullPath = f.ToLower(),
                        fileName = Path.GetFileName(f).ToLower(),
                        dateTime = File.GetLastWriteTime(f).ToString("yyMMdd-HH:mm:ss"),
                    });
                }
            }
            return list;
        }
    }

    public class MonitorHelp
    {
        /// <summary>The 4th of the effect process's 9 arguments (host pid, guid, effect dll, monitor index, ...);
        /// 0 in any other process.</summary>
        public static int GetMonitorIndex()
        {
            var args = Environment.GetCommandLineArgs();
            if (args.Length >= 10 && int.TryParse(args[4], out var index))
                return index;
            return 0;
        }
    }

    public class AssistHelp
    {
        static int _innerCfgIndex = 0;

        public static string GetMD5FromFile(string path)
        {
            return AssistTools.Instance.GetFileMd5(path);
        }

        public static string GetStringMD5(string input)
        {
            return AssistTools.Instance.GetStringMd5(input);
        }

        public static long ConvertDateTimeToLong(DateTime dt)
        {
            return AssistTools.Instance.ConvertDateTimeToLong(dt);
        }

        /// <summary>A new id for a config file of the rotation list, unique in this process.</summary>
        public static UInt32 GetInnerCfgIndex()
        {
            return (UInt32)Interlocked.Increment(ref _innerCfgIndex);
        }
    }

    public class TimeHelp
    {
        /// <summary>Milliseconds since the system started.</summary>
        public static UInt64 GetTickCount64()
        {
            return ColkFx.Win32Desktop.Win32.GetTickCount64();
        }

        /// <summary>The current tick when more than interval ms have passed since startTick; else 0, with the
        /// whole seconds left (rounded up) in leftSec.</summary>
        public static UInt64 CheckIntervalLeft(UInt64 startTick, UInt64 interval, ref int leftSec)
        {
            var curTick = GetTickCount64();
            var passed = curTick - startTick;
            if (passed > interval)
                return curTick;
            leftSec = (int)((interval - passed + 999) / 1000);
            return 0;
        }

        public static bool CheckOperateInterval(string operateName, UInt64 interval = 1000)
        {
            return AssistTools.Instance.CheckOperateInterval(operateName, interval);
        }
    }
}
