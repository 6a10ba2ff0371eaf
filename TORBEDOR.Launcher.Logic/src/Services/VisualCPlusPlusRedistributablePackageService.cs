/*
 * Checks for and installs the Visual C++ 2010 redistributable in a required version. Installed
 * versions are read from registry entries whose display name matches a pattern with the
 * architecture filled in; on a 64-bit system both x86 and x64 must be present, on a 32-bit system
 * only x86. Installing first downloads every needed installer into the user temp folder, from
 * addresses resolved against the update repository. It then runs each installer hidden through a
 * command console and polls the registry until the version appears, the installer exits or the
 * wait runs out.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Enums;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Util.Registry;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Logic.Services
{
    /// <summary>
    /// This class handles special requests to the Visual C++ Redistributable Package.
    /// </summary>
    public class VisualCPlusPlusRedistributablePackageService : IVisualCPlusPlusRedistributablePackageService
    {
        private readonly Version _requiredVersion;
        private readonly Uri _downloadSourceUri;
        private readonly string _downloadPath;
        private readonly string _downloadPathX64;
        private readonly string _downloadPathX86;
        /// <summary>
        /// The placeholder takes the architecture name; for x64 it becomes "(Microsoft
        /// Visual).*(2010).*(x64).(Redistributable).*", where the dot before Redistributable
        /// matches any single character.
        /// </summary>
        private readonly string _regexPatternFormat = "(Microsoft Visual).*(2010).*({0}).(Redistributable).*";

        public VisualCPlusPlusRedistributablePackageService(IUpdateDataService updateDataService, Version requiredVersion)
        {
            _requiredVersion = requiredVersion;

            // Only the repository URL is taken; the update service itself is not kept.
            _downloadSourceUri = updateDataService.RepositoryUrl;
            // GetTempPath ends with a separator, so the file names below are appended as plain
            // text.
            _downloadPath = Path.GetTempPath();
            _downloadPathX64 = _downloadPath + Definitions.Files.Names.VcRedistX64;
            _downloadPathX86 = _downloadPath + Definitions.Files.Names.VcRedistX86;
        }

        /// <summary>
        /// Indicates if the VcRedist is installed in the required version.
        /// </summary>
        /// <returns>Returns a bool value.</returns>
        public bool IsVcRedistInstalled()
        {
            var isX86ProductVersionInstalled = IsRequiredProductVersionInstalled(OperatingArchitectureEnum.x86, _requiredVersion);
            if (!Environment.Is64BitOperatingSystem)
            {
                return isX86ProductVersionInstalled;
            }

            var isX64ProductVersionInstalled = IsRequiredProductVersionInstalled(OperatingArchitectureEnum.x64, _requiredVersion);
            // On a 64-bit system both architectures are required, so a missing x64 package gives
            // false even when x86 is present.
            return isX86ProductVersionInstalled && isX64ProductVersionInstalled;
        }

        /// <summary>
        /// Downloads the Visual C++ Redistributable Package from an online repository and installs it.
        /// </summary>
        public void DownloadAndInstallVcRedistributablePackage()
        {
            // Nothing is installed unless every needed download succeeded.
            if (!DownloadVcRedistributable())
            {
                return;
            }

            if (Environment.Is64BitOperatingSystem)
            {
                // x64 is installed before x86; a failure in one is logged and does not stop the
                // other.
                InstallVcRedistributable(OperatingArchitectureEnum.x64, _downloadPathX64, _requiredVersion);
            }

            InstallVcRedistributable(OperatingArchitectureEnum.x86, _downloadPathX86, _requiredVersion);
        }

        /// <summary>
        /// Indicates if the product is installed in the required version.
        /// </summary>
        /// <param name="operatingSystemArchitecture">x64 or x86</param>
        /// <param name="requiredVersion">The required version.</param>
        /// <returns>Returns a bool value.</returns>
        private bool IsRequiredProductVersionInstalled(OperatingArchitectureEnum operatingSystemArchitecture, Version requiredVersion)
        {
            var displayNameRegex = string.Format(_regexPatternFormat, operatingSystemArchitecture.ToString());
            var registryKey = new MicrosoftProductRegistryKey(displayNameRegex);
            return registryKey.IsProductVersionInstalled(requiredVersion);
        }

        /// <summary>
        /// Downloads the Visual C++ Redistributable Package from an online repository.
        /// </summary>
        /// <returns>True when the installers were downloaded.</returns>
        private bool DownloadVcRedistributable()
        {
            try
            {
                CreateDownloadDirectory();

                using var client = new WebClient();
                SetProxy(client);

                LogExtension.ExtendedLogging("Download vcRedist");
                if (Environment.Is64BitOperatingSystem)
                {
                    // The address from DevelopmentConfiguration.GetUrl is resolved against the
                    // repository URL, so a relative value lands under the repository and an
                    // absolute one replaces it.
                    client.DownloadFile(new Uri(_downloadSourceUri, DevelopmentConfiguration.GetUrl(x => x.VcRedistX64Url, Definitions.Urls.VcRedistX64)), _downloadPathX64);
                }
                client.DownloadFile(new Uri(_downloadSourceUri, DevelopmentConfiguration.GetUrl(x => x.VcRedistX86Url, Definitions.Urls.VcRedistX86)), _downloadPathX86);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure gives false after it is logged; files downloaded before the failure
                // are left in place.
                LogHelper.LogError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Installs the Visual C++ Redistributable Package in the required version.
        /// </summary>
        /// <param name="operatingSystemArchitecture">x64 or x86</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="requiredVersion">The required version.</param>
        private void InstallVcRedistributable(OperatingArchitectureEnum operatingSystemArchitecture, string filePath, Version requiredVersion)
        {
            try
            {
                LogExtension.ExtendedLogging($"Install vcRedist{operatingSystemArchitecture}");

                var process = GetProcess(filePath);
                process.Start();

                var versionInstalled = false;
                // An installer that keeps running past 15 seconds is checked about 15 times, once
                // per second, before the loop gives up; the process is not stopped.
                var end = DateTime.Now.AddSeconds(15);
                while (!process.HasExited && !versionInstalled && DateTime.Now < end)
                {
                    versionInstalled = IsRequiredProductVersionInstalled(operatingSystemArchitecture, requiredVersion);
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }

                // The final check covers an installer that exited between two polls or before the
                // first one.
                if (versionInstalled || IsRequiredProductVersionInstalled(operatingSystemArchitecture, requiredVersion))
                {
                    return;
                }

                // The method returns nothing, so the outcome shows only in the log or through
                // IsVcRedistInstalled.
                LogHelper.LogWarning(string.Format(Definitions.Logs.Warn.VcRedistNotInstalled, operatingSystemArchitecture));
            }
            catch (Exception ex)
            {
                // Errors while starting the process are logged and swallowed.
                LogHelper.LogError(ex.Message);
            }
        }

        #region Helper functions

        /// <summary>
        /// Creates download directory
        /// </summary>
        private void CreateDownloadDirectory()
        {
            if (Directory.Exists(_downloadPath))
            {
                return;
            }

            Directory.CreateDirectory(_downloadPath);
        }

        /// <summary>
        /// Sets the proxy.
        /// </summary>
        private void SetProxy(WebClient client)
        {
            var proxyHelper = new ProxyHelper();
            var proxy = proxyHelper.GetWebProxyIfConfigured();
            if (proxy == null)
            {
                return;
            }

            // Credentials from the settings are preferred; when none are stored, the current
            // user's default credentials are sent instead.
            proxy.UseDefaultCredentials = false;
            proxy.Credentials = proxyHelper.GetProxyCredentialsFromSettings();

            if (proxy.Credentials == null)
            {
                proxy.UseDefaultCredentials = true;
            }

            client.Proxy = proxy;

            LogExtension.ExtendedLogging("Set proxy for vcRedist download");
        }

        /// <summary>
        /// Gets the visual c++ redistributable installation process.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private Process GetProcess(string filePath)
        {
            // The argument string itself begins with "cmd /c" and runs the quoted installer path
            // with its switches; the quotes keep a path that contains spaces intact.
            var parameters = $"cmd /c \"{filePath}\" /user:Administrator /q /norestart";

            return new Process
            {
                StartInfo =
                {
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = Definitions.Files.Names.CommandConsole,
                    Arguments = parameters
                }
            };
        }

        #endregion
    }
}
