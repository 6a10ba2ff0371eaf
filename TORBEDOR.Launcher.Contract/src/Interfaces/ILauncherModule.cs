using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Interfaces;

namespace TORBEDOR.Launcher.Contract.Interfaces
{
    /// <summary>
    ///   <para>Die ILauncherModule-Schnittstelle.</para>
    ///   <para>The ILauncherModule interface.</para>
    /// </summary>
    public interface ILauncherModule
    {
        #region Properties

        /// <summary>
        ///   <para>Gets the product image.</para>
        /// </summary>
        /// <value>
        ///   <para>Bild des Produkts</para>
        /// </value>
        Bitmap ProductImage { get; }

        /// <summary>
        ///   <para>Gets the type of the module.</para>
        /// </summary>
        /// <value>
        ///   <para>Der Moduletyp.</para>
        /// </value>
        ModuleTypeEnum ModuleType { get; }

        /// <summary>
        /// Gets the distribution package.
        /// </summary>
        /// <value>
        ///   <para>Das Distributionspaket.</para>
        /// </value>
        string DistributionPackage { get; }

        /// <summary>
        ///   <para>
        ///     Gets a value indicating whether [environment required].
        ///   </para>
        /// </summary>
        /// <value>
        ///   <para>
        ///     <c>true</c> if [environment required]; otherwise,
        ///     <c>false</c>.
        ///   </para>
        /// </value>
        bool EnvironmentRequired { get; }

        /// <summary>
        /// Gets the name of the executable file.
        /// </summary>
        /// <value>
        ///   <para>Der Name des ausführbaren Dokuments.</para>
        /// </value>
        string ExecutableFileName { get; }

        /// <summary>
        ///   <para>Gets the identifier.</para>
        /// </summary>
        /// <value>
        ///   <para>The identifier.</para>
        /// </value>
        Guid Id { get; }

        /// <summary>
        ///   <para>Gets the valid version.</para>
        /// </summary>
        /// <value>
        ///   <para>Die gültige Version.</para>
        /// </value>
        Version LatestValidVersion { get; }

        /// <summary>
        ///   <para>
        ///     Gets the connent product codes.
        ///   </para>
        /// </summary>
        /// <value>
        ///   <para>Die Component Codes des Produkts.</para>
        /// </value>
        List<Guid> ComponentProductCodes { get; }
        
        /// <summary>
        /// Gets the name of the folder.
        /// </summary>
        /// <param name="version"> Die Version. </param>
        /// <returns>
        ///   <para>Der Ornder name des Produkts.</para>
        /// </returns>
        string GetFolderName(Version version);

        /// <summary>
        ///   <para>Gets the roll out kit archive ignore list.</para>
        /// </summary>
        /// <value>
        ///   <para>Die ignoreliste.</para>
        /// </value>
        List<string> RollOutKitArchiveIgnoreList { get; }

        /// <summary>
        ///   <para>Gets a value indicating whether license activation is allowed.</para>
        /// </summary>
        /// <value>
        ///   <para>
        ///     <c>true</c> if [license activation allowed]; otherwise,
        ///     <c>false</c>.
        ///   </para>
        /// </value>
        bool LicenseActivationAllowed { get; }

        /// <summary>
        ///   <para>Gets the data.</para>
        /// </summary>
        /// <value>
        ///   <para>The data.</para>
        /// </value>
        string Data { get; }

        /// <summary>
        ///   <para>Gets the name of the assembly.</para>
        /// </summary>
        /// <value>
        ///   <para>The name of the assembly.</para>
        /// </value>
        string AssemblyName { get; }

        /// <summary>
        ///   <para>Gets a value indicating whether administrator rights are required.</para>
        /// </summary>
        /// <value>
        ///   <para>
        ///     <c>true</c> if administrator rights are required; otherwise,
        ///     <c>false</c>.
        ///   </para>
        /// </value>
        bool AdministratorRightsRequired { get; }

        /// <summary>
        ///   <para>Gets the upgrade code.</para>
        /// </summary>
        /// <value>
        ///   <para>The upgrade code.</para>
        /// </value>
        Guid UpgradeCode { get; }

        /// <summary>
        ///   <para>
        ///     Gets or sets a value indicating whether the process is stopped
        ///     before an operation.
        ///   </para>
        /// </summary>
        /// <value>
        ///   <para>
        ///     <c>true</c> if the process is stopped before an operation;
        ///     otherwise, <c>false</c>.
        ///   </para>
        /// </value>
        bool StopProcessBeforeOperation { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Configures the specified product release.
        /// </summary>
        /// <param name="version">
        ///   <para> Die Version. </para>
        /// </param>
        /// <param name="moduleParameterProvider">
        ///   <para>Der ParameterProvider.</para>
        /// </param>
        /// <param name="configurationMode">
        ///   <para>
        ///     <inheritdoc
        ///       cref="ConfigurationModeEnum" />
        ///   </para>
        /// </param>
        void Configure(
            Version version,
            IModuleParameterProvider moduleParameterProvider,
            ConfigurationModeEnum configurationMode = ConfigurationModeEnum.Standard);

        /// <summary>
        /// Get the installation informations.
        /// </summary>
        /// <param name="product">
        ///   <para>Das Produkt.</para>
        /// </param>
        /// <returns>
        ///   <para>
        ///     Die InstallationsInformationen
        ///     (<see cref="InstallationStatus" />)
        ///   </para>
        /// </returns>
        InstallationStatus GetInstallationStatus(IProductObject product);

        /// <summary>
        /// Gets the products.
        /// </summary>
        /// <param name="licenseProducts">
        ///   <para>Die Produkte.</para>
        /// </param>
        /// <returns>
        ///   <para>Die Liste der aktivierten Produkte.</para>
        /// </returns>
        IEnumerable<Product> GetProducts(IEnumerable<Product> licenseProducts);

        /// <summary>
        /// Installs the product asynchronously.
        /// </summary>
        /// <param name="product">
        ///   <para>The product.</para>
        /// </param>
        /// <param name="files">
        ///   <para>The files.</para>
        /// </param>
        /// <param name="installationPath">
        ///   <para>The installation path.</para>
        /// </param>
        /// <param name="progressStatus">
        ///   <para>The progress status.</para>
        /// </param>
        /// <param name="cancellationToken">
        ///   <para>The cancellation token.</para>
        /// </param>
        /// <returns>
        ///   <para>A Task.</para>
        /// </returns>
        Task<InstallationStatus> InstallProductAsync(
            IProductObject product,
            List<FileInfo> files,
            string installationPath,
            ProgressStatus progressStatus = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Starts the product.
        /// </summary>
        /// <param name="product">
        ///   <para>The product.</para>
        /// </param>
        /// <returns>
        ///   <para>A Process.</para>
        /// </returns>
        Process StartProduct(IProductObject product);

        /// <summary>
        /// Uninstall the product.
        /// </summary>
        /// <param name="version">
        ///   <para>      Der Version.</para>
        /// </param>
        /// <param name="moduleParameterProvider">
        ///   <para>Die IModuleParameterProvider.</para>
        /// </param>
        void PrepareUninstall(
            Version version,
            IModuleParameterProvider moduleParameterProvider = null);

        /// <summary>
        /// Uninstalls the product asynchronously.
        /// </summary>
        /// <param name="product">
        ///   <para>The product.</para>
        /// </param>
        /// <param name="version">
        ///   <para>The version.</para>
        /// </param>
        /// <param name="progressStatus">
        ///   <para>The progress status.</para>
        /// </param>
        /// <param name="cancellationToken">
        ///   <para>The cancellation token.</para>
        /// </param>
        /// <param name="moduleParameterProvider">
        ///   <para>The environment.</para>
        /// </param>
        /// <returns>
        ///   <para>A Task.</para>
        /// </returns>
        Task<InstallationStatus> UninstallProductAsync(
            IProductObject product,
            Version version,
            ProgressStatus progressStatus = null,
            CancellationToken cancellationToken = default,
            IModuleParameterProvider moduleParameterProvider = null);

        /// <summary>
        /// Updates the product asynchronously.
        /// </summary>
        /// <param name="product">
        ///   <para>The product.</para>
        /// </param>
        /// <param name="files">
        ///   <para>The files.</para>
        /// </param>
        /// <param name="installationPath">
        ///   <para>The installation path.</para>
        /// </param>
        /// <param name="progressStatus">
        ///   <para>The progress status.</para>
        /// </param>
        /// <param name="cancellationToken">
        ///   <para>The cancellation token.</para>
        /// </param>
        /// <returns>
        ///   <para>A Task.</para>
        /// </returns>
        Task<InstallationStatus> UpdateProductAsync(
            IProductObject product,
            List<FileInfo> files,
            string installationPath,
            ProgressStatus progressStatus = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Determines whether the product is running.
        /// </summary>
        /// <param name="product">
        ///   <para>The product.</para>
        /// </param>
        /// <returns>
        ///   <para>
        ///     <c>true</c> if the specified product is running; otherwise,
        ///     <c>false</c>.
        ///   </para>
        /// </returns>
        bool IsProductRunning(IProductObject product);

        /// <summary>
        /// Downloads the files.
        /// </summary>
        /// <param name="productObject">
        ///   <para>The product.</para>
        /// </param>
        /// <param name="version">
        ///   <para>The version.</para>
        /// </param>
        /// <param name="progressStatus">
        ///   <para>The progress status.</para>
        /// </param>
        /// <param name="productDownloadFileType">
        ///   <para>Type of the product download file.</para>
        /// </param>
        /// <param name="downloadSubDirectory">
        ///   <para>The download sub directory.</para>
        /// </param>
        /// <param name="cancellationToken">
        ///   <para>The cancellation token.</para>
        /// </param>
        /// <returns>
        ///   <para>A Task containing a List of FileInfo.</para>
        /// </returns>
        Task<List<FileInfo>> DownloadFiles(
            IProductObject productObject,
            Version version,
            ProgressStatus progressStatus,
            ProductDownloadFileTypeEnum productDownloadFileType,
            string downloadSubDirectory,
            CancellationToken cancellationToken);

        /// <summary>
        /// Activate the product.
        /// </summary>
        /// <param name="licenseService">
        ///   <para>The licenseService.</para>
        /// </param>
        void Activate(ILicenseService licenseService);

        /// <summary>
        /// Deactivate the product.
        /// </summary>
        /// <param name="licenseService">
        ///   <para>The licenseService.</para>
        /// </param>
        void Deactivate(ILicenseService licenseService);

        /// <summary>
        ///   <para>
        ///     Determines whether the plugin can show Plugins in the Launcher or not.
        ///   </para>
        ///   <para> Version dependend for Library deactivation. </para>
        /// </summary>
        /// <param name="productVersion">
        ///   <para>The productVersion.</para>
        /// </param>
        /// <returns>
        ///   <para>
        ///     <c>true</c> if this instance can show plugins; otherwise,
        ///     <c>false</c>.
        ///   </para>
        /// </returns>
        bool CanShowPlugins(Version productVersion);

        #endregion Methods
    } // interface ILauncherModule
} // namespace TORBEDOR.Launcher.Contract.Interfaces
