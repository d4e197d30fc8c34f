/*
 * Sends info and error messages to the ColkFx logger under one shared log name, swallowing any
 * exception the logger throws.
 */
namespace EffectConfigModule.SettingHelp
{
    //日志辅助类  
    public class LogHelper
    {
        /// <summary>
        /// Shared by both log methods; SetLogName replaces it for all later calls.
        /// </summary>
        static string _sName = "RalvaZa";
        //设置日志名称
        public static void SetLogName(string name)
        {
            _sName = name;
        }
        //日志记录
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
        //日志记录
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
