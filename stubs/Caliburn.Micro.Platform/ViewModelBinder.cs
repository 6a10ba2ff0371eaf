// Stand-in for Caliburn.Micro's ViewModelBinder (WPF platform package, not served here).
// Bind sets the view's DataContext, applies Caliburn's x:Name conventions (ConventionManager) and attaches the
// view to the model (IViewAware), so TryCloseAsync closes it; attaching runs the model's OnViewLoaded through the
// platform provider (XamlPlatformProvider: once, when the view has loaded).

using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Binds a view to its view model.
    /// </summary>
    public static class ViewModelBinder
    {
        /// <summary>
        /// Binds the view to the view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="view">The view.</param>
        /// <param name="context">The view context.</param>
        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is FrameworkElement frameworkElement)
            {
                frameworkElement.DataContext = viewModel;
            }

            ConventionManager.ApplyConventions(viewModel, view);

            if (viewModel is IViewAware viewAware)
            {
                viewAware.AttachView(view, context);
            }
        }
    }
}
