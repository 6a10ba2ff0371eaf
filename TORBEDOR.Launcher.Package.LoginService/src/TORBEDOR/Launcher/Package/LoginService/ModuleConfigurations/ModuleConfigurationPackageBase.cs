/*
 * Shared helpers for the install and uninstall steps: finding the credential provider library for
 * the OS architecture, turning off WOW64 file redirection before the system directory is touched,
 * finding or creating the plugin folder of another product, and importing a .reg file through
 * regedit. A missing library surfaces as ModuleConfigurationException, which the calling steps
 * catch and log.
 */
using System;
using System.Diagnostics;
using System.IO;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Exceptions;
using TORBEDOR.Launcher.Logic.Base;
using TORBEDOR.Launcher.Logic.DllImport;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Package.LoginService.Definitions;
using Configuration = TORBEDOR.Launcher.Package.LoginService.Definitions.Configuration;

namespace TORBEDOR.Launcher.Package.LoginService.ModuleConfigurations
{
    public abstract class ModuleConfigurationPackageBase : ModuleConfigurationBase
    {
        protected string GetCredentialProviderDll(string credentialProviderDirectory)
        {
            // Chosen by OS bitness, not process bitness, so a 32-bit launcher on 64-bit Windows
            // still picks the x64 build; e.g. the result is
            // <dir>\x64\AM.LoginService.CredentialProvider.dll.
            var architecture = Environment.Is64BitOperatingSystem ? "x64" : "Win32";
            var credentialProviderDll =
                Path.Combine(credentialProviderDirectory, architecture, Configuration.CredentialProviderDll);

            if (File.Exists(credentialProviderDll))
            {
                return credentialProviderDll;
            }

            throw new ModuleConfigurationException($"Configuration of {Module.Names.ModuleName} failed. " +
                                                   $"AM.LoginService.CredentialProvider.dll couldn't be found in " +
                                                   $"{credentialProviderDll}.");
        }

        protected void Disable64BitRedirect()
        {
            // Only a 32-bit process on 64-bit Windows is redirected from System32 to SysWOW64, so
            // only then is redirection turned off, for the file operation that follows on this
            // thread.
            Kernel32.IsWow64Process(Process.GetCurrentProcess().Handle, out var isWow64Process);

            var oldValue = new IntPtr();

            if (isWow64Process)
            {
                Kernel32.Wow64DisableWow64FsRedirection(out oldValue);
            }
        }

        protected string GetConductorPluginDirectory(string conductorInstallationDirectory)
        {
            var pluginDirectory = Path.Combine(conductorInstallationDirectory, Configuration.Plugins);

            if (!Directory.Exists(pluginDirectory))
            {
                // Created when absent, so callers always get an existing folder, even during
                // uninstall.
                Directory.CreateDirectory(pluginDirectory);
            }

            return pluginDirectory;
        }

        protected void ImportRegistry(string registerFilePath)
        {
            var processStartInfo = new ProcessStartInfo("regedit.exe")
            {
                Verb = "runas",
                UseShellExecute = false,
                Arguments = $"/i \"{registerFilePath}\""
            };

            var process = Process.Start(processStartInfo);

            // Blocks until regedit exits; if no process object comes back there is nothing to wait
            // for.
            process?.WaitForExit();
        }
    }
}
