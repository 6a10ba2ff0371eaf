/*
 * Parameterless callback signalling that a plugin's install status changed.
 */
namespace TORBEDOR.Launcher.UI.Delegates
{
    public delegate void PluginInstallStatusChanged();
}
