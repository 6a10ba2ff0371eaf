// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

namespace TORBEDOR.Launcher.UI.Definitions;

/// <summary>
/// Busy texts shown while a check or update is running.
/// </summary>
public class Status
{
    public const string BusyUpdatingLauncher = "Updating Launcher...";
    public const string BusyUpdatingProducts = "Checking for Updates...";
}
