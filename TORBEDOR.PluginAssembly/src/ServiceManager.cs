using System;

namespace TORBEDOR.PluginAssembly
{
    /// <summary>
    /// Service registration event arguments
    /// <seealso cref="IServiceManager.ServiceRegistered"/>
    /// </summary>
    public class ServiceRegisteredEventArgs: EventArgs
    {
        #region Properties
        /// <summary>
        /// Registered service type
        /// </summary>
        public Type InterfaceType { get; }
        
        /// <summary>
        /// Registered service
        /// </summary>
        public virtual object Service { get; }
        #endregion
        
        #region Construction
        /// <summary>
        /// The interface type is stored separately because the service's runtime type may be a
        /// concrete implementation.
        /// </summary>
        public ServiceRegisteredEventArgs(Type interfaceType, object service)
        {
            InterfaceType = interfaceType;
            Service = service;
        }
        #endregion
    }
    
    /// <summary>
    /// Service registration event arguments
    /// </summary>
    /// <typeparam name="T">Service type, should be an interface because it is service type</typeparam>
    public class ServiceRegisteredEventArgs<T>: ServiceRegisteredEventArgs
    {
        /// <inheritdoc cref="ServiceRegisteredEventArgs.Service"/>
        public new T Service => (T) base.Service;
        
        /// <summary>
        /// The typed arguments record typeof(T), so handlers match the registration type, not the
        /// runtime type of the service.
        /// </summary>
        public ServiceRegisteredEventArgs(T service): base(typeof(T), service) { }
    }
    
    /// <summary>
    /// Service manager.
    /// Services can be registered and retrieved after with <see cref="RegisterService{T}(T)"/> and <see cref="GetService{T}"/> methods
    /// </summary>
    public interface IServiceManager
    {
        #region Service registration and retrieval
        /// <summary>
        /// Registers new service
        /// </summary>
        /// <param name="service">Service object</param>
        /// <typeparam name="T">Service type, should be an interface because it is service type</typeparam>
        /// <seealso cref="GetService{T}"/>
        void RegisterService<T>(T service) where T: class;
        
        /// <summary>
        /// Unregister service
        /// </summary>
        /// <param name="service">Previously registered service</param>
        /// <returns>True if services was registered, False if service not registered or <paramref name="service"/> is null</returns>
        bool UnregisterService<T>(T service) where T: class;

        /// <summary>
        /// Unregister service
        /// </summary>
        /// <param name="service">Previously registered service</param>
        /// <returns>True if services was registered, False if service not registered or <paramref name="service"/> is null</returns>
        bool UnregisterService(object service);

        /// <summary>
        /// Unregister service by type
        /// </summary>
        /// <typeparam name="T">Previously registered service, should be an interface because it is service type</typeparam>
        /// <returns>True if services was registered, False if service not registered</returns>
        bool UnregisterService<T>() where T: class;
        
        /// <summary>
        /// Gets service for specified type
        /// </summary>
        /// <typeparam name="T">Service type, should be an interface because it is service type</typeparam>
        /// <returns>Registered service</returns>
        /// <seealso cref="RegisterService{T}(T)"/>
        T GetService<T>() where T: class;
        
        /// <summary>
        /// Retrieve service that was registered or register service and only then retrieve it
        /// </summary>
        /// <param name="serviceFactory">Service factory that will be used if there is no service registered with such type</param>
        /// <typeparam name="T">Service type, should be an interface because it is service type</typeparam>
        /// <returns>Retrieved or created service</returns>
        T GetOrRegisterService<T>(Func<T> serviceFactory) where T: class;
        
        /// <summary>
        /// Invoked when new service is registered
        /// <seealso cref="Subscribe{T}(EventHandler{ServiceRegisteredEventArgs{T}})"/>
        /// </summary>
        event EventHandler<ServiceRegisteredEventArgs> ServiceRegistered;
        #endregion

        #region ServiceRegistered event subscription methods
        /// <summary>
        /// Allow to subscribe on service
        /// </summary>
        /// <param name="eventHandler">Code to execute</param>
        /// <typeparam name="T">Type of registered service, should be an interface because it is service type</typeparam>
        void Subscribe<T>(EventHandler<ServiceRegisteredEventArgs<T>> eventHandler) where T : class;
        
        /// <summary>
        /// Unsubscribe from <see cref="Subscribe{T}"/>
        /// </summary>
        /// <param name="eventHandler">Event handler which was used with <see cref="Subscribe{T}"/> method</param>
        /// <typeparam name="T">Type of registered service</typeparam>
        /// <returns>True if successfully unsubscribed, false otherwise</returns>
        bool Unsubscribe<T>(EventHandler<ServiceRegisteredEventArgs<T>> eventHandler) where T : class;
        #endregion
    }
}
