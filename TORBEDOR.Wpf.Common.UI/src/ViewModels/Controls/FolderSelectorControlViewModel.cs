/*
 * Drives a folder picker whose list holds two entries: a chosen path and the "Browse..." label.
 * Picking the label runs SelectionChanged, which opens a folder dialog. When the application sits
 * in the tray this is a helper window, otherwise a system dialog. The result is written into the
 * label's slot, the real path is reselected and it is reported through the FolderChanged delegate.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Delegates;
using TORBEDOR.Wpf.Common.UI.Helpers;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.Validations;
using Caliburn.Micro;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls
{
    public class FolderSelectorControlViewModel : ViewModelBase
    {
        /// <summary>
        /// The list entry that starts browsing; it is told apart from real paths only by comparing
        /// text.
        /// </summary>
        private const string BrowseLabel = "Browse...";
        /// <summary>
        /// Chooses which dialog SelectFolder uses and is fixed at construction.
        /// </summary>
        private readonly bool applicationIsInTray;
        private ObservableCollection<string> folderPaths;
        private string selectedFolderPath;
        private IWindowManager windowManager;
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public FolderSelectorControlViewModel(IEventAggregator eventAggregator, IValidationService validationService, IDialogHandler dialogHandler, IWindowManager windowManager, string defaultPath, bool applicationIsInTray = false) : base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            this.windowManager = windowManager;
            this.applicationIsInTray = applicationIsInTray;
            
            SelectionChangedCommand = new RelayCommand<object>(SelectionChanged);
            
            // Index 0 holds the start path and index 1 the label; SelectFolder reads and writes
            // exactly these two slots.
            FolderPaths = new ObservableCollection<string> {defaultPath, BrowseLabel};
            SelectedFolderPath = FolderPaths.FirstOrDefault();
        }

        public ICommand SelectionChangedCommand { get; set; }

        public FolderChanged FolderChanged { get; set; }

        public ObservableCollection<string> FolderPaths
        {
            get => folderPaths;
            set => Set(ref folderPaths, value);
        }

        public string SelectedFolderPath
        {
            get => selectedFolderPath;
            set => Set(ref selectedFolderPath, value);
        }

        /// <summary>
        /// Opens a system window to select a folder
        /// </summary>
        private void SelectFolder()
        {
            string selectedPath;
            // In the tray case a helper window is shown first, the path is read from it, and the
            // window is then asked to close.
            if (applicationIsInTray)
            {
                var selectFolderSupportViewModel = new FolderSelectorSupportViewModel(EventAggregator, ValidationService, DialogHandler, WindowManager);
                windowManager.ShowWindow(selectFolderSupportViewModel);
                selectedPath = selectFolderSupportViewModel.FolderBrowser();
                selectFolderSupportViewModel.TryCloseAsync();
            }
            else
            {
                selectedPath = SystemDialogHelper.SelectFolder();
            }
            // A cancelled or empty choice returns here and leaves the list unchanged.
            if (string.IsNullOrWhiteSpace(selectedPath))
            {
                return;
            }
            // The new path takes the label's slot and the label moves to the other slot. Example:
            // {A, Browse...} becomes {Browse..., B}, and a second browse to C gives {C,
            // Browse...}.
            if (FolderPaths[1] == BrowseLabel)
            {
                FolderPaths[1] = selectedPath;
                FolderPaths[0] = BrowseLabel;
            }
            else
            {
                FolderPaths[0] = selectedPath;
                FolderPaths[1] = BrowseLabel;
            }
        }
        
        /// <summary>
        /// Called when the selected folder changes
        /// </summary>
        private void SelectionChanged(object parameter)
        {
            // Only the label starts work; choosing a real path does nothing here and does not
            // raise FolderChanged.
            if (SelectedFolderPath != null && SelectedFolderPath.Equals(BrowseLabel))
            {
                SelectFolder();
                // Moves the selection off the label onto the one real path. That is the new
                // folder, or the previous one if the dialog was cancelled, and FolderChanged is
                // raised in both cases.
                SelectedFolderPath = FolderPaths.FirstOrDefault(x => x != BrowseLabel);

                FolderChanged(SelectedFolderPath);
            }
        }
    }
}
