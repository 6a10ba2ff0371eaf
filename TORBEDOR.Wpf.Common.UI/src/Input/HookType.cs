namespace TORBEDOR.Wpf.Common.UI.Input
{
    /// <summary>
    /// Types of events that can be hooked.
    /// </summary>
    public enum HookType
    {
        /// <summary>
        /// The journal record hook enables you to monitor windows messages.
        /// </summary>
        WH_JOURNALRECORD = 0,
        /// <summary>
        /// The journal playback hook enables you to supply mouse and keyboard input events. 
        /// These events are played back and treated as if they had genuinely come from the mouse and keyboard. 
        /// For this reason all journal playback hooks are system-wide, even if they are associated with a specific thread.
        /// </summary>
        WH_JOURNALPLAYBACK = 1,
        /// <summary>
        /// The keyboard hook enables you to monitor keystroke message. See also WH_KEYBOARD_LL.
        /// </summary>
        WH_KEYBOARD = 2,
        /// <summary>
        /// The get message hook enables you to monitor messages about to be returned by the GetMessage or PeekMessage function.
        /// </summary>
        WH_GETMESSAGE = 3,
        /// <summary>
        /// The call window procedure hook enables you to monitor messages before the system sends them to the destination window procedure.
        /// </summary>
        WH_CALLWNDPROC = 4,
        /// <summary>
        /// The computer-based training (CBT) hook is called by the system before activating, creating, destroying, minimizing, maximizing, 
        /// moving or sizing a window; before completing a system command; before removing a mouse or keyboard event from the system message queue; 
        /// before setting the keyboard focus; or before synchronizing with the system message queue. Remarks: If the WH_CBT hook returns an 
        /// HCBT_CLICKSKIPPED notification code.
        /// </summary>
        WH_CBT = 5,
        /// <summary>
        /// The system message-filter hook enables you to monitor messages generated as a result of an input event in a dialog box, message box, 
        /// menu, or scroll bar. The hook procedure monitors these messages for all applications in the same desktop as the calling thread.
        /// </summary>
        WH_SYSMSGFILTER = 6,
        /// <summary>
        /// The mouse hook enables you to monitor mouse message. See also WH_MOUSE_LL.
        /// </summary>
        WH_MOUSE = 7,
        /// <summary>
        /// Value unknown.
        /// </summary>
        WH_HARDWARE = 8,
        /// <summary>
        /// The debug hook enables you to monitor other hook procedures before any other system hook procedure is called.
        /// </summary>
        WH_DEBUG = 9,
        /// <summary>
        /// Value unknown.
        /// </summary>
        WH_SHELL = 10,
        /// <summary>
        /// The foregound idle hook enables you to perform low priority tasks during idle time.
        /// </summary>
        WH_FOREGROUNDIDLE = 11,
        /// <summary>
        /// The call window return hook enables to you monitor messages after they have been processed by the destination window procedure.
        /// </summary>
        WH_CALLWNDPROCRET = 12,

        /// <summary>
        /// The low-level keyboard input events hook enables you to monitor low level keyboard input events.
        /// </summary>
        WH_KEYBOARD_LL = 13,

        /// <summary>
        /// The low-level mouse input events hook enables you to monitor low level mouse input events.
        /// </summary>
        WH_MOUSE_LL = 14
    }
}
