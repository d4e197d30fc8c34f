// Stand-in for the outside UI kit's Win32 calls (ColkFx.Win32Desktop): the extra members WelmeVan.exe calls.
using System;

namespace ColkFx.Win32Desktop
{
    public static partial class Win32
    {
        public enum WM
        {
            /// <summary>Progman's undocumented message that spawns the WorkerW behind the desktop icons.</summary>
            SPAWN_WORKER = 0x052C,
        }

        [Flags]
        public enum SMTO
        {
            NORMAL = 0x0,
        }

        public static IntPtr SendMessageTimeout(IntPtr hWnd, int msg, int wParam, int lParam, SMTO fuFlags, int uTimeout, ref int result)
        {
            return SendMessageTimeout(hWnd, msg, wParam, lParam, (int)fuFlags, uTimeout, ref result);
        }

        public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags)
        {
            return SetWindowPos(hWnd, hWndInsertAfter, X, Y, cx, cy, (uint)uFlags);
        }
    }
}
