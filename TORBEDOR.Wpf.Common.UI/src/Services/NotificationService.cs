using TORBEDOR.Wpf.Common.UI.Events;

namespace TORBEDOR.Wpf.Common.UI.Services
{
    /// <summary>
    /// Holds whether tray notifications are shown (the user's setting).
    /// </summary>
    public static class NotificationService
    {
        /// <summary>Gets or sets whether notifications are shown.</summary>
        public static bool Show { get; set; }

        /// <summary>
        /// Whether the tray shows a notification: when notifications are on, or always for one that
        /// must always show.
        /// </summary>
        public static bool IsShown(NotificationEvent notification)
        {
            return Show || notification.ShowAlways;
        }
    }
}
