/*
 * Presents the module to the launcher: fixed metadata such as id, upgrade code, executable name,
 * image and latest valid version, plus the entry points for configuring and preparing uninstall.
 * Both entry points build a ModuleConfigurationFactory, take the configuration it chooses for the
 * version and run it, logging success afterwards and logging any exception instead of throwing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Logic.Base;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Package.LoginService.Definitions;
using TORBEDOR.Launcher.Package.LoginService.ModuleConfigurations;
using TORBEDOR.Launcher.Package.LoginService.Properties;

namespace TORBEDOR.Launcher.Package.LoginService
{
    /// <summary>
    /// Exported through MEF so the launcher can discover the module as an ILauncherModule.
    /// </summary>
    [Export(typeof(Contract.Interfaces.ILauncherModule))]
    public class ProductService : ProductServiceBase
    {
        public override ModuleTypeEnum ModuleType => ModuleTypeEnum.Installable;

        public override string DistributionPackage => Module.Names.DistributionPackage;

        public override bool EnvironmentRequired => true;

        public override string ExecutableFileName => Module.Names.ExecutableFileName;

        public override Bitmap ProductImage
        {
            get
            {
                // The resource manager hands out a new image on each read; it is released after the copy.
                using (var icon = Resources.MeldanixIcon)
                {
                    return new Bitmap(icon);
                }
            }
        }

        public override List<Guid> ComponentProductCodes => new List<Guid>();

        public override List<string> RollOutKitArchiveIgnoreList => null;

        public override Guid Id => Module.Id;

        /// <summary>
        /// Same value as the only key in InstallConfigurationDictionary.
        /// </summary>
        public override Version LatestValidVersion => new Version(1, 37, 6, 1);

        public override bool LicenseActivationAllowed => false;

        public override string AssemblyName => typeof(ProductService).Assembly.GetName().Name + ".dll";

        public override bool AdministratorRightsRequired => true;

        public override string Data => "QzQ4NkJCODg1MTY0OTAzNTAzOTZBN0U4MkYwNEQ5Mjg=.89mn6cBVyGkCbbhxosgchdHOlQco5eULdno7QlUFpYqOxHL1wwHVIUUKDRwnOL7neoxrOrR1pvdyN1jm4Bw1ippps0O4hQIU4QvMNgg3doItn3E3+2Lod8roEVGl8ArD8+as4MsTISv6oGRSDYef3O4QHPOSDdXYwRbqh4NYv2QVH1Z5uZPLMnmZQT2hD4BhGJH3Et9V5sa0vuzkrVID/6OMGZ3p7XMu5mFD4ode9TOBJP71AYr68J3RqbtwBuobRLODtxReP53aYo9qyrIgB4BbnEoq+U8sID9hqg16T3k7WG5caalrKvk1FTcSPFqaEGVL64LRUn6k2gPJtOlQThLP/OXtY0Q31D7vE+rQ9N4usXYq0emGpDaB3n7q81KJaggG/Ah61QDa+WVxms/QzMOXjGxobfD9Zln+AplLw9KU8vfEAdAGQXsH7QJ+GBolQx3vLNq3hPrsd87z4MKFmiRJTLDvGloc6PAkZ+l0pRLye1UQr91p+BvBfXir8me4ohhqqxTgpH8/piNTE6LroStvdDngvkUBWWHaP3NSFKHNhxfDn7feUWqzpyXuNJx5/aZic5ZpaPy4iK1y68k0AuvNER075XqyiadYadAVHFq/K2sC7SFP+/ZU2hIoIhNMpaE6iUy4Pnq9LfxGTMTNKnG8DsCaVY24y/73+hPHwkcv4ofvOHkmSkheK55Kapn/8AXahsI2B/1EiFpSw2sQMIzU+toRcqCaNQB4tdUp0EU=";

        public override Guid UpgradeCode => Module.UpgradeCode;

        public override bool StopProcessBeforeOperation => true;

        /// <summary>
        /// Shares the folder rule with ModuleConfiguration, which looks the product up by this name
        /// outside installer mode.
        /// </summary>
        public override string GetFolderName(Version version)
        {
            return Module.Names.GetFolderName(version);
        }

        public override bool CanShowPlugins(Version productVersion)
        {
            return true;
        }

        /// <summary>
        /// The mode defaults to Installer, so callers that omit it get the full install run.
        /// </summary>
        public override void Configure(Version version, Contract.Interfaces.IModuleParameterProvider moduleParameterProvider, ConfigurationModeEnum configurationModeEnum = ConfigurationModeEnum.Installer)
        {
            try
            {
                var factory = new ModuleConfigurationFactory();
                var moduleConfiguration = factory.Create(version, factory.InstallConfigurationDictionary);

                // No configuration for this version means nothing to do, and no success message is
                // logged.
                if (moduleConfiguration == null)
                {
                    return;
                }

                moduleConfiguration.Configure(version, moduleParameterProvider, configurationModeEnum);

                // Logged once Configure returns; steps that log and swallow their own errors still
                // count as success here.
                LogExtension.ExtendedLogging($"Configuration of {Module.Names.ModuleName} was successful.");
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError(
                    $"Configuration of {Module.Names.ModuleName} failed. See error details: {exception.Message}.");
            }
        }

        /// <summary>
        /// The parameter provider is null when omitted and is passed on as is to the uninstall
        /// steps.
        /// </summary>
        public override void PrepareUninstall(Version version, Contract.Interfaces.IModuleParameterProvider moduleParameterProvider = null)
        {
            try
            {
                var factory = new ModuleConfigurationFactory();
                // The uninstall dictionary's only entry is UninstallConfiguration, keyed at 0.0.
                var moduleConfiguration = factory.Create(version, factory.UninstallConfigurationDictionary);

                if (moduleConfiguration == null)
                {
                    return;
                }

                // No mode is passed here; UninstallConfiguration does not read the mode.
                moduleConfiguration.Configure(version, moduleParameterProvider);

                LogExtension.ExtendedLogging($"Preparing uninstall of {Module.Names.ModuleName} was successful.");
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError(
                    $"Preparing uninstall of {Module.Names.ModuleName} failed. " +
                    $"See error details: {exception.Message}.");
            }
        }
    }
}
