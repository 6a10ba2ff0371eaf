/*
 * Implements the dialog contract with the MaterialDesign DialogHost. Each method fills a dialog
 * view's text and button captions, shows it in the host registered as "ShellViewDialog" and waits
 * for it to close. Any exception while showing is swallowed, so a failure surfaces only as a null
 * or Unknown result, or not at all.
 */
using System;
using System.Threading.Tasks;
using TORBEDOR.Wpf.Common.UI.Enums;
using TORBEDOR.Wpf.Common.UI.Views.Dialogs;
using MaterialDesignThemes.Wpf;

namespace TORBEDOR.Wpf.Common.UI.Base
{
    public class ShellViewDialogs : IDialogHandler
    {
        public string DialogIdentifier => "ShellViewDialog";

        /// <summary>
        /// This method is async void, so callers cannot await it or see when the dialog closes; it
        /// returns to the caller once the dialog is open.
        /// </summary>
        public async void ShowDialog(string message, string title = "", string buttonContent = "OK")
        {
            DialogView dialog = new DialogView
            {
                Message = { Text = message },
                Title = { Text = title },
                ButtonContent = { Content = buttonContent }
            };
            try
            {
                await DialogHost.Show(dialog, DialogIdentifier);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// These defaults apply only when the call is made through ShellViewDialogs itself; calls
        /// through IDialogHandler use the interface's defaults, because C# takes default arguments
        /// from the static type at the call site.
        /// </summary>
        public async Task<object> ShowDialogWithResult(string message, string yesButtonContent = "Yes",
            string cancelButtonContent = "No", string title = "")
        {
            DialogResultView dialog = new DialogResultView
            {
                Message = { Text = message },
                Ok = { Content = yesButtonContent },
                Cancel = { Content = cancelButtonContent },
                Title = { Text = title }
            };

            try
            {
                return await DialogHost.Show(dialog, DialogIdentifier);
            }
            catch (Exception)
            {
                // ignored
            }

            // Reached only after an exception, and a caller cannot tell it apart from a dialog
            // that closed with a null value.
            return null;
        }

        public async Task<DialogResultEnum> ShowDialogWithMultipleResults(string message,
            string firstAnswerButtonContent = "OK", string secondAnswerButtonContent = "Retry",
            string cancelButtonContent = "Cancel", string title = "")
        {
            DialogWithMultipleResultsView dialog = new DialogWithMultipleResultsView
            {
                Message = { Text = message },
                FirstAnswer = { Content = firstAnswerButtonContent },
                SecondAnswer = { Content = secondAnswerButtonContent },
                Cancel = { Content = cancelButtonContent },
                Title = { Text = title }
            };

            try
            {
                // If the close value cannot be unboxed to DialogResultEnum, such as null or a
                // string, the cast throws inside the try and Unknown is returned.
                return (DialogResultEnum)await DialogHost.Show(dialog, DialogIdentifier);
            }
            catch (Exception)
            {
                // ignored
            }

            return DialogResultEnum.Unknown;
        }
    }
}
