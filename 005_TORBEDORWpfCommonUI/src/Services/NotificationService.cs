namespace TORBEDOR.Wpf.Common.UI.Services
{
    /// <summary>
    /// Holds whether tray notifications are shown (the user's setting).
    /// </summary>
    public static class NotificationService
    {
        /// <summary>Gets or sets whether notifications are shown.</summary>
        public static bool Show { get; set; }
    }
}
