/*
 * Reads installed-product data from Windows Installer through three ANSI msi.dll calls: one lists
 * product codes related to an upgrade code, one lists all products, and one reads a single
 * property of a product. Each listed product code is turned into a ProductVersion by
 * GetProductVersion, which reads four properties in turn. Both listing loops raise the index until
 * a call returns anything other than success, so an error stops the listing the same way the end
 * of the list does. A property that cannot be read is logged and left null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using TORBEDOR.Launcher.Util.InstallationStatus;
using TORBEDOR.Launcher.Util.Interfaces;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util.Services
{
    /// <summary>
    /// Reads the installed products from Windows Installer (msi.dll).
    /// </summary>
    public class InstallStatusService : IInstallStatusService
    {
        /// <summary>
        /// Windows error codes returned by the msi functions. Every other result counts as failure.
        /// </summary>
        private const uint ErrorSuccess = 0;
        private const uint ErrorMoreData = 234;
        /// <summary>
        /// A product code in braces is 38 characters, plus one for the terminating null.
        /// </summary>
        private const int ProductCodeLength = 39;

        /// <summary>
        /// Tells whether a product of the upgrade code is installed.
        /// </summary>
        /// <param name="upgradeCode">Upgrade code of the product family.</param>
        /// <param name="productCode">Product code of the installed product, or null.</param>
        public bool IsInstalled(Guid upgradeCode, out string productCode)
        {
            var buffer = new StringBuilder(ProductCodeLength);
            // Index 0 asks only for the first related product, so a family with several installed
            // products reports only one here.
            var result = MsiEnumRelatedProducts(FormatCode(upgradeCode), 0, 0, buffer);
            productCode = result == ErrorSuccess ? buffer.ToString() : null;
            return productCode != null;
        }

        /// <inheritdoc />
        public ProductVersion GetInstalledProductVersion(Guid upgradeCode)
        {
            return IsInstalled(upgradeCode, out var productCode) ? GetProductVersion(productCode) : null;
        }

        /// <inheritdoc />
        public IEnumerable<ProductVersion> GetInstalledProductVersions(List<Guid> upgradeCodes)
        {
            var productVersions = new List<ProductVersion>();
            foreach (var upgradeCode in upgradeCodes)
            {
                var buffer = new StringBuilder(ProductCodeLength);
                // The same buffer is overwritten on every call. Each successful index adds one
                // entry, so three related products give indexes 0, 1 and 2, and the call at index
                // 3 ends the loop.
                for (uint index = 0; MsiEnumRelatedProducts(FormatCode(upgradeCode), 0, index, buffer) == ErrorSuccess; index++)
                {
                    productVersions.Add(GetProductVersion(buffer.ToString()));
                }
            }

            return productVersions;
        }

        /// <inheritdoc />
        public IEnumerable<ProductVersion> GetCurrentUserInstalledProducts()
        {
            var productVersions = new List<ProductVersion>();
            var buffer = new StringBuilder(ProductCodeLength);
            for (uint index = 0; MsiEnumProducts(index, buffer) == ErrorSuccess; index++)
            {
                productVersions.Add(GetProductVersion(buffer.ToString()));
            }

            return productVersions;
        }

        private static string FormatCode(Guid code)
        {
            // The "B" format wraps the GUID in braces, the 38-character form that
            // ProductCodeLength is sized for.
            return code.ToString("B").ToUpperInvariant();
        }

        private static ProductVersion GetProductVersion(string productCode)
        {
            return new ProductVersion
            {
                Name = GetProductInfo(productCode, "InstalledProductName"),
                VersionString = GetProductInfo(productCode, "VersionString"),
                InstallLocation = GetProductInfo(productCode, "InstallLocation"),
                LocalPackage = GetProductInfo(productCode, "LocalPackage")
            };
        }

        private static string GetProductInfo(string productCode, string property)
        {
            var length = 256u;
            var buffer = new StringBuilder((int)length);
            var result = MsiGetProductInfo(productCode, property, buffer, ref length);
            // A value longer than 255 characters first fails with ErrorMoreData, and length then
            // holds the needed size without the terminating null. Adding one makes room for it,
            // and the call is retried only once.
            if (result == ErrorMoreData)
            {
                length++;
                buffer = new StringBuilder((int)length);
                result = MsiGetProductInfo(productCode, property, buffer, ref length);
            }

            if (result == ErrorSuccess)
            {
                return buffer.ToString();
            }

            // Any failure, including a failed retry, ends here and returns null.
            LogHelper.LogWarning($"Reading {property} of {productCode} failed with error {result}.");
            return null;
        }

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiEnumRelatedProductsA")]
        private static extern uint MsiEnumRelatedProducts(string upgradeCode, uint reserved, uint index, StringBuilder productCode);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiEnumProductsA")]
        private static extern uint MsiEnumProducts(uint index, StringBuilder productCode);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiGetProductInfoA")]
        private static extern uint MsiGetProductInfo(string productCode, string property, StringBuilder value, ref uint length);
    }
}
