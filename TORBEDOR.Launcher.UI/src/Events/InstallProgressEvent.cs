/*
 * Carries one progress update from InstallationProgressHandler to UI subscribers: the handler's
 * message, the combined progress, the product, the status, the bar mode and the sending flow.
 */
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.UI.Enums;
using TORBEDOR.Launcher.UI.Utils.Enums;
using TORBEDOR.Wpf.Common.UI.Events;

namespace TORBEDOR.Launcher.UI.Events
{
    public class InstallProgressEvent : Event
    {

        public InstallProgressEvent(string message, byte progress, IProductObject product, OperationStatusEnum operationStatusEnum, bool progressBarMode, ProgressSender sender)
        {
            Message = message;
            Progress = progress;
            Product = product;
            OperationStatusEnum = operationStatusEnum;
            ProgressBarMode = progressBarMode;
            Sender = sender;
        }

        public string Message { get; set; }

        /// <summary>
        /// Runs from 0 to 255 across all files of the operation, not 0 to 100.
        /// </summary>
        public byte Progress { get; set; }

        public IProductObject Product { get; set; }

        public OperationStatusEnum OperationStatusEnum { get; set; }

        /// <summary>
        /// Receives the isBusy flag passed to the module's progress callback.
        /// </summary>
        public bool ProgressBarMode { get; set; }

        public ProgressSender Sender { get; set; }
    }
}
