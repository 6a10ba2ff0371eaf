using System;

namespace TORBEDOR.PluginAssembly
{
    /// <summary>
    /// This attribute defines plugin assembly entry point
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public abstract class PluginAssemblyAttribute: Attribute
    {
        /// <summary>
        /// Implemented by the add-on and applied to its assembly; the returned status reports the
        /// load outcome to the host.
        /// </summary>
        public abstract PluginStatus Initialize(PluginInitializationArguments arguments);
    }
}
