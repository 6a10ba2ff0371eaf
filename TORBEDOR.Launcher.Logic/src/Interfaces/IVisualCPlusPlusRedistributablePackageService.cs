// ReSharper disable UnusedMemberInSuper.Global

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    /// <summary>
    /// Detects and installs the Visual C++ runtime.
    /// </summary>
    public interface IVisualCPlusPlusRedistributablePackageService
    {
        bool IsVcRedistInstalled();

        /// <summary>
        ///     Downloads the vc redistributable package and then executes it.
        /// </summary>
        void DownloadAndInstallVcRedistributablePackage();
    }
}
