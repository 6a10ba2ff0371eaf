/*
 * Carries one flag telling subscribers whether the window should be shown.
 */
using TORBEDOR.Wpf.Common.UI.Events;

namespace TORBEDOR.Launcher.UI.Events
{
    public class WindowEvent : Event
    {
        public WindowEvent(bool showWindow)
        {
            ShowWindow = showWindow;
        }

        public bool ShowWindow { get; set; }
    }
}
