/*
 * Runs configuration for the activities module by asking the factory for the configuration that
 * fits the given version and delegating to it. Failures never reach the caller: any exception,
 * including ModuleConfigurationException from the versioned step, is caught and logged.
 */
using System;
using TORBEDOR.Launcher.Activities.Definitions;
using TORBEDOR.Launcher.Activities.ModuleConfigurations;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Base;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Activities
{
    /// <summary>
    /// Component service with all the necessary configurations for the meldanix-rpa.package.activities module.
    /// </summary>
    public class ComponentService : ComponentServiceBase
    {
        /// <inheritdoc />
        public override Guid ProductCode => Module.ProductCode;

        /// <inheritdoc />
        public override void Configure(Version version, IModuleParameterProvider moduleParameterProvider, ConfigurationModeEnum configurationModeEnum)
        {
            try
            {
                var moduleConfigurationFactory = new ModuleConfigurationFactory();
                var moduleConfiguration = moduleConfigurationFactory.Create(version, moduleConfigurationFactory.InstallConfigurationDictionary);

                // When the factory finds no configuration for this version, the method returns
                // without configuring or logging anything.
                if (moduleConfiguration == null)
                {
                    return;
                }

                moduleConfiguration.Configure(version, moduleParameterProvider, configurationModeEnum);
                LogExtension.ExtendedLogging("Configuration of Meldanix RPA Activities was successful.");
            }
            catch (Exception ex)
            {
                // Only the exception message is logged and the exception is swallowed, so the
                // caller cannot tell success from failure.
                LogHelper.LogError($"Configuration of {Module.Names.ModuleName} failed. See error details: {ex.Message}");
            }
        }
    }
}
