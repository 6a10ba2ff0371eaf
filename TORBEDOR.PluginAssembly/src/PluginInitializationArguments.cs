namespace TORBEDOR.PluginAssembly
{
    /// <summary>
    /// Arguments for plugin initialization (<see cref="PluginAssemblyAttribute.Initialize"/>)
    /// </summary>
    public class PluginInitializationArguments
    {
        #region Properties
        /// <summary>
        /// Information about host application
        /// </summary>
        public HostApplication Host { get; }
        
        /// <summary>
        /// Information about current assembly
        /// </summary>
        public PluginMetadata Metadata { get; }
        #endregion
        
        #region Construction
        /// <summary>
        /// Pairs the host description with this add-on's own metadata; neither argument is checked
        /// for null.
        /// </summary>
        public PluginInitializationArguments(HostApplication host, PluginMetadata metadata)
        {
            Host = host;
            Metadata = metadata;
        }
        #endregion
    }
}
