using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using TORBEDOR.License.Api.Cryptlex.Data;
using TORBEDOR.License.Api.Cryptlex.Exceptions;
using TORBEDOR.License.Api.Cryptlex.Interceptors;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.License.Licensing;
using TORBEDOR.License.Licensing.Data;
using TORBEDOR.Licensing;
using TORBEDOR.Logging;
using Castle.DynamicProxy;
using ApiData = TORBEDOR.License.Api.Data;

namespace TORBEDOR.License.Api.Cryptlex.Services
{
    /// <summary>
    /// Service to make the Cryptlex license server API accessible. 
    /// </summary>
    public class CryptlexLicenseService : ILicenseService
    {
        /// <summary>
        /// This is a Castle class proxy, so only the virtual members of Api pass through the
        /// interceptor.
        /// </summary>
        private readonly Api _cryptlexApi;

        /// <summary>
        /// Constructor to initialize the Cryptlex API
        /// </summary>
        public CryptlexLicenseService()
        {
            var generator = new ProxyGenerator();
            // The proxy creates the Api through its parameterless constructor, which reads the app
            // settings.
            _cryptlexApi =
                generator.CreateClassProxy<Api>(new EnsureLoggedInInterceptor());
        }

        /// <summary>
        /// Authenticates user with certain credentials.
        /// </summary>
        /// <param name="loginOrEmailAddress"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool Login(string loginOrEmailAddress, SecureString password)
        {
            return _cryptlexApi.Login(loginOrEmailAddress, password);
        }

        public bool IsLoggedIn()
        {
            return _cryptlexApi.IsLoggedIn();
        }

        public bool Logout()
        {
            return _cryptlexApi.Logout();
        }

        /// <summary>
        /// Returns all licenses that are assinged to the requested user
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Data.License> GetLicenses()
        {
            return _cryptlexApi.GetLicenses();
        }

        public IEnumerable<Release> GetReleases()
        {
            return _cryptlexApi.GetReleases();
        }

        public IEnumerable<Product> GetProducts()
        {
            return _cryptlexApi.GetProducts();
        }

        /// <summary>
        /// The products with their releases and plug-ins. The releases are those of the signed-in
        /// user.
        /// </summary>
        IEnumerable<ApiData.Product> ILicenseService.GetProducts()
        {
            return LicenseDataMapper.ToProducts(GetProducts(), GetReleases());
        }

        /// <summary>
        /// The licences of the signed-in user.
        /// </summary>
        IEnumerable<ApiData.License> ILicenseService.GetLicenses()
        {
            return GetLicenses().Select(LicenseDataMapper.ToLicense).ToList();
        }

        /// <summary>
        ///  Load the Data.File configuration for a certain Product(Id).
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetProductData(Guid productId, string path)
        {
            return _cryptlexApi.GetProductData(productId, path);
        }

        /// <summary>
        /// Returns the license-key string for a given product id within the all product licenses of a user
        /// </summary>
        /// <param name="productId">The AM Productid Guid</param>
        /// <returns>License-Key as string</returns>
        /// <exception cref="CryptlexApiException"></exception>
        public string GetLicenseKeyById(Guid productId)
        {
            try
            {
                var license = GetLicenseById(productId);
                // An empty string means the user has no matching license.
                return license == null ? string.Empty : license.Key;
            }
            catch (CryptlexApiException e)
            {
                throw new CryptlexApiException(e.Message);
            }
        }

        /// <summary>
        /// Returns the license for a given product id within all product licenses of a user
        /// </summary>
        /// <param name="productId">The AM Productid Guid</param>
        /// <returns>License object</returns>
        /// <exception cref="CryptlexApiException"></exception>
        public Data.License GetLicenseById(Guid productId)
        {
            try
            {
                var licenses = _cryptlexApi.GetLicenses().ToList();
                // The product id is compared with the license's Id field as a string. It uses
                // Guid's default format, lowercase with hyphens, and the comparison is
                // case-sensitive.
                if (licenses.Exists(x => x.Id.Equals(productId.ToString())))
                {
                    return licenses.First(x => x.Id.Equals(productId.ToString()));
                }

                return null;
            }
            catch (CryptlexApiException e)
            {
                throw new CryptlexApiException(e.Message);
            }
        }

        /// <summary>
        /// Adds the given web proxy for the rest client
        /// </summary>
        /// <param name="proxy">WebProxy</param>
        public void AddWebProxy(WebProxy proxy)
        {
            _cryptlexApi.ConfigureProxy(proxy);
        }

        /// <summary>
        /// Adds the given Credentials to the Webproxy of the rest client
        /// </summary>
        /// <param name="credentials">System.Net.ICredentials</param>
        public void AddWebProxyCredentials(ICredentials credentials)
        {
            _cryptlexApi.AddWebProxyCredentials(credentials);
        }

        /// <summary>
        /// Activates the product's licence on this machine with the licence key of the signed-in
        /// user, through the licence manager.
        /// </summary>
        /// <returns>true when the licence is valid afterwards</returns>
        /// <exception cref="LicenseManagerException">The product data or id was refused.</exception>
        /// <exception cref="CryptlexApiException">The licence key could not be read.</exception>
        public bool ActivateProduct(string distributionPackage, Guid productId, string productData, WebProxy webProxy)
        {
            LogHelper.LogInformation($"Activating {distributionPackage} ({productId})");
            var licenseManager = CreateLicenseManager(productId, productData, webProxy);
            var licenseKey = GetLicenseKeyById(productId);

            return licenseManager.ActivateFullLicense(licenseKey) == LicenseStatus.Valid;
        }

        /// <summary>
        /// Deactivates the product's licence on this machine through the licence manager.
        /// </summary>
        /// <returns>true when the licence was deactivated</returns>
        /// <exception cref="LicenseManagerException">The product data or id was refused.</exception>
        public bool DeactivateProduct(Guid productId, string productData, WebProxy webProxy)
        {
            LogHelper.LogInformation($"Deactivating {productId}");
            var licenseManager = CreateLicenseManager(productId, productData, webProxy);
            licenseManager.DeactivateLicense();

            return licenseManager.IsDeactivated;
        }

        private static LicenseManager CreateLicenseManager(Guid productId, string productData, WebProxy webProxy)
        {
            var licenseManager = new LicenseManager(new LicenseProductData(productData, productId.ToString()), new LicenseLog());
            if (webProxy?.Address != null)
            {
                licenseManager.SetNetworkProxy(GetNetworkProxy(webProxy));
            }

            return licenseManager;
        }

        /// <summary>
        /// The proxy as the licence manager takes it: scheme://[user:password@]host:port.
        /// </summary>
        private static string GetNetworkProxy(WebProxy webProxy)
        {
            var credential = webProxy.Credentials?.GetCredential(webProxy.Address, "Basic");
            var userInfo = string.IsNullOrEmpty(credential?.UserName)
                ? string.Empty
                : $"{Uri.EscapeDataString(credential.UserName)}:{Uri.EscapeDataString(credential.Password ?? string.Empty)}@";

            return $"{webProxy.Address.Scheme}://{userInfo}{webProxy.Address.Authority}";
        }
    }
}
