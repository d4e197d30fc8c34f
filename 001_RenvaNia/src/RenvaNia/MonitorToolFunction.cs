/*
 * Keeps a list of connected monitors, each with its screen rectangle, monitor handle and scale
 * factor, and uses it to parent WPF windows under the desktop's WorkerW or Progman window on a
 * chosen monitor. RefreshMonitor fills the list through EnumDisplayMonitors with the monitor at
 * the origin first. The index and handle lookups read the list without refreshing, so
 * RefreshMonitor or GetMonitorCount must run before them and before SetWindowToDeskTop.
 * SetWindowToDeskTop records each placed window by screen index in _monitorDesktopMgr. HideDesktop
 * and ShowDesktop act on those windows and then call AssistTools.RefreshDesktop, while CleanAll
 * toggles WorkerW itself. The IsFullWindow methods test whether the outermost window under a point
 * is maximized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Drawing;
using ColkFx.Management;
using ColkFx.Win32Desktop;

namespace RenvaNia
{
    public class MonitorToolFunction
    {
        /// <summary>
        /// Per-monitor record: MonitorRect holds the bounds in virtual-screen pixels, and
        /// MonitorDpi holds a scale factor where 1 means 96 DPI, so 144 DPI is stored as 1.5; it
        /// stays 1 when the DPI query fails.
        /// </summary>
        public class MonitorBaseInfo
        {
            public Rect MonitorRect { get; set; }

            public IntPtr hMonitor = IntPtr.Zero;
            public double MonitorDpi = 1;
            public MonitorBaseInfo()
            {
            }
        }
       
        private static  Lazy<MonitorToolFunction> _lazyInstance = new Lazy<MonitorToolFunction>();
        public static MonitorToolFunction Instance { get {  return _lazyInstance.Value; } }
        
        /// <summary>
        /// Kept in enumeration order, except that a monitor whose rectangle starts at (0,0) is
        /// moved to index 0; every screen index used in this class is a position in this list.
        /// </summary>
        private List<MonitorBaseInfo> _monitorInfos = new List<MonitorBaseInfo>();
        /// <summary>
        /// Maps a screen index to the window placed there by SetWindowToDeskTop; a slot can hold
        /// null after its previous window was closed, which the Hide and Show methods check for.
        /// </summary>
        public  Dictionary<int, Window> _monitorDesktopMgr= new Dictionary<int, Window>();


        /// <summary>
        /// EnumDisplayMonitors calls this once per monitor, with lprcMonitor pointing at that
        /// monitor's RECT; returning true continues the enumeration, and the false returned after
        /// an exception stops it.
        /// </summary>
        private bool _MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData)
        {
            try
            {
                Win32.RECT rc = (Win32.RECT)Marshal.PtrToStructure(lprcMonitor, typeof(Win32.RECT));
                // RECT edges become an origin and a size, e.g. Left 1920, Right 3840, Top 0,
                // Bottom 1080 gives (1920,0) with size 1920x1080.
                Rect thisR = new Rect(rc.Left, rc.Top, rc.Right - rc.Left, rc.Bottom - rc.Top);
                MonitorBaseInfo newInfo = new MonitorBaseInfo();
                newInfo.MonitorRect = thisR;
                newInfo.hMonitor = hMonitor;
                try
                {
                    uint dpiX = 96, dpiY = 96;
                    // The result is an HRESULT and only 0 counts as success; on any other result,
                    // or an exception (which is logged), MonitorDpi keeps its default of 1. Only
                    // dpiX sets the factor.
                    if (ColkFx.Win32Desktop.Win32.GetDpiForMonitor(newInfo.hMonitor, Win32.DpiType.EFFECTIVE, out dpiX, out dpiY).ToInt32() == 0)
                    {
                        newInfo.MonitorDpi = (double)dpiX / 96;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e.ToString());
                }

                // Inserting at the front keeps the (0,0) monitor at index 0; if several monitors
                // started there, the last one enumerated would end up first.
                if (rc.Left == 0 && rc.Top == 0)
                {
                    _monitorInfos.Insert(0, newInfo);
                }
                else
                {
                    _monitorInfos.Add(newInfo);
                }

                return true;
            }
            catch
            {
            }
            return false;
        }
        public void RefreshMonitor()
        {
            // Clearing _monitorDesktopMgr only drops the mapping; the windows it held are neither
            // closed nor hidden.
            _monitorInfos.Clear();
            _monitorDesktopMgr.Clear();
            // With no DC and no clip rectangle every monitor is visited, and the call returns
            // after the last callback, so the list is complete when this method returns.
            ColkFx.Win32Desktop.Win32.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, new ColkFx.Win32Desktop.Win32.MonitorenumProc(_MonitorEnumProc), IntPtr.Zero);
        }
        /// <summary>
        /// 目前有多少显示器
        /// </summary>
        /// <returns></returns>
        public int GetMonitorCount()
        {
            // Refreshes only when the list is empty, so a later monitor change is not seen until
            // RefreshMonitor runs; if enumeration finds nothing, each call enumerates again.
            if (_monitorInfos.Count == 0)
            {
                RefreshMonitor();
            }
            return _monitorInfos.Count;
        }
        /// <summary>
        /// 根据显示器Index获取Dpi
        /// </summary>
        /// <param name="index"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public bool GetMonitorDpi(int index, ref double dpi)
        {
            // Index lookups never refresh, so they return false until the list has been filled.
            if (index >= 0 && index < _monitorInfos.Count)
            {
                dpi = _monitorInfos.ElementAt(index).MonitorDpi;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据显示器的IntPtr获取Dpi
        /// </summary>
        /// <param name="monitorHwnd"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public bool GetMonitorDpi(IntPtr monitorHwnd, ref double dpi)
        {
            foreach(var item in _monitorInfos)
            { 
                if(item.hMonitor== monitorHwnd)
                {
                    dpi = item.MonitorDpi;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取显示器的坐标
        /// </summary>
        /// <param name="index"></param>
        /// <param name="monitorRect"></param>
        /// <returns></returns>
        public bool GetMonitorInfo(int index, ref Rect monitorRect)
        {
            if (index>=0&&index<_monitorInfos.Count)
            {
                monitorRect = _monitorInfos.ElementAt(index).MonitorRect;
                return true;
            }
            return false;
        }
       
        /// <summary>
        /// 根据IntPtr获取坐标
        /// </summary>
        /// <param name="monitorHwnd"></param>
        /// <param name="monitorRect"></param>
        /// <returns></returns>
        public bool GetMonitorInfo(IntPtr monitorHwnd, ref Rect monitorRect)
        {
            foreach (var item in _monitorInfos)
            {
                if (item.hMonitor == monitorHwnd)
                {
                    monitorRect = item.MonitorRect;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 根据句柄获取位置
        /// </summary>
        /// <param name="monitorHwnd"></param>
        /// <returns></returns>
        public int GetMonitorIndex(IntPtr monitorHwnd)
        {
            // An unknown handle returns 0, the same value as a match on the first monitor.
            for(int i = 0; i < _monitorInfos.Count; i++)
            { 
                if(_monitorInfos[i].hMonitor== monitorHwnd)
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// 根据位置获取IntPtr
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IntPtr GetMonitorHandle(int index)
        {
            if (index>=0 && index < _monitorInfos.Count)
            {
                return _monitorInfos.ElementAt(index).hMonitor;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// 判断菜单当前是否存在FullWindow
        /// </summary>
        /// <returns></returns>
        public bool IsFullWindow(int index)
        {
            try
            {
                Rect thisR=new Rect();
                if (GetMonitorInfo(index, ref thisR))
                {
                    // Probes the centre of the monitor: for a Rect at (1920,0) of 1920x1080,
                    // Left+Right is 5760 and Top+Bottom is 1080, giving the point (2880,540).
                    var hwnd = ColkFx.Win32Desktop.Win32.WindowFromPoint(new System.Drawing.Point(((int)(thisR.Left + thisR.Right) / 2), (int)(thisR.Top + thisR.Bottom) / 2));
                    if (hwnd == IntPtr.Zero)
                    {
                        return false;
                    }

                    // Climbs GetParent until it returns zero, so the checks below apply to the
                    // outermost window rather than the child control under the point.
                    while (true)
                    {
                        var topWin = new IntPtr(ColkFx.Win32Desktop.Win32.GetParent(hwnd));
                        if (topWin == IntPtr.Zero)
                        {
                            break;
                        }
                        hwnd = topWin;
                    }
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(256);
                    ColkFx.Win32Desktop.Win32.GetClassName(hwnd, stringBuilder, 256);
                    // A window of class SysListView32 is reported as not full.
                    if (stringBuilder.ToString() == "SysListView32")
                    {
                        return false;
                    }

                    // Only a maximized window counts; a window that covers the monitor without
                    // being maximized returns false.
                    var iZoom = ColkFx.Win32Desktop.Win32.IsZoomed(hwnd);
                    if (iZoom > 0)
                    {
                        return true;
                    }
                }

            }
            catch (Exception e)
            {
                LogHelper.LogError("IsFullWindowByPoint " + e.Message);
            }

            return false;

        }
        /// <summary>
        /// 判断当前点是否存在FullWindow
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool IsFullWindowByPoint(System.Drawing.Point pt)
        {
            try
            {
                // Same test as IsFullWindow, but for a caller-given point in screen coordinates
                // instead of a monitor centre.
                IntPtr hwnd = ColkFx.Win32Desktop.Win32.WindowFromPoint(pt);
                if (hwnd == IntPtr.Zero)
                {
                    return false;
                }

                while (true)
                {
                    var topWin = new IntPtr(ColkFx.Win32Desktop.Win32.GetParent(hwnd));
                    if (topWin == IntPtr.Zero)
                    {
                        break;
                    }
                    hwnd = topWin;
                }
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(256);
                ColkFx.Win32Desktop.Win32.GetClassName(hwnd, stringBuilder, 256);
                if (stringBuilder.ToString() == "SysListView32")
                {
                    return false;
                }

                var iZoom = ColkFx.Win32Desktop.Win32.IsZoomed(hwnd);
                if (iZoom > 0)
                {
                    return true;
                }

            }
            catch (Exception e)
            {
                LogHelper.LogError("IsFullWindowByPoint " + e.Message);
            }

            return false;

        }

        /// <summary>
        /// 获取判断当前点是否存在FullWindow
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool IsFullWindowByPoint(System.Drawing.Point pt, ref IntPtr fullWin)
        {
            // fullWin is reset first so it is zero on every false return; unlike the overload
            // above, this one has no try/catch, so exceptions from the Win32 wrappers reach the
            // caller.
            fullWin = IntPtr.Zero;
            IntPtr hwnd = ColkFx.Win32Desktop.Win32.WindowFromPoint(pt);
            if (hwnd == IntPtr.Zero)
            {
                return false;
            }

            while (true)
            {
                var topWin = new IntPtr(ColkFx.Win32Desktop.Win32.GetParent(hwnd));
                if (topWin == IntPtr.Zero)
                {
                    break;
                }
                hwnd = topWin;
            }
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(256);
            ColkFx.Win32Desktop.Win32.GetClassName(hwnd, stringBuilder, 256);
            if (stringBuilder.ToString() == "SysListView32")
            {
                return false;
            }

            var iZoom = ColkFx.Win32Desktop.Win32.IsZoomed(hwnd);
            if (iZoom > 0)
            {
                fullWin = hwnd;
                return true;
            }

            return false;

        }
        /// <summary>
        /// 设置wpf 为桌面
        /// </summary>
        /// <param name="win">wpf窗体</param>
        /// <param name="screenIndex">设置哪个显示器</param>
        public void SetWindowToDeskTop(Window win, int screenIndex=0)
        {
            try
            {
                if(win==null)
                {
                    LogHelper.LogError("SetWindowToDeskTop Fail, win is Null");
                    return;
                }
                // Nothing is placed while the monitor list is empty, so the list must be filled
                // first.
                if (screenIndex > _monitorInfos.Count || _monitorInfos.Count == 0)
                {
                    LogHelper.LogError($"SetWindowToDeskTop Fail,  screenIndex : {screenIndex} , _monitorInfos.Count{_monitorInfos.Count}");
                    return;
                }

                // A window already placed on this screen is closed, and its slot nulled, before
                // the new one takes over.
                if (_monitorDesktopMgr.ContainsKey(screenIndex))
                {
                    var lastWin = _monitorDesktopMgr[screenIndex];
                    lastWin?.Close();
                    _monitorDesktopMgr[screenIndex] = null;
                }
          
                // Handles are discovered on first use; if discovery still leaves WorkerW at zero,
                // placement stops here.
                if (!DesktopWindowManger.Instance.IsInit())
                {
                    DesktopWindowManger.Instance.InitData();
                }

                if (DesktopWindowManger.Instance.WorkerwHandle == IntPtr.Zero)
                {
                    LogHelper.LogError("WorkerwHandle is Null");
                    return;
                }
       
                // EnsureHandle creates the native window without showing it, so it can be
                // reparented and restyled before Show.
                var winHwnd = new WindowInteropHelper(win).EnsureHandle() ;
             

                var workerw = DesktopWindowManger.Instance.WorkerwHandle;
                var progman = DesktopWindowManger.Instance.ProgmanHandle;
                
                IntPtr parentHwnd = IntPtr.Zero;
                // Coordinates are computed against the window that becomes the parent further
                // down: Progman when IsWin7, WorkerW otherwise.
                if (AssistTools.Instance.IsWin7())
                {
                    parentHwnd = progman;
                }
                else
                {
                    parentHwnd = workerw;
                }
                var thisMonitor = _monitorInfos.ElementAt(screenIndex);
                Rect thisScreenRect = thisMonitor.MonitorRect;
                System.Drawing.Point newPoint = new System.Drawing.Point((int)thisScreenRect.Left, (int)thisScreenRect.Top);
                //以当前的背景层为参考坐标 重新设置 窗体内容坐标
                ColkFx.Win32Desktop.Win32.ScreenToClient(parentHwnd, ref newPoint);
                // ScreenToClient has turned the monitor's top-left into the parent's client
                // coordinates; width and height are divided by the window's scale factor, e.g. a
                // 3840x2160 monitor at factor 2 gives 1920x1080, and factor 1 leaves them
                // unchanged.
                double dpi = AssistTools.Instance.GetDpiFromVisual(win);
                int width = (int)(thisScreenRect.Width / dpi);
                int height = (int)(thisScreenRect.Height / dpi);
                if (thisScreenRect.Left > 0)
                {
                    // Offsets by one pixel to close a seam.
                    newPoint.X = newPoint.X - 1;
                }
                if (thisScreenRect.Top > 0)
                {
                    newPoint.Y = newPoint.Y - 1;
                }
                // A monitor reaching into negative coordinates gets one extra pixel of width or
                // height instead of a shifted origin; a monitor at (0,0) gets neither adjustment.
                if (thisScreenRect.Left < 0)
                {
                    width = width + 1;
                }
                if (thisScreenRect.Top < 0)
                {
                    height = height + 1;
                }

                // On Win7 the window joins Progman and ShowWindow 0 is applied to WorkerW;
                // otherwise the window gets ShowWindow 0 before being moved under WorkerW, and
                // win.Show below shows it again.
                if (AssistTools.Instance.IsWin7())
                {
                    ColkFx.Win32Desktop.Win32.SetParent(winHwnd, progman);
                    ColkFx.Win32Desktop.Win32.ShowWindow(workerw, 0);
                    
                }
                else
                {
                    ColkFx.Win32Desktop.Win32.ShowWindow(winHwnd, 0);
                    ColkFx.Win32Desktop.Win32.SetParent(winHwnd, workerw);
                }

                IntPtr style = ColkFx.Win32Desktop.Win32.GetWindowLong(winHwnd , -20);
                ColkFx.Win32Desktop.Win32.SetWindowLong(winHwnd, -20, new IntPtr(style.ToInt32() | 0x08000000));

                win.Show() ;
                // Position and size go to SetWindowPos after Show, using the parent-client origin
                // and the scaled size computed above.
                ColkFx.Win32Desktop.Win32.SetWindowPos(winHwnd, new IntPtr(1), newPoint.X, newPoint.Y, width, height, 0x50);
                // Recorded only after placement completes; an exception before this line leaves no
                // new entry for the screen.
                _monitorDesktopMgr[screenIndex] = win;
                LogHelper.LogError($"Set win ScreenIndex{screenIndex} Succend");
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.ToString());
            }
        }

        public void HideDesktop(int screenIndex)
        {
            if (_monitorDesktopMgr.ContainsKey(screenIndex))
            {
                var thisReceWin = _monitorDesktopMgr[screenIndex];
                // Acts only on a window that is currently visible, so repeated calls do not
                // trigger extra desktop refreshes; ShowDesktop below mirrors this for hidden
                // windows.
                if (thisReceWin != null && thisReceWin.IsVisible)
                {
                    thisReceWin?.Hide();
                    AssistTools.Instance.RefreshDesktop();
                }
            }
        }
        public void ShowDesktop(int screenIndex)
        {
            if (_monitorDesktopMgr.ContainsKey(screenIndex))
            {
                var thisReceWin = _monitorDesktopMgr[screenIndex];
                if (thisReceWin != null && !thisReceWin.IsVisible)
                {
                    thisReceWin?.Show();
                    AssistTools.Instance.RefreshDesktop();
                }
            }
        }
        public void CleanAll(int screenIndex)
        {
            int result = 0;
            if (_monitorDesktopMgr.Count > 0)
            {
                foreach (var item in _monitorDesktopMgr)
                {
                    // Every recorded window is closed, whatever screen it was on, before the map
                    // is cleared.
                    item.Value?.Close();
                }
                _monitorDesktopMgr.Clear();
                // The spawn message is sent to Progman with a 1000 ms timeout so a hung shell cannot
                // block this call.
                ColkFx.Win32Desktop.Win32.SendMessageTimeout(DesktopWindowManger.Instance.ProgmanHandle, (int)Win32.WM.SPAWN_WORKER, 0x0001, 0, 0, 1000, ref result);
                GC.Collect();
            }
            // This step runs even when no windows were recorded: on Win7 a single ShowWindow 1
            // call on WorkerW matches the ShowWindow 0 that SetWindowToDeskTop applies on that
            // path; otherwise the call is made with 0 and then 1.
            if (AssistTools.Instance.IsWin7())
            {
                 ColkFx.Win32Desktop.Win32.ShowWindow(DesktopWindowManger.Instance.WorkerwHandle, 1);
            }
            else
            {
                 ColkFx.Win32Desktop.Win32.ShowWindow(DesktopWindowManger.Instance.WorkerwHandle, 0);
                 ColkFx.Win32Desktop.Win32.ShowWindow(DesktopWindowManger.Instance.WorkerwHandle, 1);
            }
            
        }
    }
}
