// Stand-in for Caliburn.Micro's View attached properties (WPF platform package, not served here).
// View.Model on a ContentControl: locates the view of the model (ViewLocator), binds it (ViewModelBinder) and
// shows it as the control's content. The x:Name conventions use it for child view models and list items.

using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Hosts the view of a view model.
    /// </summary>
    public static class View
    {
        /// <summary>
        /// The view model whose view the ContentControl shows.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// Gets the view model shown by the element.
        /// </summary>
        /// <param name="d">The element.</param>
        /// <returns>The view model.</returns>
        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        /// <summary>
        /// Sets the view model shown by the element.
        /// </summary>
        /// <param name="d">The element.</param>
        /// <param name="value">The view model.</param>
        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ContentControl host) || e.OldValue == e.NewValue)
            {
                return;
            }

            if (e.NewValue == null)
            {
                host.Content = null;
                return;
            }

            var view = ViewLocator.LocateForModel(e.NewValue, host, null);
            ViewModelBinder.Bind(e.NewValue, view, null);
            host.Content = view;
        }
    }
}
