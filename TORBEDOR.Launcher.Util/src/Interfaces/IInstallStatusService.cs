using System;
using System.Collections.Generic;
using TORBEDOR.Launcher.Util.InstallationStatus;

namespace TORBEDOR.Launcher.Util.Interfaces
{
    /// <summary>
    /// Reads which products Windows Installer has installed.
    /// </summary>
    public interface IInstallStatusService
    {
        /// <summary>
        /// The installed product of the given upgrade code, or null when none is installed.
        /// </summary>
        ProductVersion GetInstalledProductVersion(Guid upgradeCode);

        /// <summary>
        /// All installed products of the given upgrade codes.
        /// </summary>
        IEnumerable<ProductVersion> GetInstalledProductVersions(List<Guid> upgradeCodes);

        /// <summary>
        /// All products installed for the current user (and per machine).
        /// </summary>
        IEnumerable<ProductVersion> GetCurrentUserInstalledProducts();
    }
}
