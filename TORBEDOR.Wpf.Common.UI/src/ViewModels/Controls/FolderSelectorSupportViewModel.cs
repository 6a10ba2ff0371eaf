using Caliburn.Micro;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Helpers;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls
{
    /// <summary>
    /// A helper window that owns the folder dialog while the application has no window of its own (in the tray).
    /// </summary>
    public class FolderSelectorSupportViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderSelectorSupportViewModel" /> class.
        /// </summary>
        public FolderSelectorSupportViewModel(IEventAggregator eventAggregator, IValidationService validationService,
            IDialogHandler dialogHandler, IWindowManager windowManager)
            : base(eventAggregator, validationService, dialogHandler, windowManager)
        {
        }

        /// <summary>
        /// Lets the user pick a folder.
        /// </summary>
        /// <returns>The folder, or null when cancelled.</returns>
        public string FolderBrowser()
        {
            return SystemDialogHelper.SelectFolder();
        }
    }
}
