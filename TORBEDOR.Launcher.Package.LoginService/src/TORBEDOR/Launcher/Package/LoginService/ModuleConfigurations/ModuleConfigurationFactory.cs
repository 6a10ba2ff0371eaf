using System.Collections.Generic;
using TORBEDOR.Launcher.Logic.Base;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Package.LoginService.ModuleConfigurations.V0;
using TORBEDOR.Launcher.Package.LoginService.ModuleConfigurations.V1_37;

namespace TORBEDOR.Launcher.Package.LoginService.ModuleConfigurations
{
    public class ModuleConfigurationFactory : ModuleConfigurationFactoryBase
    {
        /// <summary>
        /// Built anew on each read, so callers never share or alter one dictionary.
        /// </summary>
        public override Dictionary<System.Version, IModuleConfiguration> InstallConfigurationDictionary => new Dictionary<System.Version, IModuleConfiguration>
        {
            {
                new System.Version(1, 37, 6, 1), new ModuleConfiguration()
            }
        };

        public override Dictionary<System.Version, IModuleConfiguration> UninstallConfigurationDictionary => new Dictionary<System.Version, IModuleConfiguration>
        {
            {
                new System.Version(), new UninstallConfiguration()
            }
        };
    }
}
