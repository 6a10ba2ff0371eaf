// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

namespace TORBEDOR.Launcher.UI.Definitions;

/// <summary>
/// Log message formats; "{0}" is filled with string.Format. For example, SomethingFailed with
/// nameof(ShowDialogWithCheckbox) gives "ShowDialogWithCheckbox failed."
/// </summary>
internal class Logs
{
    internal class Info
    {
        public const string LaunchAtLogin = "Launch at login: {0}";
        public const string RegistryOperationSuccess = "Registry operation success: {0}";
    }

    internal class Error
    {
        public const string SomethingFailed = "{0} failed.";
    }
}
