/*
 * Parameterless callback signalling that an update status changed.
 */
namespace TORBEDOR.Launcher.UI.Delegates
{
    public delegate void UpdateStatusChanged();
}
