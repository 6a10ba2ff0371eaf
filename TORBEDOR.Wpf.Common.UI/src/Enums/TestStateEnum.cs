namespace TORBEDOR.Wpf.Common.UI.Enums
{
    /// <summary>
    /// Enum for Test Icon states.
    /// </summary>
    public enum TestStateEnum
    {
        /// <summary>
        /// NotStarted is zero, so it is the state of an uninitialised field.
        /// </summary>
        NotStarted,
        Progress,
        Failed,
        Passed
    }
}
