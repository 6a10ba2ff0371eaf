namespace TORBEDOR.Wpf.Common.UI.Enums
{
    /// <summary>
    /// Enum used for TaskbarNotifier.
    /// </summary>
    public enum NotifyIconEnum
    {
        /// <summary>
        /// Info is zero, so it is the value of an uninitialised field.
        /// </summary>
        Info,
        Error,
        Warning,
        None
    }
}
