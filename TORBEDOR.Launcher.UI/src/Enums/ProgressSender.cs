/*
 * Tells which flow published an InstallProgressEvent: product installation or Rollout-Kit
 * creation.
 */
namespace TORBEDOR.Launcher.UI.Enums
{
    public enum ProgressSender
    {
        ProductInstallation,
        RolloutKitCreation
    }
}
