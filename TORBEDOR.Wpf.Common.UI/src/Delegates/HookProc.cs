using TORBEDOR.Wpf.Common.UI.Input;
using System;

namespace TORBEDOR.Wpf.Common.UI.Delegates
{
    /// <summary>
    /// Specifies the event to proccess as implemented in the hook procedure.
    /// </summary>
    /// <param name="code">
    /// [in] The hook code passed to the hook procedure.
    /// </param>
    /// <param name="wParam">
    /// [in] The identifier of the keyboard message.
    /// </param>
    /// <param name="lParam">
    /// [in, out] Reference to a KBDLLHOOKSTRUCT structure that contains details about the keystroke.
    /// </param>
    public delegate int HookProc(int code, IntPtr wParam, ref KBDLLHOOKSTRUCT lParam);
}
