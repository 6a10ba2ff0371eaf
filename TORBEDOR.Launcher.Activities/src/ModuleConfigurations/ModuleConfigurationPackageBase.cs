using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Base;

namespace TORBEDOR.Launcher.Activities.ModuleConfigurations
{
    /// <summary>
    /// Base class for all Meldanix RPA Activities module configurations.
    /// Contains shared code for each version module configuration.
    /// </summary>
    public abstract class ModuleConfigurationPackageBase : ModuleConfigurationBase
    {
    }
}
