using System;

namespace TORBEDOR.Wpf.Common.UI.Events
{
    /// <summary>
    /// Asks the shell to show a snackbar message, optionally with an action button.
    /// </summary>
    public class SnackbarEvent : Event
    {
        /// <summary>
        /// Seconds a message shows when the publisher gives no duration.
        /// </summary>
        public const int DefaultDurationSeconds = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnackbarEvent" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public SnackbarEvent(string message) : this(message, DefaultDurationSeconds)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SnackbarEvent" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="durationSeconds">Seconds the message shows.</param>
        public SnackbarEvent(string message, int durationSeconds) : this(message, null, null, durationSeconds)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SnackbarEvent" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="buttonName">The action button's text.</param>
        /// <param name="actionHandler">Runs when the action button is pressed.</param>
        /// <param name="durationSeconds">Seconds the message shows.</param>
        public SnackbarEvent(string message, string buttonName, Action actionHandler, int durationSeconds)
        {
            Message = message;
            ButtonName = buttonName;
            ActionHandler = actionHandler;
            Duration = TimeSpan.FromSeconds(durationSeconds);
        }

        /// <summary>Gets the message.</summary>
        public string Message { get; }

        /// <summary>Gets the action button's text.</summary>
        public string ButtonName { get; }

        /// <summary>Gets the action run by the button.</summary>
        public Action ActionHandler { get; }

        /// <summary>Gets how long the message shows.</summary>
        public TimeSpan Duration { get; }
    }
}
