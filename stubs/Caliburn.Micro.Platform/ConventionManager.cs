// Stand-in for Caliburn.Micro's ConventionManager (WPF platform package, not served here).
// Caliburn's x:Name conventions, for the element types the launcher's views use: a Button or MenuItem named like a
// method calls it on click (its Can<Name> property, if any, enables it); other named elements bind their main
// property to the view model property of that name ("A_B" stands for the path A.B). An element whose main property
// is already bound in XAML keeps its binding.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Applies the x:Name conventions between a view and its view model.
    /// </summary>
    public static class ConventionManager
    {
        /// <summary>
        /// Binds the named elements of the view to the members of the view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="view">The view.</param>
        public static void ApplyConventions(object viewModel, DependencyObject view)
        {
            if (viewModel == null || view == null)
            {
                return;
            }

            var modelType = viewModel.GetType();
            foreach (var element in GetNamedElements(view))
            {
                var method = modelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == element.Name && !m.IsSpecialName);
                if (method != null && (element is ButtonBase || element is MenuItem))
                {
                    AttachAction(viewModel, element, method);
                    continue;
                }

                var path = element.Name.Replace('_', '.');
                var propertyType = GetPropertyType(modelType, path);
                if (propertyType != null)
                {
                    BindProperty(element, path, propertyType, modelType);
                }
            }
        }

        /// <summary>
        /// The named elements of a view: its logical tree, without descending into other views
        /// (user controls and windows below the root).
        /// </summary>
        private static IEnumerable<FrameworkElement> GetNamedElements(DependencyObject root)
        {
            var queue = new Queue<object>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current is FrameworkElement element && !ReferenceEquals(current, root) && !string.IsNullOrEmpty(element.Name))
                {
                    yield return element;
                }

                if (!(current is DependencyObject dependencyObject)
                    || (!ReferenceEquals(current, root) && (current is UserControl || current is Window)))
                {
                    continue;
                }

                foreach (var child in LogicalTreeHelper.GetChildren(dependencyObject))
                {
                    queue.Enqueue(child);
                }
            }
        }

        private static Type GetPropertyType(Type modelType, string path)
        {
            var type = modelType;
            foreach (var part in path.Split('.'))
            {
                var property = FindProperty(type, part);
                if (property == null)
                {
                    return null;
                }

                type = property.PropertyType;
            }

            return type;
        }

        /// <summary>
        /// The most derived public property of that name (a property hidden with "new" is found once).
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            if (type == null)
            {
                return null;
            }

            var properties = type.IsInterface
                ? new[] { type }.Concat(type.GetInterfaces()).SelectMany(i => i.GetProperties())
                : type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            return properties.FirstOrDefault(p => p.Name == name);
        }

        private static void AttachAction(object viewModel, FrameworkElement element, MethodInfo method)
        {
            // Parameters the view cannot supply get their default value, as Caliburn passes for unmatched ones.
            var arguments = method.GetParameters()
                .Select(p => p.HasDefaultValue ? p.DefaultValue : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null))
                .ToArray();
            RoutedEventHandler handler = (sender, args) =>
            {
                if (method.Invoke(viewModel, arguments) is Task task)
                {
                    task.ContinueWith(t => { }, TaskContinuationOptions.OnlyOnFaulted);
                }
            };

            if (element is ButtonBase button)
            {
                button.Click += handler;
            }
            else if (element is MenuItem menuItem)
            {
                menuItem.Click += handler;
            }

            var guard = FindProperty(viewModel.GetType(), "Can" + method.Name);
            if (guard != null && guard.PropertyType == typeof(bool))
            {
                SetBindingIfUnbound(element, UIElement.IsEnabledProperty, new Binding(guard.Name) { Mode = BindingMode.OneWay });
            }
        }

        private static void BindProperty(FrameworkElement element, string path, Type propertyType, Type modelType)
        {
            switch (element)
            {
                case TextBox textBox:
                    SetBindingIfUnbound(textBox, TextBox.TextProperty,
                        new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    break;
                case TextBlock textBlock:
                    SetBindingIfUnbound(textBlock, TextBlock.TextProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    break;
                case ToggleButton toggleButton:
                    SetBindingIfUnbound(toggleButton, ToggleButton.IsCheckedProperty, new Binding(path) { Mode = BindingMode.TwoWay });
                    break;
                case ProgressBar progressBar:
                    SetBindingIfUnbound(progressBar, RangeBase.ValueProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    break;
                case Image image:
                    SetBindingIfUnbound(image, Image.SourceProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    break;
                case Selector selector:
                    if (SetBindingIfUnbound(selector, ItemsControl.ItemsSourceProperty, new Binding(path) { Mode = BindingMode.OneWay }))
                    {
                        ApplyItemTemplate(selector, propertyType);
                    }

                    var selected = GetSelectedPropertyName(modelType, path);
                    if (selected != null)
                    {
                        SetBindingIfUnbound(selector, Selector.SelectedItemProperty, new Binding(selected) { Mode = BindingMode.TwoWay });
                    }

                    break;
                case ItemsControl itemsControl:
                    if (SetBindingIfUnbound(itemsControl, ItemsControl.ItemsSourceProperty, new Binding(path) { Mode = BindingMode.OneWay }))
                    {
                        ApplyItemTemplate(itemsControl, propertyType);
                    }

                    break;
                case ContentControl contentControl when !(contentControl is ButtonBase):
                    if (IsPlainValue(propertyType))
                    {
                        SetBindingIfUnbound(contentControl, ContentControl.ContentProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    }
                    else
                    {
                        SetBindingIfUnbound(contentControl, View.ModelProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    }

                    break;
            }
        }

        /// <summary>
        /// The Selected/Active/Current property of a list property (Environments -> SelectedEnvironment).
        /// </summary>
        private static string GetSelectedPropertyName(Type modelType, string path)
        {
            if (path.Contains("."))
            {
                return null;
            }

            var singular = path.EndsWith("ies") ? path.Substring(0, path.Length - 3) + "y"
                : path.EndsWith("s") ? path.Substring(0, path.Length - 1) : path;
            return new[] { "Selected", "Active", "Current" }
                .Select(prefix => prefix + singular)
                .FirstOrDefault(name => FindProperty(modelType, name) != null);
        }

        /// <summary>
        /// Items that are view models are shown through their own views; plain values and items with a
        /// template or display path in XAML are left as they are.
        /// </summary>
        private static void ApplyItemTemplate(ItemsControl itemsControl, Type propertyType)
        {
            if (itemsControl.ItemTemplate != null || !string.IsNullOrEmpty(itemsControl.DisplayMemberPath))
            {
                return;
            }

            var itemType = propertyType.IsArray ? propertyType.GetElementType()
                : propertyType.GetInterfaces().Concat(new[] { propertyType })
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    .Select(i => i.GetGenericArguments()[0])
                    .FirstOrDefault();
            if (itemType == null || IsPlainValue(itemType))
            {
                return;
            }

            var factory = new FrameworkElementFactory(typeof(ContentControl));
            factory.SetBinding(View.ModelProperty, new Binding());
            factory.SetValue(Control.IsTabStopProperty, false);
            itemsControl.ItemTemplate = new DataTemplate { VisualTree = factory };
        }

        private static bool IsPlainValue(Type type)
        {
            return type.IsValueType || type == typeof(string) || typeof(IEnumerable).IsAssignableFrom(type) && type != typeof(object);
        }

        private static bool SetBindingIfUnbound(FrameworkElement element, DependencyProperty property, Binding binding)
        {
            if (BindingOperations.GetBindingBase(element, property) != null)
            {
                return false;
            }

            element.SetBinding(property, binding);
            return true;
        }
    }
}
