/*
 * Static wrapper that forwards info and error lines to ColkFx.Log.LogUtils under one shared log
 * name and swallows any exception from the logger.
 */
namespace RenvaNia
{
    public class LogHelper
    {
        /// <summary>
        /// Changed by SetLogName; every later log call uses the new name.
        /// </summary>
        static string _sName = "LANVENIXDesktopProject";
        public static void SetLogName(string name)
        {
            _sName= name;
        }
        public static void LogInfo(string slog)
        {
            try
            {
                ColkFx.Log.LogUtils.Log(_sName, slog, 2);
            }
            catch
            {

            }
        }
        public static void LogError(string slog)
        {
            try
            {
                ColkFx.Log.LogUtils.Error(_sName, slog, 2);
            }
            catch
            {

            }
        }
    }
}
