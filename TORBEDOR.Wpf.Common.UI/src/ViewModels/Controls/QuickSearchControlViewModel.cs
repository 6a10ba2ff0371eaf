/*
 * Holds the state of a quick search box for binding: the typed text, a hint text and the source of
 * suggestions. Each value is stored through Set.
 */
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.ViewModels.Base;
using TORBEDOR.Wpf.Common.UI.Validations;
using Caliburn.Micro;
using MaterialDesignExtensions.Model;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Controls
{
    public class QuickSearchControlViewModel : ViewModelBase
    {
        #region Construction
        /// <summary>
        /// Default constructor
        /// </summary>
        public QuickSearchControlViewModel(IEventAggregator eventAggregator, IValidationService validationService, IDialogHandler dialogHandler, IWindowManager windowManager, ITextBoxSuggestionsSource textBoxSuggestionsSource) : base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            // Only the suggestions source is given here; the text and hint start as null.
            SuggestionsSource = textBoxSuggestionsSource;
        }

        #endregion
        
        #region Properties

        public string SearchText
        {
            get => searchText;
            set => Set(ref searchText, value);
        }

        public string SearchHint
        {
            // Nothing in this class assigns the hint, so it stays null unless the owner sets it.
            get => searchHint;
            set => Set(ref searchHint, value);
        }

        public ITextBoxSuggestionsSource SuggestionsSource
        {
            get => suggestionsSource;
            set => Set(ref suggestionsSource, value);
        }
        #endregion

        #region Fields

        private string searchText;
        private ITextBoxSuggestionsSource suggestionsSource;
        private string searchHint;

        #endregion
    }
}
