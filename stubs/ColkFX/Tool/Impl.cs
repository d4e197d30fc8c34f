// Stand-in for the outside UI kit's autostart tool (ColkFx.Tool): the current user's Run key.
using Microsoft.Win32;
using System.IO;

namespace ColkFx.Tool
{
    public static class Impl
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public static bool IsStartUp(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                return key?.GetValue(name) != null;
        }

        /// <summary>Writes or removes the Run value <paramref name="name"/>: "dir\exe" args. The Run key shows no icon or description.</summary>
        public static void SetStartUp(string dir, string exeName, string name, bool startUp, string iconPath, string args, string description)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (startUp)
                    key.SetValue(name, "\"" + Path.Combine(dir, exeName) + "\" " + args);
                else if (key.GetValue(name) != null)
                    key.DeleteValue(name);
            }
        }
    }
}
