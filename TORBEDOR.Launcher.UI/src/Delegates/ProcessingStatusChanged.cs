/*
 * Callback reporting whether processing is currently running.
 */
namespace TORBEDOR.Launcher.UI.Delegates
{
    public delegate void ProcessingStatusChanged(bool isProcessing);
}
