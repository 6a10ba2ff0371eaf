/*
 * Carries a single flag telling subscribers whether an update is available.
 */
using TORBEDOR.Wpf.Common.UI.Events;

namespace TORBEDOR.Launcher.UI.Events
{
    public class UpdateAvailableEvent : Event
    {
        public UpdateAvailableEvent(bool updateAvailable)
        {
            UpdateAvailable = updateAvailable;
        }

        public bool UpdateAvailable { get; set; }
    }
}
