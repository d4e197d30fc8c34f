/*
 * Process-wide helper reached through a lazily created singleton. It bundles unrelated utilities:
 * free space on the AppData drive, MD5 hex strings for files and strings, a random number helper,
 * a WPF scale-factor lookup, per-name call throttling, cached temp and AppData paths, and
 * millisecond timestamp conversions. The OS check runs once in the constructor. That cached flag
 * decides the order of the two ShowWindow calls in RefreshDesktop, which acts on the handle held
 * by DesktopWindowManger, so that manager must hold its handle before a refresh. No member takes a
 * lock.
 */
using ColkFx.Management;
using ColkFx.Win32Desktop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
namespace RenvaNia
{
    public class AssistTools
    {
        /// <summary>
        /// Lazy&lt;T&gt; with no factory builds the instance through the public parameterless
        /// constructor on the first read of Instance; since that constructor is public, other
        /// instances can still be created separately.
        /// </summary>
        private static Lazy<AssistTools> _lazyInstance = new Lazy<AssistTools>();
        public static AssistTools Instance { get {  return _lazyInstance.Value; } }
        /// <summary>
        /// Maps an operation name to the GetTickCount64 value of its last accepted call, read and
        /// updated only by CheckOperateInterval.
        /// </summary>
        private Dictionary<string, UInt64> _checkTickDict=new Dictionary<string, UInt64>();
        private Random _rnd;
        private bool _isWin7 = false;
        public String _tmpPath = "";
        public String _appPath = "";
        public AssistTools()
        {
            _rnd = new Random();
            // Computed once here; IsWin7 only returns this cached value, so the answer never
            // changes for the life of the instance.
            _isWin7 = IsWin7CompatibilityMode();
        }
        //获取本地当前磁盘 AppDataDiskSpace
        //单位MB
        public long GetAppDataDiskFreeSize()
        {
            try
            {
                // Splitting at ':' keeps the drive letter, so a path like
                // C:\Users\x\AppData\Roaming becomes C:\ for comparison with DriveInfo.Name; a
                // path with no colon, such as a network share, yields a name no drive has and ends
                // at return 0.
                string pWin7_AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string[] DisckList = pWin7_AppData.Split(':');
                string DisckLogo = "";
                if (DisckList.Length > 0 && !String.IsNullOrEmpty(DisckList[0]))
                {
                    DisckLogo = DisckList[0] + ":\\";
                }
                else
                {
                    return 0;
                }
                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    // Integer division truncates bytes to whole MB, e.g. 5,368,709,120 bytes gives
                    // 5120; an exception or an unmatched drive also gives 0, so 0 cannot tell an
                    // empty disk from a failure.
                    if (drive.Name == DisckLogo)
                    {
                        //MB
                        return drive.TotalFreeSpace / 1024 / 1024;
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        public string GetFileMd5(string filePath)
        {
            try
            {
                // Any failure, such as a missing or locked file, is swallowed and yields an empty
                // string.
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                    byte[] bytes = provider.ComputeHash(fileStream);
                    StringBuilder stringBuilder = new StringBuilder();
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        stringBuilder.Append(bytes[i].ToString("x2"));
                    }
                    // Returns 32 uppercase hex digits while GetStringMd5 returns lowercase, so
                    // results of the two methods only compare equal case-insensitively.
                    return stringBuilder.ToString().ToUpper();
                }
            }
            catch
            {
            }
            return "";
        }
        public string GetStringMd5(string input)
        {
            // The bytes come from Encoding.Default, so the hash of a non-ASCII string depends on
            // that encoding; a null input throws, since nothing here catches.
            byte[] data = MD5.Create().ComputeHash(Encoding.Default.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }
        private bool IsWin7CompatibilityMode()
        {
            int major = 0;
            int minor = 0;
            int build = 0;
            ColkFx.Management.Utils.GetNtVersionNumbers(ref major, ref minor, ref build);
            // Traces: version 6.1 and 6.0 give true, 6.2 gives false because minor exceeds 1, and
            // 10.0 gives false because major exceeds 6.
            if (major <= 6 && minor <= 1)
            {
                return true;
            }
            return false;
        }
        public int Rand(int n=9999999)
        {
            // Next yields 0 to Int32.MaxValue-1, so for a positive n the result lies in 0..n-1; n
            // of 0 throws DivideByZeroException.
            return _rnd.Next(0, Int32.MaxValue) % n;
        }

        public double GetDpiFromVisual(System.Windows.Media.Visual visual)
        {
            try
            {
                PresentationSource source = PresentationSource.FromVisual(visual);
                double dpi = 96;
                if (source?.CompositionTarget != null)
                {
                    // Returns a scale factor rather than DPI: an M11 of 1.5 makes dpi 144 and the
                    // result 1.5; no presentation source, or an exception, gives 1.
                    dpi = 96 * source.CompositionTarget.TransformToDevice.M11;
                }
                return dpi / 96;
            }
            catch
            {
            }
            return 1;
        }

        public bool IsWin7()
        {
            return _isWin7;
        }
      

        public void RefreshDesktop()
        {
            // Both branches toggle the same shared handle; on Win7 the last call passes 0,
            // otherwise it passes 1.
            if (IsWin7())
            {
                ColkFx.Win32Desktop.Win32.ShowWindow(DesktopWindowManger.Instance.WorkerwHandle, 1);
                ColkFx.Win32Desktop.Win32.ShowWindow(DesktopWindowManger.Instance.WorkerwHandle, 0);
            }
            else
            {
                ColkFx.Win32Desktop.Win32.ShowWindow(DesktopWindowManger.Instance.WorkerwHandle, 0);
                ColkFx.Win32Desktop.Win32.ShowWindow(DesktopWindowManger.Instance.WorkerwHandle, 1);
            }
            LogHelper.LogInfo("refresh");
        }
        private UInt64 CheckInterval(UInt64 lastTickCount, UInt64 interval = 1000)
        {
            var curTickCount = Win32.GetTickCount64();
            // Unsigned tick difference; 0 is the not-yet signal, so a caller only accepts a call
            // once strictly more than interval ms have passed.
            if ((curTickCount - lastTickCount) > interval)
            {
                return curTickCount;
            }
            return 0;
        }
        public bool CheckOperateInterval( string operateName,UInt64 interval=1000)
        {
            // The first call for a name is always accepted and starts its timer. With interval
            // 1000: accepted at tick 5000, a call at 5800 returns false and keeps 5000, a call at
            // 6001 returns true and stores 6001.
            if (!_checkTickDict.ContainsKey(operateName))
            {
                _checkTickDict.Add(operateName, Win32.GetTickCount64());
                return true;
            }
            var lastTick = _checkTickDict[operateName];
           var curTick= CheckInterval(lastTick, interval);
            if (curTick != 0)
            {
                _checkTickDict[operateName] = curTick;
                return true;
            }
            return false;
        }
        public String GetTempPath()
        {
            if (String.IsNullOrEmpty(_tmpPath))
            {
                // If TEMP is unset the cache stays empty and the variable is read again on the
                // next call.
                _tmpPath = Environment.GetEnvironmentVariable("TEMP");
            }
            return _tmpPath;
        }

        public String GetAppdataPath(string exPath="")
        {
            if (String.IsNullOrEmpty(_appPath))
            {
                _appPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            if (String.IsNullOrEmpty(exPath))
            {
                return _appPath;
            }
            // Joined with a single backslash, so exPath Foo\bar.txt gives the AppData folder plus
            // \Foo\bar.txt; a leading separator in exPath would produce a doubled one.
            return _appPath + "\\"+exPath;
        }


        /// <summary>
        /// 时间戳转换
        /// DateTime为当前或者制定时间转换为时间戳（精度：毫秒）
        /// 时间戳转换为时间将上面方法反过来即可
        /// </summary>
        /// <param name="dt">当前时间</param>
        /// <returns></returns>
        public Int64 ConvertDateTimeToLong(DateTime dt)
        {
            // The Unix epoch is shifted into local time so it can be subtracted from local
            // DateTime values.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));         //校正时区  
            TimeSpan toNow = dt.Subtract(dtStart);     //计算当前的时间和1970年1月1号的时间差  
            Int64  timeStamp = toNow.Ticks;
            // Ticks are 100 ns, so dropping the last four digits divides by 10000 toward zero:
            // 15,000,000 ticks (1.5 s) becomes 1500 ms; a tick string of four or fewer characters,
            // such as a zero difference, makes Substring or Parse throw.
            timeStamp = Int64.Parse(timeStamp.ToString().Substring(0, timeStamp.ToString().Length - 4));      //精度 毫秒 
            return timeStamp;
        }
        /// <summary>
        /// 将timeStamp转换成DateTime
        /// </summary>
        /// <param name="d">时间戳转换为时间</param>
        /// <returns>DateTime</returns>
        public DateTime ConvertLongToDateTime(Int64 d)
        {
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));         //校正时区  
            // Appending four zeros multiplies by 10000 to get ticks back, e.g. 1500 becomes
            // 15,000,000 ticks (1.5 s); a value too large for that product makes Parse throw
            // OverflowException.
            Int64 t = Int64.Parse(d.ToString() +"0000");
            TimeSpan toNow = new TimeSpan(t);    //利用时间戳计算
            return time.Add(toNow);
        }
    }
}
