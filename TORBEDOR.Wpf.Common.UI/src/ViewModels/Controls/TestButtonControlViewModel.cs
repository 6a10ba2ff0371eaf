/*
 * Runs a test button with four display states: the button itself, a progress view, a passed view
 * and a failed view. Clicking calls the delegate given at construction. The owner moves the
 * display between states by calling ChangeVisibilityState, which sets one visibility flag for each
 * matching state.
 */
using System.Windows.Input;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Commands;
using TORBEDOR.Wpf.Common.UI.Delegates;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.Validations;
using Caliburn.Micro;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls
{
    public class TestButtonControlViewModel : ViewModelBase
    {
        private bool visibilityTestButton;
        private bool visibilityTestProgress;
        private bool visibilityTestPassed;
        private bool visibilityTestFailed;
        /// <summary>
        /// Not set in this class, so it starts false until the owner sets it.
        /// </summary>
        private bool testIsEnabled;
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public TestButtonControlViewModel(IEventAggregator eventAggregator, IValidationService validationService, IDialogHandler dialogHandler, IWindowManager windowManager, TestButtonClicked testButtonClicked) : base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            TestCommand = new RelayCommand(Test);
            TestButtonClicked = testButtonClicked;
            
            // Starts with only the button shown.
            ChangeVisibilityState(TestStateEnum.NotStarted);
        }
        
        private TestButtonClicked TestButtonClicked { get; }
        
        public ICommand TestCommand { get; set; }

        public bool VisibilityTestButton
        {
            get => visibilityTestButton;
            set => Set(ref visibilityTestButton, value);
        }

        public bool VisibilityTestProgress
        {
            get => visibilityTestProgress;
            set => Set(ref visibilityTestProgress, value);
        }

        public bool VisibilityTestPassed
        {
            get => visibilityTestPassed;
            set => Set(ref visibilityTestPassed, value);
        }

        public bool VisibilityTestFailed
        {
            get => visibilityTestFailed;
            set => Set(ref visibilityTestFailed, value);
        }

        public bool TestIsEnabled
        {
            get => testIsEnabled;
            set => Set(ref testIsEnabled, value);
        }

        public void Test(object parameter)
        {
            // Runs the delegate directly; the visibility state is not changed here.
            TestButtonClicked();
        }

        /// <summary>
        /// Each flag is compared with one value, so a known state turns exactly one flag on and
        /// clears the rest; for example, Progress shows only the progress view. Any other value
        /// leaves all four flags false.
        /// </summary>
        public void ChangeVisibilityState(TestStateEnum testStatus)
        {
            VisibilityTestButton = testStatus == TestStateEnum.NotStarted;
            VisibilityTestProgress = testStatus == TestStateEnum.Progress;
            VisibilityTestFailed = testStatus == TestStateEnum.Failed;
            VisibilityTestPassed = testStatus == TestStateEnum.Passed;
        }
    }
}
