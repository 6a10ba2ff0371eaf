using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TORBEDOR.License.Api.Cryptlex.Data;
using TORBEDOR.License.Api.Cryptlex.Definitions;
using TORBEDOR.License.Api.Enums;
using ApiData = TORBEDOR.License.Api.Data;

namespace TORBEDOR.License.Api.Cryptlex.Services
{
    /// <summary>
    /// Turns the licence server's data into the launcher's licence data: each product gets the
    /// releases that name it, newest first, and the plug-ins (products whose ParentProduct meta
    /// data names it); the distribution package and the plug-in details come from the product
    /// meta data.
    /// </summary>
    internal static class LicenseDataMapper
    {
        /// <summary>
        /// Maps the products that are no plug-ins, with their releases and plug-ins. Products
        /// without a Guid id and releases without a version or a known channel are left out.
        /// </summary>
        internal static IEnumerable<ApiData.Product> ToProducts(IEnumerable<Product> products, IEnumerable<Release> releases)
        {
            var productList = products.Where(x => Guid.TryParse(x.Id, out _)).ToList();
            var releaseList = releases.ToList();
            var plugins = productList.Where(x => !string.IsNullOrWhiteSpace(GetMetaData(x, MetaDataKeys.ParentProduct))).ToList();

            return productList.Except(plugins).Select(product => new ApiData.Product
            {
                Id = new Guid(product.Id),
                Name = product.Name,
                DisplayName = product.DisplayName,
                Description = product.Description,
                DistributionPackage = GetMetaData(product, MetaDataKeys.DistributionPackage),
                Releases = ToReleases(product, releaseList),
                Plugins = new ObservableCollection<ApiData.Plugin>(plugins
                    .Where(x => Guid.TryParse(GetMetaData(x, MetaDataKeys.ParentProduct), out var parentId) && parentId == new Guid(product.Id))
                    .Select(x => ToPlugin(x, releaseList)))
            }).ToList();
        }

        /// <summary>
        /// A licence carries only the display name of its product.
        /// </summary>
        internal static ApiData.License ToLicense(Data.License license)
        {
            return new ApiData.License
            {
                Id = license.Id,
                Product = new ApiData.Product { Name = license.Product?.DisplayName, DisplayName = license.Product?.DisplayName },
                Validity = license.Validity,
                TotalActivations = license.TotalActivations,
                AllowedActivations = license.AllowedActivations,
                ExpiresAt = license.ExpiresAt
            };
        }

        /// <summary>
        /// A plug-in is named by its display name, the name its licences carry.
        /// </summary>
        private static ApiData.Plugin ToPlugin(Product product, List<Release> releases)
        {
            var pluginReleases = ToReleases(product, releases);
            int.TryParse(GetMetaData(product, MetaDataKeys.Sorting), out var sorting);

            return new ApiData.Plugin
            {
                Id = new Guid(product.Id),
                Name = product.DisplayName ?? product.Name,
                DisplayName = product.DisplayName,
                Description = product.Description,
                Releases = pluginReleases,
                PluginVersion = pluginReleases.OrderByDescending(x => x.Version).FirstOrDefault()?.Version,
                Developer = GetMetaData(product, MetaDataKeys.Developer),
                Category = GetMetaData(product, MetaDataKeys.Category),
                Sorting = sorting
            };
        }

        private static ObservableCollection<ApiData.Release> ToReleases(Product product, List<Release> releases)
        {
            Uri.TryCreate(GetMetaData(product, MetaDataKeys.HelpUri), UriKind.Absolute, out var helpUri);
            var result = new ObservableCollection<ApiData.Release>();

            foreach (var release in releases.Where(x => string.Equals(x.ProductId, product.Id, StringComparison.OrdinalIgnoreCase)))
            {
                if (!Version.TryParse(release.Version, out var version) || !TryGetState(release.Channel, out var state))
                {
                    continue;
                }

                result.Add(new ApiData.Release
                {
                    Version = version,
                    Channel = state,
                    HelpUri = helpUri,
                    DownloadUris = (release.Files ?? new Data.File[0])
                        .Select(x => new ApiData.File { Name = x.Name, Url = x.Url, CheckSum = x.Checksum }).ToList()
                });
            }

            return new ObservableCollection<ApiData.Release>(result.OrderByDescending(x => x.Version));
        }

        private static bool TryGetState(string channel, out ReleaseStateEnum state)
        {
            if (channel == null)
            {
                state = default(ReleaseStateEnum);
                return false;
            }

            return ReleaseChannels.States.TryGetValue(channel, out state)
                   || (!int.TryParse(channel, out _) && Enum.TryParse(channel, true, out state));
        }

        private static string GetMetaData(Product product, string key)
        {
            return product.MetaData?.FirstOrDefault(x => x.Key == key)?.Value;
        }
    }
}
