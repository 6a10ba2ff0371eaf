using System;
using System.Runtime.InteropServices;

namespace TORBEDOR.Wpf.Common.UI.Input
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order to match the native low-level keyboard
    /// hook structure received as lParam. Reordering or retyping a field breaks marshalling.
    /// dwExtraInfo is pointer-sized, so the struct size differs between 32-bit and 64-bit processes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KBDLLHOOKSTRUCT
    {
        /// <summary>
        /// Specifies a virtual-key code. The code must be a value in the range 1 to 254.
        /// </summary>
        public uint vkCode;

        /// <summary>
        /// Specifies a hardware scan code for the key.
        /// </summary>
        public uint scanCode;

        /// <summary>
        /// Specifies the extended-key flag, event-injected flag and state
        /// </summary>
        public uint flags;

        /// <summary>
        /// Specifies the time stamp for this message.
        /// </summary>
        public uint time;

        /// <summary>
        /// Specifies extra information associated with the message.
        /// </summary>
        public IntPtr dwExtraInfo;
    }
}
