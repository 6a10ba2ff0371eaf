using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using TORBEDOR.License.Api.Data;

namespace TORBEDOR.License.Api.Interfaces
{
    /// <summary>
    /// Access to the licence vendor: sign-in, licensed products, licences and product activation.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// Signs in with the given account.
        /// </summary>
        /// <returns>true when signed in.</returns>
        bool Login(string email, SecureString password);

        /// <summary>
        /// Signs out.
        /// </summary>
        /// <returns>true when signed out.</returns>
        bool Logout();

        /// <summary>
        /// Tells whether a user is signed in.
        /// </summary>
        bool IsLoggedIn();

        /// <summary>
        /// Gets the products the signed-in user holds licences for.
        /// </summary>
        IEnumerable<Product> GetProducts();

        /// <summary>
        /// Gets the licences of the signed-in user.
        /// </summary>
        IEnumerable<Data.License> GetLicenses();

        /// <summary>
        /// Gets the licence key of the product with the given id.
        /// </summary>
        string GetLicenseKeyById(Guid productId);

        /// <summary>
        /// Sets the proxy used for the calls (null: no proxy).
        /// </summary>
        void AddWebProxy(WebProxy proxy);

        /// <summary>
        /// Sets the credentials of the proxy.
        /// </summary>
        void AddWebProxyCredentials(ICredentials credentials);

        /// <summary>
        /// Activates the licence of a product on this machine.
        /// </summary>
        /// <returns>true when the product was activated.</returns>
        bool ActivateProduct(string distributionPackage, Guid productId, string productData, WebProxy webProxy);

        /// <summary>
        /// Deactivates the licence of a product on this machine.
        /// </summary>
        /// <returns>true when the product was deactivated.</returns>
        bool DeactivateProduct(Guid productId, string productData, WebProxy webProxy);
    }
}
