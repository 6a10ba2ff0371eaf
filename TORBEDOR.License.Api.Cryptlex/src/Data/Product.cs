using System;

namespace TORBEDOR.License.Api.Cryptlex.Data
{
    /// <summary>
    /// A product as it is returned by the product list.
    /// </summary>
    public class Product
    {
        /// <summary>
        /// Name of the product (unique)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the product
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Description of the product
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Public key of the product
        /// </summary>
        public string PublicKey { get; set; }

        /// <summary>
        /// These counters are reported by the server.
        /// </summary>
        public int TotalLicenses { get; set; }
        public int TotalTrialActivations { get; set; }
        public int TotalReleases { get; set; }
        public LicensePolicy LicensePolicy { get; set; }
        public TrialPolicy TrialPolicy { get; set; }
        public MetaData[] MetaData { get; set; }

        /// <summary>
        /// Timestamp at which the product was created
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Timestamp at which the product was last updated
        /// </summary>
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Identifier of the product
        /// </summary>
        public string Id { get; set; }
    }
}
