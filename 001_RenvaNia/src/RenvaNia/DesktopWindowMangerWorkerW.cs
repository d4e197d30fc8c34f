using ColkFx.Win32Desktop;
using System;

namespace RenvaNia
{
    // The other half of DesktopWindowManger: finding the desktop's Progman and WorkerW windows.
    public partial class DesktopWindowManger
    {
        public bool IsInit()
        {
            return _workerw != IntPtr.Zero && _progmanHandle != IntPtr.Zero;
        }

        /// <summary>
        /// Forgets both handles, so the next InitData searches again.
        /// </summary>
        public void Reset()
        {
            _workerw = IntPtr.Zero;
            _progmanHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Asks Progman (WM.SPAWN_WORKER) to spawn the WorkerW that lies behind the desktop icons, then keeps
        /// Progman and that WorkerW: the one following the top-level window that holds SHELLDLL_DefView.
        /// Without force, handles already found are kept.
        /// </summary>
        private bool _GetWorkerW(bool force)
        {
            if (!force && IsInit())
            {
                return true;
            }
            _progmanHandle = Win32.FindWindow("Progman", null);
            int result = 0;
            Win32.SendMessageTimeout(_progmanHandle, (int)Win32.WM.SPAWN_WORKER, 0, 0, 0, 1000, ref result);
            IntPtr workerw = IntPtr.Zero;
            Win32.EnumWindows((topHandle, lParam) =>
            {
                if (Win32.FindWindowEx(topHandle, IntPtr.Zero, "SHELLDLL_DefView", null) != IntPtr.Zero)
                {
                    workerw = Win32.FindWindowEx(IntPtr.Zero, topHandle, "WorkerW", null);
                }
                return true;
            }, IntPtr.Zero);
            if (workerw == IntPtr.Zero)
            {
                // Newer shells (Windows 11 24H2) keep that WorkerW as a child of Progman.
                workerw = Win32.FindWindowEx(_progmanHandle, IntPtr.Zero, "WorkerW", null);
            }
            _workerw = workerw;
            return IsInit();
        }
    }
}
