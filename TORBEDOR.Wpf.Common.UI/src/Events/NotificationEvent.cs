using TORBEDOR.Wpf.Common.UI.Enums;

namespace TORBEDOR.Wpf.Common.UI.Events
{
    /// <summary>
    /// Asks the tray to show a notification.
    /// </summary>
    public class NotificationEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationEvent" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="showAlways">True shows it even when notifications are switched off.</param>
        public NotificationEvent(string title, string message, NotifyIconEnum icon = NotifyIconEnum.Info,
            bool showAlways = false)
        {
            Title = title;
            Message = message;
            Icon = icon;
            ShowAlways = showAlways;
        }

        /// <summary>Gets the title.</summary>
        public string Title { get; }

        /// <summary>Gets the message.</summary>
        public string Message { get; }

        /// <summary>Gets the icon.</summary>
        public NotifyIconEnum Icon { get; }

        /// <summary>Gets whether it shows even when notifications are switched off.</summary>
        public bool ShowAlways { get; }
    }
}
