/*
 * Builds a TestShell subscribed to a shared event aggregator, publishes page, snackbar and popup
 * events to it and polls until the shell's state changes, because delivery happens on another
 * thread. Page events open and close a page, each snackbar event gives the shell a new message
 * queue, and popup events go to the RecordingDialogHandler.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using MaterialDesignThemes.Wpf;
using TORBEDOR.Wpf.Common.UI.Events;
using Xunit;

namespace TORBEDOR.Launcher.Tests.WpfCommon
{
    /// <summary>
    /// Page, snackbar and popup requests published as events reach the shell.
    /// </summary>
    public class ShellEventTests
    {
        private readonly EventAggregator _eventAggregator = new EventAggregator();
        private readonly RecordingDialogHandler _dialogs = new RecordingDialogHandler();

        [Fact]
        public void PageEvent_OpensRefreshedPageAndClosesIt()
        {
            var shell = new TestShell(_eventAggregator, _dialogs);
            var page = new TestPage(_eventAggregator);

            _eventAggregator.PublishOnUIThreadAsync(new PageEvent(page));
            Assert.True(Wait.Until(() => shell.ActiveItem == page));
            // Opening the page must refresh it exactly once.
            Assert.Equal(1, page.Refreshed);

            // The second argument, false, asks for the page to be closed instead.
            _eventAggregator.PublishOnUIThreadAsync(new PageEvent(page, false));
            Assert.True(Wait.Until(() => !shell.Items.Contains(page)));
        }

        /// <summary>
        /// A blank message is replaced by the fixed text "Invalid Message received.".
        /// </summary>
        [Theory]
        [InlineData("Saved", null, "Saved", null)]
        [InlineData("Failed", "RETRY", "Failed", "RETRY")]
        [InlineData(" ", null, "Invalid Message received.", null)]
        public void SnackbarEvent_FillsNewMessageQueue(string message, string button, string shown, string action)
        {
            var shell = new TestShell(_eventAggregator, _dialogs);
            var pressed = false;

            _eventAggregator.PublishOnUIThreadAsync(new SnackbarEvent(message, button, () => pressed = true, 5));
            // The queue stays null until the event has been handled.
            Assert.True(Wait.Until(() => shell.BoundMessageQueue != null));

            // The last constructor argument, 5, becomes the duration in seconds.
            Assert.Equal(TimeSpan.FromSeconds(5), shell.BoundMessageQueue.MessageDuration);
            Assert.True(shell.BoundMessageQueue.TryDequeue(out SnackbarMessageQueueItem item));
            Assert.Equal(new object[] { shown, action }, new[] { item.Content, item.ActionContent });
            item.ActionHandler?.Invoke();
            // pressed may only be true when a button was given, so without one the action must be
            // absent or do nothing.
            Assert.Equal(button != null, pressed);
        }

        [Fact]
        public void PopupMessageEvent_ShowsDialog()
        {
            var shell = new TestShell(_eventAggregator, _dialogs);

            _eventAggregator.PublishOnUIThreadAsync(new PopupMessageEvent("Body", "Head", "OK"));

            // Title, message and button appear in the order RecordingDialogHandler records them.
            Assert.True(Wait.Until(() => _dialogs.Shown.Contains("Head|Body|OK")));
            // The event aggregator holds its subscribers weakly.
            GC.KeepAlive(shell);
        }
    }
}
