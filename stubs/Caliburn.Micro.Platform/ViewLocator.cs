// Stand-in for Caliburn.Micro's ViewLocator (WPF platform package, not served here).
// Locates a view by Caliburn's naming convention: ...ViewModels.X.FooViewModel -> ...Views.X.FooView, in the model's assembly.

using System;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Finds the view of a view model by naming convention.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// Returns the view type name for a view model type name.
        /// </summary>
        /// <param name="modelTypeName">The full type name of the view model.</param>
        /// <returns>The full type name of its view.</returns>
        public static string GetViewTypeName(string modelTypeName)
        {
            var viewTypeName = modelTypeName.Replace(".ViewModels.", ".Views.");
            return viewTypeName.EndsWith("ViewModel")
                ? viewTypeName.Substring(0, viewTypeName.Length - "Model".Length)
                : viewTypeName;
        }

        /// <summary>
        /// Creates the view for a model; a model that is itself a UIElement is its own view. A model without a
        /// view yields a TextBlock that names the missing view.
        /// </summary>
        /// <param name="model">The view model.</param>
        /// <param name="displayLocation">The element that will show it (unused).</param>
        /// <param name="context">The view context (unused).</param>
        /// <returns>The view.</returns>
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if (model is UIElement element)
            {
                return element;
            }

            var modelType = model.GetType();
            for (var type = modelType; type != null && type != typeof(object); type = type.BaseType)
            {
                var viewType = type.Assembly.GetType(GetViewTypeName(type.FullName));
                if (viewType != null && viewType != type && typeof(UIElement).IsAssignableFrom(viewType))
                {
                    return (UIElement)Activator.CreateInstance(viewType);
                }
            }

            return new TextBlock { Text = "Cannot find view for " + modelType.FullName };
        }
    }
}
