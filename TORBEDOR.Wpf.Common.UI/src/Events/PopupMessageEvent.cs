namespace TORBEDOR.Wpf.Common.UI.Events
{
    /// <summary>
    /// Asks the shell to show a message dialog.
    /// </summary>
    public class PopupMessageEvent : Event
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PopupMessageEvent" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="buttonContent">The text of the button that closes the dialog.</param>
        public PopupMessageEvent(string message, string title, string buttonContent)
        {
            Message = message;
            Title = title;
            ButtonContent = buttonContent;
        }

        /// <summary>Gets the message.</summary>
        public string Message { get; }

        /// <summary>Gets the title.</summary>
        public string Title { get; }

        /// <summary>Gets the button text.</summary>
        public string ButtonContent { get; }
    }
}
