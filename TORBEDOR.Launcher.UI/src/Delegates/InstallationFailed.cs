/*
 * Callback for a failed installation, carrying the failure text and whether to show it.
 */
namespace TORBEDOR.Launcher.UI.Delegates
{
    public delegate void InstallationFailed(string failedMessage, bool showError);
}
