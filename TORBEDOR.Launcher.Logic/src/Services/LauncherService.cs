/*
 * Links licensed products to the launcher modules that serve them, and lists a module's installed
 * components. The constructor passes any configured web proxy, and its credentials, to the license
 * service. Login creates the product map; InitializeModules then loads modules by MEF from the
 * Modules folder. It maps each licensed product a module offers to that module, trimming the
 * product's releases to the module's minimum version and to the enabled channels.
 * GetProductComponents matches a module's component codes against the downloaded component list
 * and asks the install status service which of their upgrade codes are installed.
 */
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Launcher.Logic.Exceptions;
using TORBEDOR.Launcher.Logic.Interfaces;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel.Composition.Hosting;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.License.Api.Enums;
using System.Linq;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Util;
using System.Collections.ObjectModel;
using TORBEDOR.Launcher.Logic.Base.Data;
using System.Security;
using TORBEDOR.Launcher.Util.InstallationStatus;
using TORBEDOR.Launcher.Util.Interfaces;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Logic.Services
{
    public class LauncherService : ILauncherService
    {
        private readonly ILicenseService _licenseService;

        public LauncherService(ILicenseService licenseService)
        {
            _licenseService = licenseService;

            var webProxy = new ProxyHelper().GetWebProxyIfConfigured();
            if (webProxy != null)
            {
                _licenseService.AddWebProxy(webProxy);
                var proxyCredentials = new ProxyHelper().GetProxyCredentialsFromSettings();
                if (proxyCredentials != null)
                {
                    _licenseService.AddWebProxyCredentials(proxyCredentials);
                }
            }
        }

        /// <summary>
        /// Filled by ComposeMef with lazily created module instances. It stays null if composition
        /// failed, and Logout clears it.
        /// </summary>
        [ImportMany(typeof(ILauncherModule))]
        private IEnumerable<Lazy<ILauncherModule>> _modules;

        public Dictionary<Product, ILauncherModule> ProductModuleMapping { get; set; }
        public ObservableCollection<ComponentVersion> ComponentVersions { get; set; }

        public void InitializeModules()
        {
            ComposeMef();
            SetModuleAndProductMapping();
        }

        public IEnumerable<Product> GetLicensedProducts(ILicenseService licenseService)
        {
            try
            {
                return licenseService.GetProducts();
            }
            catch (License.Api.Exceptions.LicenseException exception)
            {
                LogHelper.LogError(exception.Message);
                throw new LauncherServiceException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Composes this object against the exports in the Modules folder beside the executing
        /// assembly. A missing folder or an assembly that fails to load is only logged, which
        /// leaves _modules unset.
        /// </summary>
        public void ComposeMef()
        {
            var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            try
            {
                AttributedModelServices.ComposeParts(new CompositionContainer(
                    new DirectoryCatalog(Path.Combine(assemblyPath, Definitions.Directories.Names.Modules))), this);
            }
            catch (ReflectionTypeLoadException exception)
            {
                LogHelper.LogError(exception.Message);
            }
            catch (DirectoryNotFoundException exception)
            {
                LogHelper.LogError(exception.Message);
            }
        }

        /// <summary>
        /// Needs ProductModuleMapping to be non-null: Login creates it and Logout sets it to null.
        /// </summary>
        public void SetModuleAndProductMapping()
        {
            ProductModuleMapping.Clear();

            if (_modules == null)
            {
                // With no modules the map stays empty and the license service is not queried.
                return;
            }

            var products = GetLicensedProducts(_licenseService);
            var filterList = GetFilterList();

            foreach (var module in _modules)
            {
                foreach (var product in module.Value.GetProducts(products))
                {
                    // The product's release list is replaced in place even when the product is
                    // already mapped. The first module to offer a product keeps it in the map.
                    var validReleases = GetValidReleases(module.Value, product.Releases);
                    var filteredReleases = GetFilteredReleases(validReleases, filterList);
                    product.Releases = filteredReleases;
                    if (!ProductModuleMapping.ContainsKey(product))
                    {
                        ProductModuleMapping.Add(product, module.Value);
                    }
                }
            }
        }

        public string GetLicenseKeyById(Guid productId)
        {
            return _licenseService.GetLicenseKeyById(productId);
        }

        public bool Login(string loginEventMail, SecureString loginEventPassword)
        {
            ProductModuleMapping = new Dictionary<Product, ILauncherModule>();

            try
            {
                return _licenseService.Login(loginEventMail, loginEventPassword);
            }
            catch (License.Api.Exceptions.LicenseException exception)
            {
                LogHelper.LogError(exception.Message);
                throw new LauncherServiceException(exception.Message, exception);
            }
        }

        public bool Logout()
        {
            _modules = null;
            ProductModuleMapping = null;
            return _licenseService.Logout();
        }

        public bool IsLoggedIn()
        {
            return _licenseService.IsLoggedIn();
        }

        /// <summary>
        /// Each call downloads the component list again and stores it in ComponentVersions. For
        /// example, take a module listing component codes A and B, and a list holding A with
        /// upgrade code U1 and C with U3. That yields only U1, which GetComponents then checks for
        /// an installed product.
        /// </summary>
        public ObservableCollection<Plugin> GetProductComponents(ILauncherModule launcherModule)
        {
            if (launcherModule.ComponentProductCodes == null || launcherModule.ComponentProductCodes.Count == 0)
            {
                return new ObservableCollection<Plugin>();
            }

            ComponentVersions = GetComponentVersions();

            var products = new List<Guid>();
            foreach (var componentVersion in ComponentVersions)
            {
                if (launcherModule.ComponentProductCodes.Contains(componentVersion.ComponentCode))
                {
                    products.Add(componentVersion.UpgradeCode);
                }
            }

            return GetComponents(products);
        }

        public ObservableCollection<ComponentVersion> GetComponentVersions()
        {
            var componentService = new ComponentVersionService();
            return new ObservableCollection<ComponentVersion>(componentService.GetRepoData());
        }

        /// <summary>
        /// Production is always allowed. Beta is added when beta updates are enabled in the
        /// settings, and Development only when the development section exists and turns on the dev
        /// channel for products.
        /// </summary>
        protected List<ReleaseStateEnum> GetFilterList()
        {
            var filterList = new List<ReleaseStateEnum>();
            var configuration = new SettingsConfiguration();
            filterList.Add(ReleaseStateEnum.Production);
            if (configuration.BetaUpdateEnabled)
            {
                filterList.Add(ReleaseStateEnum.Beta);
            }

            var devConfiguration = new DevelopmentConfiguration();
            if (devConfiguration.SectionExists && devConfiguration.UseDevChannelForProducts)
            {
                filterList.Add(ReleaseStateEnum.Development);
            }

            return filterList;
        }

        /// <summary>
        /// Keeps releases whose version is at least the module's LatestValidVersion: with a minimum
        /// of 2.0, releases 1.9 and 2.0 give only 2.0.
        /// </summary>
        protected ObservableCollection<Release> GetValidReleases(ILauncherModule module, ObservableCollection<Release> releases)
        {
            return new ObservableCollection<Release>(
                releases.Where(productRelease => productRelease.Version >= module.LatestValidVersion).ToList());
        }

        /// <summary>
        /// The result is grouped by channel in filter order, keeping the original order within each
        /// channel, and releases of channels not in the filter are dropped. For example, releases
        /// [Beta 2.1, Production 2.0, Development 2.2] with filter [Production, Beta] give
        /// [Production 2.0, Beta 2.1].
        /// </summary>
        protected ObservableCollection<Release> GetFilteredReleases(
            ObservableCollection<Release> releases, List<ReleaseStateEnum> filter)
        {
            var retVal = new ObservableCollection<Release>();

            filter.ForEach(status => GetChannelReleases(releases, status).ToList().ForEach(release => { retVal.Add(release); }));

            return retVal;
        }

        protected ObservableCollection<Release> GetChannelReleases(ObservableCollection<Release> releases, ReleaseStateEnum releaseState)
        {
            return new ObservableCollection<Release>(
                releases.Where(productRelease => productRelease.Channel == releaseState).ToList());
        }

        /// <summary>
        /// Builds one Plugin per installed product version reported for the given upgrade codes,
        /// with a fresh random Id on each call. Name and Description carry the installed name and
        /// version string, which PluginService later matches when uninstalling a component.
        /// </summary>
        protected ObservableCollection<Plugin> GetComponents(List<Guid> productCodes)
        {
            IInstallStatusService installStatusService = new InstallStatusService();
            var components = new ObservableCollection<Plugin>();
            // An empty code list returns before the install status service is queried.
            if (productCodes.Count < 1) return components;
            foreach (var component in installStatusService.GetInstalledProductVersions(productCodes)
                .Select(productVersion => new Plugin
                {
                    Name = productVersion.Name,
                    Id = Guid.NewGuid(),
                    Description = productVersion.VersionString,
                    Releases = null,
                    IsComponent = true,
                    InstallLocation = productVersion.InstallLocation
                }))
            {
                components.Add(component);
            }

            return components;
        }

    }
}
