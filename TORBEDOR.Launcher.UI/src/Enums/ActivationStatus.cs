/*
 * Three-state activation result: valid, invalid or warning.
 */
namespace TORBEDOR.Launcher.UI.Enums
{
    public enum ActivationStatus
    {
        Valid,
        Invalid,
        Warning
    }
}
