namespace TORBEDOR.Launcher.UI.Utils.Enums
{
    /// <summary>
    /// All possible status of an button operation; determines where to visual output is directed
    /// </summary>
    public enum OperationStatusEnum
    {
        /// <summary>
        /// Meaning either it is installed or not installed
        /// </summary>
        Install = default,
        /// <summary>
        /// Indicates that currently installed status is open; maybe show open command button
        /// </summary>
        Open,
        /// <summary>
        /// Indicates to update the operation command button (execute new operation)
        /// </summary>
        Update,
        /// <summary>
        /// Indicates to show waiting animation/image
        /// </summary>
        Wait,
        /// <summary>
        /// Indicates to show progress bar animation
        /// </summary>
        Progress,
        /// <summary>
        /// Indicates to show custom content in this control element
        /// </summary>
        Custom,
        /// <summary>
        /// Unknown status
        /// </summary>
        Unknown
    }
}
