/*
 * Configures the module for the versions ModuleConfigurationFactory maps to it: the license key
 * and database connection string are written into the service's configuration file in every mode.
 * In installer mode it then copies the plugin into the product found by ConductorUpgradeCode,
 * places the credential provider library in the system directory, imports Register.reg, and
 * installs and starts the service. Each step catches and logs its own exception, so a failed step
 * leaves the later ones to run.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Package.LoginService.Definitions;
using Configuration = TORBEDOR.Launcher.Package.LoginService.Definitions.Configuration;

namespace TORBEDOR.Launcher.Package.LoginService.ModuleConfigurations.V1_37
{
    public class ModuleConfiguration : ModuleConfigurationPackageBase
    {
        public override string ModuleName => Module.Names.ModuleName;

        public override void Configure(Version version, Contract.Interfaces.IModuleParameterProvider moduleParameterProvider,
            ConfigurationModeEnum configurationModeEnum)
        {
            // Install looks the product folder up by upgrade code; any other mode uses the
            // folder name of the version, the folder the archive kit unpacks the release into.
            var productIdentifier = configurationModeEnum == ConfigurationModeEnum.Installer
                ? (object)Module.UpgradeCode
                : Module.Names.GetFolderName(version);

            // The identifier is either an upgrade code or a folder name and the inherited lookup
            // takes both; an exception here is not caught in this method.
            var productInstallationDirectory = GetProductInstallationDirectory(moduleParameterProvider, productIdentifier);
            // The executable sits at Service\AM.LoginService.Host.exe under the product directory,
            // and this path is also what the configuration file is opened by.
            var executableFilePath = GetExecutableFilePath(moduleParameterProvider, productInstallationDirectory, Path.Combine(
                Configuration.Service, Module.Names.ExecutableFileName));

            var licenseKey = GetLicenseKey(moduleParameterProvider);
            
            // Runs in every mode, so a non-installer run still gets the license key and connection
            // string written.
            UpdateConfigurationFile(executableFilePath, moduleParameterProvider, licenseKey);

            // Other modes stop here, before the steps that touch the system directory, the
            // registry and the service registration.
            if (configurationModeEnum != ConfigurationModeEnum.Installer)
            {
                return;
            }

            // StartService runs last, after the plugin, library and registry entries are in place.
            CopyPluginToConductor(productInstallationDirectory, moduleParameterProvider);
            CopyDllToSystemDirectory(productInstallationDirectory);
            RegisterProduct(productInstallationDirectory);
            StartService(executableFilePath, Configuration.ServiceName);
        }

        protected void UpdateConfigurationFile(string executableFilePath, Contract.Interfaces.IModuleParameterProvider moduleParameterProvider,
            string licenseKey)
        {
            try
            {
                // The key is passed both on its own and as the licenseKey entry of this dictionary
                // to SetAppSettings.
                var parameters = new Dictionary<string, string>
                {
                    {"licenseKey", licenseKey}
                };
                // Reads the connection string named LoginServiceDB; a failure here skips both
                // writes below, since they share one try block.
                var connectionStringSettings = GetConnectionStringSettings(executableFilePath, moduleParameterProvider, Configuration.ConnectionStringName);
                var productConfigurationService = new ProductConfigurationService(executableFilePath);

                SetAppSettings(licenseKey, productConfigurationService, parameters);
                SetConnectionString(connectionStringSettings, productConfigurationService);
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Couldn't update configuration file. Exception details: {exception.Message}.");
            }
        }

        protected void CopyPluginToConductor(string productInstallationDirectory, Contract.Interfaces.IModuleParameterProvider moduleParameterProvider)
        {
            try
            {
                var conductorInstallationDirectory = GetProductInstallationDirectory(moduleParameterProvider, Configuration.ConductorUpgradeCode);

                // Without that product there is nowhere to put the plugin, so the step ends
                // quietly.
                if (!Directory.Exists(conductorInstallationDirectory))
                {
                    return;
                }

                var conductorPluginDirectory = GetConductorPluginDirectory(conductorInstallationDirectory);
                // The source is Conductor Enterprise Plugin\Plugins inside this product's
                // directory; its content goes into the other product's Plugins folder, where
                // uninstall later deletes the Am.Conductor.Plugin.LoginService subfolder.
                var sourceDirectory = Path.Combine(productInstallationDirectory, Configuration.ConductorEnterprisePluginFolder);

                SystemUtilities.CopyAll(sourceDirectory, conductorPluginDirectory, true);
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Couldn't copy Plugin directory. Exception details: {exception.Message}.");
            }
        }

        protected void CopyDllToSystemDirectory(string productInstallationDirectory)
        {
            try
            {
                // Picks the x64 or Win32 build under CredentialProvider and throws, caught below,
                // if that file is missing.
                var credentialProviderDll = GetCredentialProviderDll(
                    Path.Combine(productInstallationDirectory, Configuration.CredentialProvider));
                var destinationCredentialProviderDll = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.System), Configuration.CredentialProviderDll);
                Disable64BitRedirect();
                // Overwrites any earlier copy; redirection was turned off just before so a 32-bit
                // process writes to the native System32.
                File.Copy(credentialProviderDll, destinationCredentialProviderDll, true);
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Couldn't copy AM.LoginService.CredentialProvider.dll. " +
                                           $"Exception details: {exception.Message}.");
            }
        }

        protected string GetRegisterFilePath(string credentialProviderDirectory)
        {
            var registerFilePath = Path.Combine(credentialProviderDirectory, Configuration.RegisterReg);

            if (File.Exists(registerFilePath))
            {
                return registerFilePath;
            }

            throw new ModuleConfigurationException($"Configuration of {Module.Names.ModuleName} failed. " +
                                                   $"Register.reg file not found in {registerFilePath}.");
        }

        protected void RegisterProduct(string productInstallationDirectory)
        {
            try
            {
                var credentialProviderDirectory = Path.Combine(productInstallationDirectory, Configuration.CredentialProvider);
                // A missing Register.reg throws and is logged below, so the import is skipped.
                var registerFilePath = GetRegisterFilePath(credentialProviderDirectory);

                ImportRegistry(registerFilePath);
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Register product couldn't be processed. Exception details: {exception.Message}.");
            }
        }

        protected void StartService(string executableFilePath, string serviceName)
        {
            try
            {
                // The executable is run with install and its process object released at once
                // without waiting, so the loop below polls for the registration.
                Process.Start(executableFilePath, "install")?.Dispose();

                // Three checks one second apart: the service is started on the first check that
                // finds it installed; if none does within about three seconds, the method returns
                // without starting it or logging.
                for (var i = 0; i < 3; i++)
                {
                    Thread.Sleep(1000);

                    if (WindowsService.IsInstalled(serviceName))
                    {
                        WindowsService.StartService(serviceName);
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Starting Login Service the first time caused an exception. " +
                                           $"Exception details: {exception.Message}.");
            }
        }
    }
}
