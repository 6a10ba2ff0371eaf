// Stand-in for the NotifyPropertyChangedBase package (not served here): the base class
// NotifyPropertyChanged with a per-instance property store. RegisterProperty declares a property
// with its type and default value, GetValue reads it, SetValue stores it and raises PropertyChanged
// when the value changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NotifyPropertyChangedBase
{
    /// <summary>
    /// Base class that keeps registered property values and raises <see cref="PropertyChanged"/> on changes.
    /// </summary>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Registers a property with its type and default value.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <param name="type">The property type.</param>
        /// <param name="defaultValue">The default value (must fit the type).</param>
        protected void RegisterProperty(string name, Type type, object defaultValue)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (_types.ContainsKey(name))
            {
                throw new ArgumentException($"Property {name} is already registered.", nameof(name));
            }

            CheckType(name, type, defaultValue);
            _types.Add(name, type);
            _values.Add(name, defaultValue);
        }

        /// <summary>
        /// Gets the value of a registered property.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <returns>The current value.</returns>
        protected object GetValue(string name)
        {
            if (name == null || !_values.TryGetValue(name, out var value))
            {
                throw new ArgumentException($"Property {name} is not registered.", nameof(name));
            }

            return value;
        }

        /// <summary>
        /// Sets the value of a registered property and raises <see cref="PropertyChanged"/> when it changed.
        /// </summary>
        /// <param name="value">The new value (must fit the registered type).</param>
        /// <param name="name">The property name.</param>
        protected void SetValue(object value, string name)
        {
            if (name == null || !_types.TryGetValue(name, out var type))
            {
                throw new ArgumentException($"Property {name} is not registered.", nameof(name));
            }

            CheckType(name, type, value);
            if (Equals(_values[name], value))
            {
                return;
            }

            _values[name] = value;
            OnPropertyChanged(name);
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/>.
        /// </summary>
        /// <param name="name">The name of the changed property.</param>
        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private static void CheckType(string name, Type type, object value)
        {
            var fits = value == null
                ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null
                : type.IsInstanceOfType(value);
            if (!fits)
            {
                throw new ArgumentException($"The value does not fit the type {type} of property {name}.", nameof(value));
            }
        }
    }
}
