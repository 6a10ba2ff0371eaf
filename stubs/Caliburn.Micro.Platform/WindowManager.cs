// Stand-in for Caliburn.Micro's WindowManager (WPF platform package, not served here).
// ShowWindow does what Caliburn's does: locates the view, binds it, wraps it in a Window unless it is one,
// activates the model, shows the window and closes it when the model closes (and the model when the window closes).

using System.Threading;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in WPF windows.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        /// <inheritdoc />
        public virtual void ShowWindow(object rootModel)
        {
            var window = CreateWindow(rootModel);
            window.Show();
        }

        /// <summary>
        /// Creates the window for a view model and ties the model's life to it.
        /// </summary>
        /// <param name="rootModel">The view model.</param>
        /// <returns>The window (not yet shown).</returns>
        protected virtual Window CreateWindow(object rootModel)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, null);
            var window = view as Window ?? new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            // The window is bound last, so it is the view the model closes.
            ViewModelBinder.Bind(rootModel, view, null);
            if (!ReferenceEquals(window, view))
            {
                ViewModelBinder.Bind(rootModel, window, null);
            }

            if (rootModel is IHaveDisplayName haveDisplayName && string.IsNullOrEmpty(window.Title))
            {
                window.Title = haveDisplayName.DisplayName;
            }

            // Closing the window deactivates and closes the model; closing the model (TryCloseAsync) closes the
            // window through the view it was attached to.
            window.Closed += async (sender, args) =>
            {
                if (rootModel is IDeactivate deactivate)
                {
                    await deactivate.DeactivateAsync(true, CancellationToken.None);
                }
            };

            if (rootModel is IActivate activate)
            {
                _ = activate.ActivateAsync(CancellationToken.None);
            }

            if (Application.Current != null && Application.Current.MainWindow == null)
            {
                Application.Current.MainWindow = window;
            }

            return window;
        }
    }
}
