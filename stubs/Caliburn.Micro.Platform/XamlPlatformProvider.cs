// Stand-in for Caliburn.Micro's XamlPlatformProvider (WPF platform package, not served here).
// Runs Caliburn's UI-thread work on the WPF dispatcher, runs a model's OnViewLoaded once its view has loaded,
// and closes a model's window when the model is closed
// (Screen.TryCloseAsync). Set as PlatformProvider.Current at the start of a WPF program.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// The WPF platform provider.
    /// </summary>
    public class XamlPlatformProvider : DefaultPlatformProvider
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        /// <inheritdoc />
        public override void BeginOnUIThread(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        /// <inheritdoc />
        public override Task OnUIThreadAsync(Func<Task> action)
        {
            return _dispatcher.CheckAccess() ? action() : _dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        /// <inheritdoc />
        public override void OnUIThread(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.Invoke(action);
            }
        }

        /// <inheritdoc />
        public override void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            // A view that is not loaded yet runs the handler on its first Loaded event only.
            if (view is FrameworkElement element && !element.IsLoaded)
            {
                RoutedEventHandler loaded = null;
                loaded = (sender, args) =>
                {
                    element.Loaded -= loaded;
                    handler(view);
                };
                element.Loaded += loaded;
            }
            else
            {
                handler(view);
            }
        }

        /// <inheritdoc />
        public override Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            // A model shown in a window closes the window; the window's Closed handler (WindowManager)
            // then deactivates and closes the model. Otherwise the conductor closes it.
            var window = views.OfType<Window>().FirstOrDefault();
            if (window != null)
            {
                return cancellationToken =>
                {
                    OnUIThread(window.Close);
                    return Task.CompletedTask;
                };
            }

            return base.GetViewCloseAction(viewModel, views, dialogResult);
        }
    }
}
