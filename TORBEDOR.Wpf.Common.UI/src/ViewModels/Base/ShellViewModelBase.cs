/*
 * Shell view model that subscribes itself to the event aggregator and turns published events into
 * UI actions. Page events open or close a child view model, snackbar events rebuild the bound
 * message queue and enqueue a message, and popup events go to the dialog handler. Each handler
 * returns a completed task once it has started its work.
 */
using System.Threading;
using System.Threading.Tasks;
using MaterialDesignThemes.Wpf;

using Caliburn.Micro;

using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Validations;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Base
{
    public abstract class ShellViewModelBase : ViewModelBase,
        IHandle<PageEvent>, IHandle<SnackbarEvent>, IHandle<PopupMessageEvent>, IShell
    {
        /// <summary>
        /// The view's snackbar binds to this queue, and it is replaced with a new instance for
        /// every snackbar event.
        /// </summary>
        private SnackbarMessageQueue boundMessageQueue;

        protected ShellViewModelBase(IEventAggregator eventAggregator, IValidationService validationService,
            IDialogHandler dialogHandler, IWindowManager windowManager) :
            base(eventAggregator, validationService, dialogHandler, windowManager)
        {
            EventAggregator.Subscribe(this);
        }

        public SnackbarMessageQueue BoundMessageQueue
        {
            get => boundMessageQueue;
            set
            {
                boundMessageQueue = value;
                NotifyOfPropertyChange();
            }
        }

        private void ShowSnackbar(SnackbarEvent snackbarEvent)
        {
            // A fresh queue is created so the event's Duration applies, and assigning it through
            // the property notifies the view before the message is enqueued.
            BoundMessageQueue = new SnackbarMessageQueue(snackbarEvent.Duration);

            // The plain overload is used only when there is a message and no button name. A null
            // message falls to the action branch even without a button: Message null and
            // ButtonName empty enqueues the fallback text with an empty button and a no-op action.
            if (snackbarEvent.Message != null && string.IsNullOrWhiteSpace(snackbarEvent.ButtonName))
            {
                BoundMessageQueue.Enqueue(GetSnackbarErrorMessageIfInvalid(snackbarEvent.Message));
            }

            else
            {
                // A missing ActionHandler is replaced with an empty lambda so the queue always
                // receives a callable action.
                BoundMessageQueue.Enqueue(GetSnackbarErrorMessageIfInvalid(snackbarEvent.Message),
                    snackbarEvent.ButtonName, snackbarEvent.ActionHandler ?? (() => { }));
            }
        }

        private string GetSnackbarErrorMessageIfInvalid(string message)
        {
            // Null, empty or whitespace messages are replaced with a fixed fallback text, so the
            // snackbar never shows a blank message.
            return message == null || string.IsNullOrWhiteSpace(message) ? "Invalid Message received." : message;
        }

        public Task HandleAsync(PageEvent pageEvent, CancellationToken cancellationToken)
        {
            // OpenPage true opens the event's ViewModel, and false closes that same instance.
            if (pageEvent.OpenPage)
            {
                OpenView(pageEvent.ViewModel);
            }

            else
            {
                CloseView(pageEvent.ViewModel);
            }

            return Task.CompletedTask;
        }

        public Task HandleAsync(SnackbarEvent snackbarEvent, CancellationToken cancellationToken)
        {
            ShowSnackbar(snackbarEvent);
            return Task.CompletedTask;
        }

        public Task HandleAsync(PopupMessageEvent message, CancellationToken cancellationToken)
        {
            DialogHandler.ShowDialog(message.Message, message.Title, message.ButtonContent);
            return Task.CompletedTask;
        }

        protected void OpenView(ViewModelBase viewModelToOpen)
        {
            // The data is refreshed before activation so the page shows current values when it
            // appears.
            viewModelToOpen.RefreshData();
            ActivateItemAsync(viewModelToOpen);
        }

        protected void CloseView(ViewModelBase viewModelToClose)
        {
            // The true argument asks Caliburn to close the item rather than only deactivate it.
            DeactivateItemAsync(viewModelToClose, true);
        }
    }
}
