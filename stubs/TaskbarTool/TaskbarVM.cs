// Replacement for the outside library TaskbarTool: sets the accent (clear tint or blur) of every taskbar window through SetWindowCompositionAttribute.
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace TaskbarTool
{
    public class TaskbarVM
    {
        private static readonly Lazy<TaskbarVM> _instance = new Lazy<TaskbarVM>(() => new TaskbarVM());
        public static TaskbarVM Instance => _instance.Value;

        private bool _applied;
        private bool _open;
        private Color _color;
        private bool _blur;

        /// <summary>
        /// Open: the taskbars take <paramref name="color"/> (its alpha is the opacity), blurred behind when <paramref name="blur"/>;
        /// closed: the accent is turned off again. The same state is applied again only when forced.
        /// </summary>
        public void SetTaskbarState(bool open, Color color, bool blur, bool forceUpdate)
        {
            if (!forceUpdate && _applied && open == _open && color == _color && blur == _blur)
                return;
            if (!open && !_applied)
                return;
            var accent = new AccentPolicy
            {
                AccentState = !open ? ACCENT_DISABLED : blur ? ACCENT_ENABLE_BLURBEHIND : ACCENT_ENABLE_TRANSPARENTGRADIENT,
                AccentFlags = open ? 2 : 0,
                GradientColor = ((uint)color.A << 24) | ((uint)color.B << 16) | ((uint)color.G << 8) | color.R,
            };
            Apply(FindWindow("Shell_TrayWnd", null), accent);
            IntPtr secondary = IntPtr.Zero;
            while ((secondary = FindWindowEx(IntPtr.Zero, secondary, "Shell_SecondaryTrayWnd", null)) != IntPtr.Zero)
                Apply(secondary, accent);
            _applied = open;
            _open = open;
            _color = color;
            _blur = blur;
        }

        private static void Apply(IntPtr hwnd, AccentPolicy accent)
        {
            if (hwnd == IntPtr.Zero)
                return;
            int size = Marshal.SizeOf<AccentPolicy>();
            IntPtr data = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(accent, data, false);
                var attribute = new WindowCompositionAttributeData { Attribute = WCA_ACCENT_POLICY, Data = data, SizeOfData = size };
                SetWindowCompositionAttribute(hwnd, ref attribute);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }

        private const int WCA_ACCENT_POLICY = 19;
        private const int ACCENT_DISABLED = 0;
        private const int ACCENT_ENABLE_TRANSPARENTGRADIENT = 2;
        private const int ACCENT_ENABLE_BLURBEHIND = 3;

        [StructLayout(LayoutKind.Sequential)]
        private struct AccentPolicy
        {
            public int AccentState;
            public int AccentFlags;
            public uint GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WindowCompositionAttributeData
        {
            public int Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
    }
}
