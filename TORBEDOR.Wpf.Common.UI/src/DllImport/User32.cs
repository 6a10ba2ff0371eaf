using System;
using System.Runtime.InteropServices;

namespace TORBEDOR.Wpf.Common.UI.DllImport
{
    /// <summary>
    /// Functions of user32.dll.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// Brings a window to the foreground and activates it.
        /// </summary>
        /// <param name="hWnd">The window handle.</param>
        /// <returns>True when the window was brought to the foreground.</returns>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
