/*
 * Undoes an installation of the module: it stops the service, removes the credential provider
 * library from the system directory, deletes the service registration, removes the plugin folder
 * from the product found by ConductorUpgradeCode, and imports Unregister.reg. Each removal step
 * catches and logs its own exception, so one failure does not stop the later steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Package.LoginService.Definitions;
using Configuration = TORBEDOR.Launcher.Package.LoginService.Definitions.Configuration;

namespace TORBEDOR.Launcher.Package.LoginService.ModuleConfigurations.V0
{
    public class UninstallConfiguration : ModuleConfigurationPackageBase
    {
        public override string ModuleName => Module.Names.ModuleName;

        public override void Configure(Version version, Contract.Interfaces.IModuleParameterProvider moduleParameterProvider,
            ConfigurationModeEnum configurationModeEnum)
        {
            // Stopped first so the service no longer runs when its registration and files are
            // removed.
            StopService(Configuration.ServiceName);

            // Not guarded here: if this lookup throws, no removal step runs and the error goes to
            // the caller.
            var productInstallationDirectory = GetProductInstallationDirectory(moduleParameterProvider, Module.UpgradeCode);

            RemoveDllFromSystemDirectory();
            RemoveService();
            RemovePluginFromConductor(moduleParameterProvider);
            UnregisterProduct(productInstallationDirectory);
        }

        protected string GetUnregisterFilePath(string credentialProviderDirectory)
        {
            var unregisterFilePath = Path.Combine(credentialProviderDirectory, Configuration.UnregisterReg);

            if (File.Exists(unregisterFilePath))
            {
                return unregisterFilePath;
            }

            throw new Contract.Exceptions.ModuleConfigurationException($"Configuration of {Module.Names.ModuleName} failed. " +
                                                                       $"Register.reg file not found in {unregisterFilePath}.");
        }

        protected void UnregisterProduct(string productInstallationDirectory)
        {
            try
            {
                var credentialProviderDirectory = Path.Combine(productInstallationDirectory, Configuration.CredentialProvider);
                // A missing Unregister.reg throws here and ends in the log below, so no registry
                // import happens.
                var unregisterFilePath = GetUnregisterFilePath(credentialProviderDirectory);

                ImportRegistry(unregisterFilePath);
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Unregister product couldn't be processed. Exception details: {exception.Message}.");
            }
        }

        protected void RemoveService()
        {
            try
            {
                // Runs sc delete with the service name in quotes, since the name contains spaces,
                // and waits for it; the exit code is not checked.
                var process = Process.Start("cmd.exe", $@"/c sc delete {'"'}{Module.Names.Service}{'"'}");
                process?.WaitForExit();
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Remove service couldn't be processed. Exception details: {exception.Message}.");
            }
        }

        protected void RemoveDllFromSystemDirectory()
        {
            try
            {
                var destinationCredentialProviderDll = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.System), Configuration.CredentialProviderDll);
                // Redirection is turned off just before the delete so a 32-bit process reaches the
                // native system directory rather than SysWOW64.
                Disable64BitRedirect();
                File.Delete(destinationCredentialProviderDll);
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Couldn't delete AM.LoginService.CredentialProvider.dll. " +
                                           $"Exception details: {exception.Message}.");
            }
        }

        protected void RemovePluginFromConductor(Contract.Interfaces.IModuleParameterProvider moduleParameterProvider)
        {
            try
            {
                var conductorInstallationDirectory = GetProductInstallationDirectory(moduleParameterProvider, Configuration.ConductorUpgradeCode);

                // Without that product there is no plugin to remove, so the step ends quietly.
                if (!Directory.Exists(conductorInstallationDirectory))
                {
                    return;
                }

                var conductorPluginDirectory = GetConductorPluginDirectory(conductorInstallationDirectory);
                var destinationDirectory = Path.Combine(conductorPluginDirectory, Configuration.ConductorEnterprisePluginFolderName);

                // Recursive delete of Plugins\Am.Conductor.Plugin.LoginService; a missing folder
                // throws and is only logged.
                Directory.Delete(destinationDirectory, true);
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Couldn't remove Plugin directory. Exception details: {exception.Message}.");
            }
        }

        protected void StopService(string serviceName)
        {
            try
            {
                // Up to three stop requests one second apart, leaving early once the service no
                // longer runs; after the third try removal goes on whether or not it stopped.
                for (var i = 0; i < 3; i++)
                {
                    WindowsService.StopService(serviceName);
                    Thread.Sleep(1000);

                    if (!WindowsService.IsRunning(serviceName))
                    {
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                Logging.LogHelper.LogError($"Stopping Login Service the first time caused an exception. " +
                                           $"Exception details: {exception.Message}.");
            }
        }
    }
}
