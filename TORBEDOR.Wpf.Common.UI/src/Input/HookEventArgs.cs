using System;

namespace TORBEDOR.Wpf.Common.UI.Input
{
    /// <summary>
    /// Data of a keyboard hook event: the hooked key stroke.
    /// </summary>
    public class HookEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HookEventArgs" /> class.
        /// </summary>
        /// <param name="keyStroke">The key stroke.</param>
        public HookEventArgs(KBDLLHOOKSTRUCT keyStroke)
        {
            KeyStroke = keyStroke;
        }

        /// <summary>Gets the key stroke.</summary>
        public KBDLLHOOKSTRUCT KeyStroke { get; }
    }
}
