// Stand-in for MaterialDesignThemes.Wpf.SnackbarMessageQueue (not served here): a queue of snackbar messages,
// each shown for the queue's duration by the Snackbar bound to it. Touches no WPF type.

using System;
using System.Collections.Generic;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Queues messages for a Snackbar.
    /// </summary>
    public class SnackbarMessageQueue
    {
        private readonly Queue<SnackbarMessageQueueItem> _items = new Queue<SnackbarMessageQueueItem>();
        private readonly object _lock = new object();

        /// <summary>
        /// Creates a queue whose messages show for the given duration.
        /// </summary>
        /// <param name="messageDuration">How long each message shows.</param>
        public SnackbarMessageQueue(TimeSpan messageDuration)
        {
            MessageDuration = messageDuration;
        }

        /// <summary>How long each message shows.</summary>
        public TimeSpan MessageDuration { get; }

        /// <summary>Raised after a message is queued.</summary>
        public event EventHandler MessageEnqueued;

        /// <summary>
        /// Queues a message.
        /// </summary>
        /// <param name="content">The message.</param>
        public void Enqueue(object content)
        {
            Enqueue(content, null, null);
        }

        /// <summary>
        /// Queues a message with an action button.
        /// </summary>
        /// <param name="content">The message.</param>
        /// <param name="actionContent">The action button's content.</param>
        /// <param name="actionHandler">Runs when the action button is pressed.</param>
        public void Enqueue(object content, object actionContent, Action actionHandler)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            lock (_lock)
            {
                _items.Enqueue(new SnackbarMessageQueueItem(content, actionContent, actionHandler, MessageDuration));
            }

            MessageEnqueued?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Takes the next message to show.
        /// </summary>
        /// <param name="item">The message, or null when none waits.</param>
        /// <returns>Whether a message was taken.</returns>
        public bool TryDequeue(out SnackbarMessageQueueItem item)
        {
            lock (_lock)
            {
                item = _items.Count > 0 ? _items.Dequeue() : null;
                return item != null;
            }
        }
    }

    /// <summary>
    /// One queued snackbar message.
    /// </summary>
    public class SnackbarMessageQueueItem
    {
        /// <summary>
        /// Creates the message.
        /// </summary>
        public SnackbarMessageQueueItem(object content, object actionContent, Action actionHandler, TimeSpan duration)
        {
            Content = content;
            ActionContent = actionContent;
            ActionHandler = actionHandler;
            Duration = duration;
        }

        /// <summary>The message.</summary>
        public object Content { get; }

        /// <summary>The action button's content, or null for no button.</summary>
        public object ActionContent { get; }

        /// <summary>Runs when the action button is pressed.</summary>
        public Action ActionHandler { get; }

        /// <summary>How long the message shows.</summary>
        public TimeSpan Duration { get; }
    }
}
