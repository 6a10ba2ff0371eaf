namespace TORBEDOR.Wpf.Common.UI.Enums
{
    /// <summary>
    /// Dialog reaction enum.
    /// </summary>
    public enum DialogResultEnum
    {
        FirstAnswer,
        SecondAnswer,
        Cancel,
        /// <summary>
        /// Returned when a dialog cannot be shown or closes without an enum answer.
        /// </summary>
        Unknown
    }
}
