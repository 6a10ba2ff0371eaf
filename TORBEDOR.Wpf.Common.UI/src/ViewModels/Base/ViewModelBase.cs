using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Validations;

namespace TORBEDOR.Wpf.Common.UI.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: a conductor of view models (one active page) that holds the four shared services,
    /// the page name and navigation flag shown by the top bar, and the validation errors of its fields.
    /// </summary>
    public abstract class ViewModelBase : Conductor<ViewModelBase>.Collection.OneActive, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, ICollection<string>> _validationErrors =
            new Dictionary<string, ICollection<string>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelBase" /> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="validationService">The validation service.</param>
        /// <param name="dialogHandler">The dialog handler.</param>
        /// <param name="windowManager">The window manager.</param>
        protected ViewModelBase(IEventAggregator eventAggregator, IValidationService validationService,
            IDialogHandler dialogHandler, IWindowManager windowManager)
        {
            EventAggregator = eventAggregator;
            ValidationService = validationService;
            DialogHandler = dialogHandler;
            WindowManager = windowManager;
        }

        /// <inheritdoc />
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>Gets the event aggregator.</summary>
        public IEventAggregator EventAggregator { get; }

        /// <summary>Gets the validation service.</summary>
        public IValidationService ValidationService { get; }

        /// <summary>Gets the dialog handler.</summary>
        public IDialogHandler DialogHandler { get; }

        /// <summary>Gets the window manager.</summary>
        public IWindowManager WindowManager { get; }

        /// <summary>Gets or sets the name of the page, shown in the top bar.</summary>
        public virtual string ViewName { get; set; }

        /// <summary>Gets or sets whether the top bar offers navigation back from this page.</summary>
        public virtual bool NavigationEnabled { get; set; }

        /// <inheritdoc />
        public bool HasErrors => _validationErrors.Count > 0;

        /// <summary>
        /// Reloads the data the page shows; called before the page opens.
        /// </summary>
        public virtual void RefreshData()
        {
        }

        /// <inheritdoc />
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return _validationErrors.Values.SelectMany(x => x).ToList();
            }

            return _validationErrors.TryGetValue(propertyName, out var errors) ? errors : null;
        }

        /// <summary>
        /// Records the validation messages of a property when it is invalid and clears them when it is valid.
        /// </summary>
        /// <param name="isValid">Whether the property's value is valid.</param>
        /// <param name="propertyKey">The property name.</param>
        /// <param name="validationErrors">The validation messages.</param>
        protected void IfInvalidAddToValidationErrors(bool isValid, string propertyKey,
            ICollection<string> validationErrors)
        {
            if (isValid)
            {
                if (!_validationErrors.Remove(propertyKey))
                {
                    return;
                }
            }
            else
            {
                _validationErrors[propertyKey] = validationErrors ?? new List<string>();
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyKey));
            NotifyOfPropertyChange(nameof(HasErrors));
        }

        /// <summary>
        /// Publishes a message to the subscribers on the UI thread.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void PublishOnUIThread(object message)
        {
            EventAggregator.PublishOnUIThreadAsync(message);
        }

        /// <summary>
        /// Publishes a message to the subscribers on the current thread.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void PublishOnCurrentThread(object message)
        {
            EventAggregator.PublishOnCurrentThreadAsync(message);
        }
    }
}
