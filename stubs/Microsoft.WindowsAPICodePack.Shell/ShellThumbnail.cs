// Replacement for the outside library Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell): thumbnails from the shell's IShellItemImageFactory.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        /// <summary>256 by 256 at most; null when the shell has no thumbnail for the file.</summary>
        public BitmapSource BitmapSource
        {
            get
            {
                IntPtr hbitmap = GetHBitmap(256);
                if (hbitmap == IntPtr.Zero)
                    return null;
                try
                {
                    var source = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    source.Freeze();
                    return source;
                }
                finally
                {
                    DeleteObject(hbitmap);
                }
            }
        }

        /// <summary>1024 by 1024 at most; null when the shell has no thumbnail for the file.</summary>
        public System.Drawing.Bitmap ExtraLargeBitmap
        {
            get
            {
                IntPtr hbitmap = GetHBitmap(1024);
                if (hbitmap == IntPtr.Zero)
                    return null;
                try
                {
                    return System.Drawing.Image.FromHbitmap(hbitmap);
                }
                finally
                {
                    DeleteObject(hbitmap);
                }
            }
        }

        private IntPtr GetHBitmap(int size)
        {
            try
            {
                var iid = typeof(IShellItemImageFactory).GUID;
                SHCreateItemFromParsingName(_path, IntPtr.Zero, ref iid, out IShellItemImageFactory factory);
                try
                {
                    return factory.GetImage(new SIZE { cx = size, cy = size }, 0 /* SIIGBF_RESIZETOFIT */, out IntPtr hbitmap) == 0 ? hbitmap : IntPtr.Zero;
                }
                finally
                {
                    Marshal.ReleaseComObject(factory);
                }
            }
            catch
            {
                return IntPtr.Zero;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SIZE
        {
            public int cx;
            public int cy;
        }

        [ComImport, Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            [PreserveSig]
            int GetImage(SIZE size, int flags, out IntPtr phbm);
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName(string path, IntPtr pbc, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
