using System;
using System.Collections.Generic;
using TORBEDOR.Launcher.Activities.ModuleConfigurations.V1_37;
using TORBEDOR.Launcher.Logic.Base;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Activities.ModuleConfigurations
{
    /// <summary>
    /// Factory class for <see cref="ModuleConfiguration"/>.
    /// </summary>
    public class ModuleConfigurationFactory : ModuleConfigurationFactoryBase
    {
        /// <summary>
        /// Changes by version should be separated into different module configurations.
        /// Install configuration dictionary with every major release. For example 4.13.0.0.
        /// </summary>
        public override Dictionary<Version, IModuleConfiguration> InstallConfigurationDictionary => new()
        {
            { new Version(1, 37,6,1), new ModuleConfiguration() }
        };
    }
}
