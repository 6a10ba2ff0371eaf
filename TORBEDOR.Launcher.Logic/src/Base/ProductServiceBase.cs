/*
 * Base class for launcher product modules. Subclasses supply identity and packaging through
 * abstract properties, and this class runs the shared lifecycle on them. Installation is detected
 * by UpgradeCode via InstallStatusService and compared with the product object's newest release to
 * give an InstallationStatus. DownloadFiles picks a release's files by type, fetches each into a
 * temp folder per product and version, and checks its MD5 hash. The resulting FileInfo list is
 * what InstallProductAsync and UpdateProductAsync hand to MsiUtil. Install and uninstall report
 * through the optional ProgressStatus callback and end by re-reading the status; activation and
 * deactivation use a license service with the configured proxy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Enums;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Exceptions;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.Launcher.Util.InstallationStatus;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.Logging;

using File = TORBEDOR.License.Api.Data.File;

namespace TORBEDOR.Launcher.Logic.Base
{
    public abstract class ProductServiceBase : ILauncherModule, IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// Defaults to false; the shown operations never read it.
        /// </summary>
        public virtual bool StopProcessBeforeOperation { get; set; } = false;

        public abstract ModuleTypeEnum ModuleType { get; }

        public abstract string DistributionPackage { get; }

        public abstract bool EnvironmentRequired { get; }

        public abstract string ExecutableFileName { get; }

        public abstract Guid Id { get; }

        public abstract string Data { get; }

        public abstract Bitmap ProductImage { get; }

        public abstract List<Guid> ComponentProductCodes { get; }

        public abstract List<string> RollOutKitArchiveIgnoreList { get; }

        public abstract Version LatestValidVersion { get; }

        public abstract bool LicenseActivationAllowed { get; }

        public abstract string AssemblyName { get; }

        public abstract bool AdministratorRightsRequired { get; }

        /// <summary>
        /// Key used for every installed-state lookup here: status, start, running check and
        /// uninstall.
        /// </summary>
        public abstract Guid UpgradeCode { get; }

        /// <summary>
        /// The component services composed by MEF beside the modules; the ones whose product code
        /// is in ComponentProductCodes are configured together with the product.
        /// </summary>
        [ImportMany(typeof(IComponentService))]
        public IEnumerable<IComponentService> ComponentServices { get; set; } = new List<IComponentService>();

        public abstract bool CanShowPlugins(Version productVersion);

        public abstract string GetFolderName(Version version);

        /// <summary>
        /// The finalizer passes false, so ProductImage is released only through an explicit Dispose
        /// call.
        /// </summary>
        ~ProductServiceBase()
        {
            Dispose(false);
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls no-ops. Because ProductImage is abstract,
        /// whatever bitmap the getter returns at that moment is the one disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                ProductImage?.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// Only imported component services whose ProductCode appears in ComponentProductCodes are
        /// configured, each with the same version, provider and mode. A null code list configures
        /// none of them.
        /// </summary>
        public virtual void Configure(Version version, IModuleParameterProvider moduleParameterProvider, ConfigurationModeEnum configurationModeEnum = ConfigurationModeEnum.Standard)
        {
            foreach (var componentService in ComponentServices.Where(x => ComponentProductCodes != null && ComponentProductCodes.Contains(x.ProductCode)))
            {
                componentService.Configure(version, moduleParameterProvider, configurationModeEnum);
            }
        }

        public virtual InstallationStatus GetInstallationStatus(IProductObject product)
        {
            var installed = new InstallationStatus { Product = product };
            var installStatusService = new InstallStatusService();

            // The out value is discarded; only the yes/no answer decides the NotInstalled path.
            if (!installStatusService.IsInstalled(UpgradeCode, out _))
            {
                installed.Status = InstallationStatusEnum.NotInstalled;

                return installed;
            }

            var installedVersion = installStatusService.GetInstalledProductVersion(UpgradeCode);
            // A product reported as installed but with no readable version is treated as not
            // installed, with an empty Release as its version.
            if (installedVersion == null)
            {
                return new InstallationStatus { Product = product, Status = InstallationStatusEnum.NotInstalled, InstalledVersion = new Release() };
            }

            // Version.Parse throws if the stored version string is not a valid version.
            var currentVersion = Version.Parse(installedVersion.VersionString);
            // Ordering by Version picks the newest release regardless of channel; with no releases
            // the result is null, and the product then counts as up to date.
            var latestVersion = product.Releases.OrderByDescending(x => x.Version).FirstOrDefault()?.Version;

            installed.Status = (latestVersion != null) ? GetInstallationStatus(currentVersion, latestVersion) : InstallationStatusEnum.LatestVersionInstalled;

            // Sets the installed version only if it was not already set, using the parsed current
            // version.
            if (installed.InstalledVersion == null)
            {
                installed.InstalledVersion = new Release { Version = currentVersion };
            }

            return installed;
        }

        public virtual IEnumerable<Product> GetProducts(IEnumerable<Product> licenseProducts)
        {
            // Keeps only license products whose distribution package matches this module's,
            // materialised into a list.
            return licenseProducts.Where(x => x.DistributionPackage == DistributionPackage).ToList();
        }

        /// <summary>
        /// Runs on the thread pool. Each file gets its own MsiUtil, and the MSI ProductName
        /// property chooses the subfolder under installationPath. The cancellation token is checked
        /// only after the loop: a cancelled run returns null instead of a status.
        /// </summary>
        public virtual async Task<InstallationStatus> InstallProductAsync(IProductObject product, List<FileInfo> files, string installationPath, ProgressStatus progressStatus = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await Task.Run(() =>
            {
                foreach (var productReleaseFile in files)
                {
                    var msiUtil = new MsiUtil(productReleaseFile.FullName, true, (value) => { progressStatus?.Invoke(Definitions.Status.Installing, value); });
                    msiUtil.ErrorMessageDelegate = (message, highlighted) =>
                    {
                        message.ExtendedLogging();
                    };

                    var productName = msiUtil.GetProperty("ProductName");
                    var productInstallDirectoryName = GetInstallationDirectoryName(productName);
                    var installPath = Path.Combine(installationPath, productInstallDirectoryName);

                    // The comparison is case-sensitive, so a file ending in ".MSI" is opened for
                    // its properties but not installed.
                    if (productReleaseFile.Extension.Equals(".msi"))
                    {
                        try
                        {
                            msiUtil.InstallMsi(installPath);
                            progressStatus?.Invoke(Definitions.Status.FileFinished, 255);
                        }
                        catch (Exception ex)
                        {
                            // A failed install is reported through the callback with value 0 and
                            // the loop moves on to the next file, so one bad package does not stop
                            // the rest.
                            progressStatus?.Invoke($"Error: {ex.Message}", 0);
                        }
                    }
                }

                return !cancellationToken.IsCancellationRequested ? GetInstallationStatus(product) : null;
            }, cancellationToken);
        }

        /// <summary>
        /// Looks up the installed release by UpgradeCode and launches ExecutableFileName from its
        /// install location. Both "not installed" and "executable could not be started" log the
        /// same error and return null.
        /// </summary>
        public virtual Process StartProduct(IProductObject product)
        {
            var productVersion = new InstallStatusService().GetInstalledProductVersion(UpgradeCode);
            if (productVersion != null)
            {
                var process = new ProcessUtil().StartProcessIfFileExists(productVersion.InstallLocation, ExecutableFileName);
                if (process != null)
                {
                    return process;
                }
                LogHelper.LogError(Definitions.Logs.Error.ProductIsNotInstalled);
                return null;
            }

            LogHelper.LogError(Definitions.Logs.Error.ProductIsNotInstalled);
            return null;
        }

        /// <summary>
        /// The default does nothing; overrides run synchronously before the uninstall task starts.
        /// </summary>
        public virtual void PrepareUninstall(Version version, IModuleParameterProvider moduleParameterProvider = null)
        {
            //no preparation is required for uninstall
        }

        public virtual async Task<InstallationStatus> UninstallProductAsync(IProductObject product, Version version, ProgressStatus progressStatus = null, CancellationToken cancellationToken = default(CancellationToken), IModuleParameterProvider moduleParameterProvider = null)
        {
            PrepareUninstall(version, moduleParameterProvider);
            return await Task.Run(() =>
            {
                // Uninstalls from the installed release's LocalPackage. When nothing is installed,
                // no uninstall is attempted and only the status is returned.
                var release = new InstallStatusService().GetInstalledProductVersion(UpgradeCode);
                if (release != null)
                {
                    try
                    {
                        var msiUtil = new MsiUtil(release.LocalPackage, false, (value) => { progressStatus?.Invoke(Definitions.Status.Uninstalling, value); });
                        msiUtil.UninstallMsi();
                    }
                    catch (Exception ex)
                    {
                        // Failures are reported through the callback rather than thrown, and the
                        // status is still re-read afterwards.
                        progressStatus?.Invoke($"Error: {ex.Message}", 0);
                    }
                }
                return GetInstallationStatus(product);
            }, cancellationToken);
        }

        public virtual async Task<InstallationStatus> UpdateProductAsync(IProductObject product, List<FileInfo> files, string installationPath, ProgressStatus progressStatus = null, CancellationToken cancellationToken = default)
        {
            // Update is a full install of the given files. Task.Run unwraps the inner task, so the
            // caller receives the install's status, or null after cancellation.
            return await Task.Run(() => InstallProductAsync(product, files, installationPath, progressStatus, cancellationToken), cancellationToken);
        }

        public bool IsProductRunning(IProductObject product)
        {
            // True only when the product is installed and a process with the executable's name is
            // running; a blank executable name gives false.
            return new InstallStatusService().GetInstalledProductVersion(UpgradeCode) != null && IsProcessRunning(ExecutableFileName);
        }

        /// <summary>
        /// Files are handled one at a time. A null from DownloadFile makes the whole method return
        /// null and discards files already collected; a release that cannot be resolved throws. The
        /// returned list holds only files whose MD5 hash matched.
        /// </summary>
        public async Task<List<FileInfo>> DownloadFiles(IProductObject productObject, Version version, ProgressStatus progressStatus, ProductDownloadFileTypeEnum productDownloadFileType, string downloadSubDirectory, CancellationToken cancellationToken)
        {
            return await Task.Run(() =>
            {
                var productFiles = new List<FileInfo>();
                var downloadUrls = GetDownloads(productObject, version, productDownloadFileType);
                if (downloadUrls == null)
                {
                    throw new LauncherServiceException(Definitions.Logs.Error.InvalidRelease);
                }

                var fileVerifier = new FileCheckSumValidation();
                foreach (var downloadUrl in downloadUrls)
                {
                    var productFile = DownloadFile(productObject, downloadUrl, progressStatus, version, downloadSubDirectory, cancellationToken);

                    if (productFile == null)
                    {
                        return null;
                    }

                    if (fileVerifier.CheckMd5Hash(productFile.FullName, downloadUrl.Md5Hash))
                    {
                        progressStatus.Invoke(Definitions.Status.Valid, 255);
                        productFiles.Add(productFile);
                        continue;
                    }

                    //retry restart download (the invalid file is deleted, else the download would take it again)
                    progressStatus.Invoke(Definitions.Status.Restarting, 0);
                    productFile.Delete();
                    // There is exactly one retry per file; a second hash mismatch logs an error
                    // and throws LauncherServiceException, abandoning the remaining files.
                    productFile = DownloadFile(productObject, downloadUrl, progressStatus, version, downloadSubDirectory, cancellationToken);

                    if (productFile == null)
                    {
                        return null;
                    }

                    if (fileVerifier.CheckMd5Hash(productFile.FullName, downloadUrl.Md5Hash))
                    {
                        progressStatus.Invoke(Definitions.Status.Valid, 255);
                        productFiles.Add(productFile);
                        continue;
                    }

                    LogHelper.LogError(Definitions.Logs.Error.DownloadedFileIsInvalid);
                    throw new LauncherServiceException(Definitions.Logs.Error.DownloadedFileIsInvalid);
                }
                return productFiles;
            }, cancellationToken);
        }

        /// <summary>
        /// Skipped entirely when the module disallows activation. With a configured proxy, stored
        /// credentials are used, falling back to default credentials when none are stored. Any
        /// failure is only logged, so callers cannot tell from here whether activation succeeded.
        /// </summary>
        public void Activate(ILicenseService licenseService)
        {
            if (!LicenseActivationAllowed)
            {
                return;
            }

            try
            {
                var proxyHelper = new ProxyHelper();
                var webProxy = proxyHelper.GetWebProxyIfConfigured();

                if (webProxy != null)
                {
                    webProxy.UseDefaultCredentials = false;
                    webProxy.Credentials = proxyHelper.GetProxyCredentialsFromSettings();

                    if (webProxy.Credentials == null)
                    {
                        webProxy.UseDefaultCredentials = true;
                    }
                }

                licenseService.ActivateProduct(DistributionPackage, Id, Data, webProxy);
            }
            catch (Exception exception)
            {
                exception.ToString().ExtendedLogging();
            }
        }

        /// <summary>
        /// Mirrors Activate, including the proxy setup and the log-only error handling, but the
        /// license service is not given the distribution package.
        /// </summary>
        public void Deactivate(ILicenseService licenseService)
        {
            if (!LicenseActivationAllowed)
            {
                return;
            }

            try
            {
                var proxyHelper = new ProxyHelper();
                var webProxy = proxyHelper.GetWebProxyIfConfigured();

                if (webProxy != null)
                {
                    webProxy.UseDefaultCredentials = false;
                    webProxy.Credentials = proxyHelper.GetProxyCredentialsFromSettings();

                    if (webProxy.Credentials == null)
                    {
                        webProxy.UseDefaultCredentials = true;
                    }
                }

                licenseService.DeactivateProduct(Id, Data, webProxy);
            }
            catch (Exception exception)
            {
                exception.ToString().ExtendedLogging();
            }
        }

        private bool IsProcessRunning(string executableFilename)
        {
            var processUtil = new ProcessUtil();
            return executableFilename != null && !String.IsNullOrWhiteSpace(executableFilename) && processUtil.IsProcessRunning(executableFilename);
        }

        /// <summary>
        /// A null version selects the newest release by Version across all channels; otherwise the
        /// release must match the version exactly, or null is returned after logging. Files are
        /// split by whether the name contains "zip" in any case. For example, "Setup.ZIP" is picked
        /// only for the zip type, while msi and any other type take the rest. The Select is lazy
        /// and is evaluated as DownloadFiles iterates it.
        /// </summary>
        private IEnumerable<Download> GetDownloads(IProductObject productObject, Version version, ProductDownloadFileTypeEnum productDownloadFileType)
        {
            var requiredRelease = productObject.Releases.OrderByDescending(x => x.Version).FirstOrDefault();

            if (version != null)
            {
                requiredRelease = productObject.Releases.FirstOrDefault(x => x.Version == version);
            }

            if (requiredRelease == null)
            {
                LogHelper.LogError(Definitions.Logs.Error.InvalidRelease);
                return null;
            }

            var downloadUris = new List<File>();

            switch (productDownloadFileType)
            {
                case ProductDownloadFileTypeEnum.msi:
                    downloadUris = requiredRelease.DownloadUris.Where(x => !x.Name.ToLower().Contains(ProductDownloadFileTypeEnum.zip.ToString().ToLower())).ToList();
                    break;
                case ProductDownloadFileTypeEnum.zip:
                    downloadUris = requiredRelease.DownloadUris.Where(x => x.Name.ToLower().Contains(ProductDownloadFileTypeEnum.zip.ToString().ToLower())).ToList();
                    break;
                default:
                    downloadUris = requiredRelease.DownloadUris.Where(x => !x.Name.ToLower().Contains(ProductDownloadFileTypeEnum.zip.ToString().ToLower())).ToList();
                    break;
            }

            return downloadUris.Select(x => new Download()
            {
                Url = x.DownloadUrl(),
                Md5Hash = x.CheckSum,
                Name = x.Name
            });
        }

        private FileInfo DownloadFile(IProductObject productObject, Download downloadUrl, ProgressStatus progressStatus, Version version, string downloadSubDirectory, CancellationToken cancellationToken)
        {
            // The folder version is the given version, or else the newest release on the Active
            // channel; if there is none, the version part of the folder name is empty.
            var requiredVersion = version ?? productObject.Releases.OrderByDescending(x => x.Version).FirstOrDefault(x => x.Channel == ReleaseStateEnum.Active)?.Version;
            var proxyHelper = new ProxyHelper();
            var webProxy = proxyHelper.GetWebProxyIfConfigured();

            if (webProxy != null)
            {
                webProxy.UseDefaultCredentials = false;
                webProxy.Credentials = proxyHelper.GetProxyCredentialsFromSettings();

                if (webProxy.Credentials == null)
                {
                    webProxy.UseDefaultCredentials = true;
                }
            }

            var downloadUtil = new DownloadUtil(TempFiles.GetTempReleaseFolder(downloadSubDirectory, productObject.Name, $"{productObject.Name}_{requiredVersion}"), webProxy);

            try
            {
                // A file whose name already exists in the temp folder is returned as-is, without
                // downloading, so a cached file is reused across calls. Only DownloadException is
                // translated into LauncherServiceException after logging.
                return !downloadUtil.FileExists(downloadUrl.Name) ? downloadUtil.DownloadFile(downloadUrl.Url, downloadUrl.Name, (value) => { progressStatus?.Invoke(Definitions.Status.Downloading, value); }, cancellationToken) : downloadUtil.GetExistingFileInfo(downloadUrl.Name);
            }
            catch (DownloadException exception)
            {
                LogHelper.LogError(exception.Message);
                throw new LauncherServiceException(exception.Message);
            }
        }

        /// <summary>
        /// An installed version equal to or newer than the latest release counts as up to date.
        /// Example: installed 2.1.0 against latest 2.2.0 gives InstalledButUpdateRecommended, and
        /// 2.2.0 or 2.3.0 gives LatestVersionInstalled.
        /// </summary>
        private InstallationStatusEnum GetInstallationStatus(Version currentVersion, Version latestVersion)
        {
            if (currentVersion.CompareTo(latestVersion) > 0)
            {
                return InstallationStatusEnum.LatestVersionInstalled;
            }

            if (currentVersion.CompareTo(latestVersion) >= 0)
            {
                return InstallationStatusEnum.LatestVersionInstalled;
            }

            return InstallationStatusEnum.InstalledButUpdateRecommended;
        }

        private string GetInstallationDirectoryName(string productName)
        {
            // Any product name containing "Activities" (case-sensitive) shares the single folder
            // "Activities"; other names go through RemoveVersion.
            if (productName.Contains("Activities"))
            {
                return "Activities";
            }
            return productName.RemoveVersion();
        }
    }
}
