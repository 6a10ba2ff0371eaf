using System;

namespace TORBEDOR.License.Api.Cryptlex.Data
{
    /// <summary>
    /// A license as it is returned by the API. LicenseService searches these by Id.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Unique key of the license
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// "true" when the license is revoked
        /// </summary>
        public bool Revoked { get; set; }

        /// <summary>
        /// "true" when the license is suspended
        /// </summary>
        public bool Suspended { get; set; }

        /// <summary>
        /// "node-locked" or "floating"
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// It is only applicable to "node-locked" license, in case of "floating" license, the expiry date can be seen via "expiresAt" field
        /// </summary>
        public int Validity { get; set; }

        /// <summary>
        /// Total number of activations performed on this license
        /// </summary>
        public int TotalActivations { get; set; }

        /// <summary>
        /// Total number of deactivations performed on this license
        /// </summary>
        public int TotalDeactivations { get; set; }

        /// <summary>
        /// Number of allowed activations for this license for this license
        /// </summary>
        public int AllowedActivations { get; set; }

        /// <summary>
        /// Number of activations that can be deactivated for this license
        /// </summary>
        public int AllowedDeactivations { get; set; }

        /// <summary>
        /// Number of clients that can lease the license concurrently
        /// </summary>
        public int AllowedFloatingClients { get; set; }

        /// <summary>
        /// Number of seconds until the lease remains valid (used for "floating" licenses)
        /// </summary>
        public int LeaseDuration { get; set; }

        /// <summary>
        /// Timestamp at which the license expires (used only for "floating" licenses)
        /// </summary>
        public DateTime? ExpiresAt { get; set; }

        /// <summary>
        /// User notes on this license
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Only the product's display name is embedded in the license.
        /// </summary>
        public ProductDisplayName Product { get; set; }

        /// <summary>
        /// Identifier of the license
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Timestamp at which the license was created
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Timestamp at which the license was last updated
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
    }
}
