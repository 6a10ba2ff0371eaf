using System;
using System.Runtime.InteropServices;

namespace TORBEDOR.Launcher.Logic.DllImport
{
    /// <summary>
    /// Implementation of the win32 kernel32 methods
    /// </summary>
    public class Kernel32
    {
        /// <summary>
        /// https://msdn.microsoft.com/de-de/library/windows/desktop/ms684139(v=vs.85).aspx
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool IsWow64Process([In] IntPtr process, [Out] out bool wow64Process);


        /// <summary>
        ///  https://docs.microsoft.com/en-us/windows/desktop/api/wow64apiset/nf-wow64apiset-wow64disablewow64fsredirection
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool Wow64DisableWow64FsRedirection([Out] out IntPtr oldValue);
    }
}
