/*
 * Signals a logout with a message and a flag telling whether to show it in a dialog.
 */
using TORBEDOR.Wpf.Common.UI.Events;

namespace TORBEDOR.Launcher.UI.Events
{
    public class LogoutEvent : Event
    {
        public LogoutEvent(string message, bool withDialog)
        {
            Message = message;
            WithDialog = withDialog;
        }

        public string Message { get; set; }

        public bool WithDialog { get; set; }
    }
}
