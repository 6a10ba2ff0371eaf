/*
 * Keeps service instances in a dictionary keyed by the generic type argument plus an optional key,
 * so one type can be registered several times under different keys.
 */
using System;
using System.Collections.Generic;
using TORBEDOR.Launcher.Logic.Interfaces;

namespace TORBEDOR.Launcher.Logic.Services

{
    public class LauncherServiceLocator : ILauncherServiceLocator
    {
        /// <summary>
        /// Static, so all locators share one store, and each new locator replaces it with an empty
        /// dictionary.
        /// </summary>
        static IDictionary<Tuple<Type, object>, object> _services;

        public LauncherServiceLocator()
        {
            _services = new Dictionary<Tuple<Type, object>, object>();
        }

        public T GetService<T>()
        {
            return GetService<T>(null);
        }

        /// <summary>
        /// The lookup uses typeof(T) as written at the call, so a service registered as an
        /// interface is not found by its concrete type. A missing entry gives default(T).
        /// </summary>
        public T GetService<T>(object key)
        {
            var combinedKey = new Tuple<Type, object>(typeof(T), key);
            if (!_services.TryGetValue(combinedKey, out var service))
            {
                return default(T);
            }

            return (T)service;
        }

        public void Register<T>(T service)
        {
            Register(service, null);
        }

        public void Register<T>(T service, object key)
        {
            var combinedKey = new Tuple<Type, object>(typeof(T), key);

            // Registration is first-wins: a second service for the same type and key is ignored.
            if (_services.ContainsKey(combinedKey))
            {
                return;
            }

            _services.Add(combinedKey, service);
        }

        public void Unregister<T>(T service)
        {
            Unregister(service, null);
        }

        /// <summary>
        /// Removes by type and key only; the service argument is not compared.
        /// </summary>
        public void Unregister<T>(T service, object key)
        {
            var combinedKey = new Tuple<Type, object>(typeof(T), key);
            _services.Remove(combinedKey);
        }
    }
}
