/*
 * Bundles what the host program hands to a plugin: its name, its version, the service manager that
 * plugins share, and a dictionary of extra named values.
 */
using System.Collections.Generic;

namespace TORBEDOR.PluginAssembly
{
    public class HostApplication
    {
        #region Properties
        public string Name { get; }
        
        public System.Version Version { get; }
        
        public IServiceManager ServiceManager { get; }
        
        public IDictionary<string, object> Parameters { get; }
        #endregion
        
        #region Construction
        /// <summary>
        /// Chains to the full constructor with a new empty dictionary. Parameters is therefore
        /// non-null unless a caller passes null to the other overload.
        /// </summary>
        public HostApplication(string name, System.Version version, IServiceManager serviceManager): this(name, version, serviceManager, new Dictionary<string, object>()) {}
        
        public HostApplication(string name, System.Version version, IServiceManager serviceManager, IDictionary<string, object> parameters)
        {
            Name = name;
            Version = version;
            ServiceManager = serviceManager;
            Parameters = parameters;
        }
        #endregion
    }
}
