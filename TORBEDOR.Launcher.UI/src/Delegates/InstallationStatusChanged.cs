/*
 * Callback reporting an operation status together with the module's installation status.
 */
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.UI.Utils.Enums;

namespace TORBEDOR.Launcher.UI.Delegates
{
    public delegate void InstallationStatusChanged(OperationStatusEnum statusEnum, InstallationStatus installationStatus);
}
