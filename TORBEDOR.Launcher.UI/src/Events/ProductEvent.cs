/*
 * Reports a product operation's processing flag, operation status and installation status. The
 * properties are get-only, so the values are fixed at construction.
 */
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Wpf.Common.UI.Events;

namespace TORBEDOR.Launcher.UI.Events
{
    public class ProductEvent : Event
    {
        public ProductEvent(bool isProcessing, OperationStatusEnum statusEnum, InstallationStatus installationStatus)
        {
            IsProcessing = isProcessing;
            StatusEnum = statusEnum;
            InstallationStatus = installationStatus;
        }

        public bool IsProcessing { get; }

        public OperationStatusEnum StatusEnum { get; }

        public InstallationStatus InstallationStatus { get; }
    }
}
