/*
 * Defines the sequential APPBARDATA layout that Win32.SHAppBarMessage takes by reference. Its
 * constructor fills in the size and callback message for a given window handle. It also maps
 * WinForms dock sides to app bar edges.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MeldaRel.AppBars
{
    /// <summary>
    /// Because we don't appear as we should, we need to build the APPBARDATA structure manually.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct APPBARDATA
    {
        public int cbSize;
        public IntPtr hWnd;
        public int uCallbackMessage;
        public int uEdge;
        public RECT rc;
        public IntPtr lParam;

        public APPBARDATA(IntPtr hwnd)
        {
            // The shell reads cbSize to learn the structure's size, so it is computed from the
            // marshaled layout rather than written as a fixed number.
            cbSize      = Marshal.SizeOf(typeof(APPBARDATA));
            uCallbackMessage = (int) WindowMessage.WM_APPBAR;
            hWnd        = hwnd;
            uEdge       = 0;
            rc          = new RECT();
            lParam      = IntPtr.Zero;
        }

        public static AppBarEdge AppBarEdgeFromDockStyle(DockStyle d)
        {
            switch(d)
            {
                case DockStyle.Top:
                    return AppBarEdge.ABE_TOP;
                case DockStyle.Bottom:
                    return AppBarEdge.ABE_BOTTOM;
                case DockStyle.Left:
                    return AppBarEdge.ABE_LEFT;
                case DockStyle.Right:
                    return AppBarEdge.ABE_RIGHT;
                // Fill, None and any other value fall back to the bottom edge.
                default:
                    return AppBarEdge.ABE_BOTTOM;
            }
        }
    }
}
