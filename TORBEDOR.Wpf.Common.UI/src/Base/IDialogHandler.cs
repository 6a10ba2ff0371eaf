/*
 * Contract for showing modal dialogs in the host named by DialogIdentifier: a message with one
 * button, a two-button prompt returning the host's untyped close value, and a three-button prompt
 * returning a DialogResultEnum.
 */
using System.Threading.Tasks;
using TORBEDOR.Wpf.Common.UI.Enums;

namespace TORBEDOR.Wpf.Common.UI.Base
{
    public interface IDialogHandler
    {
        string DialogIdentifier { get; }

        void ShowDialog(string message, string title = "", string buttonContent = "OK");

        Task<object> ShowDialogWithResult(string message, string yesButtonContent = "YES",
            string cancelButtonContent = "NO", string title = "");

        Task<DialogResultEnum> ShowDialogWithMultipleResults(string message,
            string firstAnswerButtonContent = "YES", string secondAnswerButtonContent = "DOWORK",
            string cancelButtonContent = "NO", string title = "");
    }
}
