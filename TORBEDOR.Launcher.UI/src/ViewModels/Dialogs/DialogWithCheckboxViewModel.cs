/*
 * Exposes a dialog's checkbox label and checked state for binding, and passes each assignment of
 * the checkbox to the callback given at construction.
 */
using Caliburn.Micro;

namespace TORBEDOR.Launcher.UI.ViewModels.Dialogs
{
    public class DialogWithCheckboxViewModel : Conductor<Screen>.Collection.OneActive
    {
        private readonly UI.Delegates.DialogDelegates.CheckboxChecked _checkboxChecked;
        private bool _checkbox;
        private string _checkboxContent;

        public DialogWithCheckboxViewModel(string checkboxLabel, 
            UI.Delegates.DialogDelegates.CheckboxChecked checkboxChecked)
        {
            _checkboxChecked = checkboxChecked;
            CheckboxContent = checkboxLabel;
        }

        public bool Checkbox
        {
            get => _checkbox;
            set
            {
                // The callback runs before Set and on every assignment, even when the value is
                // unchanged, because Set's equality check comes after it.
                _checkboxChecked(value);
                Set(ref _checkbox, value);
            }
        }

        public string CheckboxContent
        {
            get { return _checkboxContent; }
            set
            {
                Set(ref _checkboxContent, value);
            }
        }
    }
}
