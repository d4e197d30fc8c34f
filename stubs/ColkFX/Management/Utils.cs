// Stand-in for the outside UI kit's system helpers (ColkFx.Management): the OS version numbers.
using System;

namespace ColkFx.Management
{
    public static class Utils
    {
        /// <summary>Major, minor and build of the running OS (Windows 7 is 6.1, Windows 10/11 is 10.0).</summary>
        public static void GetNtVersionNumbers(ref int major, ref int minor, ref int build)
        {
            var v = Environment.OSVersion.Version;
            major = v.Major;
            minor = v.Minor;
            build = v.Build;
        }
    }
}
