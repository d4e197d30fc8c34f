// Stand-in for the outside UI kit's logger (ColkFx.Log): appends timestamped lines to Log/<name>.log beside the program.
using System;
using System.Diagnostics;
using System.IO;

namespace ColkFx.Log
{
    public static class LogUtils
    {
        private static readonly object _lock = new object();

        public static string GetLogFile(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "Log", name + ".log");
        }

        public static void Log(string name, string msg, int frame)
        {
            Write(name, "INFO", msg, frame + 1);
        }

        public static void Error(string name, string msg, int frame)
        {
            Write(name, "ERROR", msg, frame + 1);
        }

        /// <summary>frame is the stack depth, counted from Log/Error itself as 0, of the method named in the line.</summary>
        private static void Write(string name, string level, string msg, int frame)
        {
            var method = new StackFrame(frame).GetMethod();
            string where = method == null ? "" : method.DeclaringType?.Name + "." + method.Name;
            string file = GetLogFile(name);
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {where} {msg}{Environment.NewLine}");
            }
        }
    }
}
