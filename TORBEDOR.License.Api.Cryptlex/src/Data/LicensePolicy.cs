using System;

namespace TORBEDOR.License.Api.Cryptlex.Data
{
    /// <summary>
    /// The license policy of a product. Durations are counted in days or seconds, as each field
    /// states.
    /// </summary>
    public class LicensePolicy
    {
        /// <summary>
        /// Specifies how long a license remains valid in number of days from the date it was activated
        /// </summary>
        public int Validity { get; set; }

        /// <summary>
        /// Specifies how the license would expire - "revoke-license" or "disable-features"
        /// </summary>
        public string ExpirationStrategy { get; set; }

        /// <summary>
        /// Specifies how a fingerprint for the installation of your software is calculated - "default", "strict" or "flexible"
        /// </summary>
        public string FingerprintMatchingStrategy { get; set; }

        /// <summary>
        /// Total number of activations that can be performed for any license of this policy
        /// </summary>
        public int AllowedActivations { get; set; }

        /// <summary>
        /// Specifies whether users are allowed to deactivate license activations directly and if allowed how many
        /// </summary>
        public int AllowedDeactivations { get; set; }

        /// <summary>
        /// Specifies the license type - "node-locked" or "floating"
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Specifies how long a lease remains valid in number of seconds
        /// </summary>
        public int LeaseDuration { get; set; }

        /// <summary>
        /// Specifies how a fingerprint for the installation of your software is calculated - "default" or "flexible"
        /// </summary>
        public string LeasingStrategy { get; set; }

        /// <summary>
        /// Specifies the total number of clients can lease a license of this policy concurrently (applicable only if type is "floating"). "0" means no limit
        /// </summary>
        public int AllowedFloatingClients { get; set; }

        /// <summary>
        /// Specifies the grace period in number of seconds, in which a client will automatically sync its lease state with the license server before expiry
        /// </summary>
        public int ServerSyncGracePeriod { get; set; }

        /// <summary>
        /// Specifies the maximum inactive time in number of seconds, for which a client can continually lease a license without syncing its lease state with the license server
        /// </summary>
        public int ServerSyncInterval { get; set; }

        /// <summary>
        /// Specifies the time in number of seconds by which a client is allowed to lie to the license server about its current time
        /// </summary>
        public int AllowedClockOffset { get; set; }

        /// <summary>
        /// The metadata keys that license must have before server will activate it
        /// </summary>
        public string[] RequiredMetadataKeys { get; set; }

        /// <summary>
        /// Name of the license policy
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// "true" if license is allowed to be activated in virtual environment
        /// </summary>
        public bool AllowVmActivation { get; set; }

        /// <summary>
        /// Specifies whether the user - who the license belongs to - can sync / deactivate the license
        /// </summary>
        public bool UserLocked { get; set; }

        /// <summary>
        /// Specifies the list of countries from which this license is allowed to be activated
        /// </summary>
        public string[] AllowedCountries { get; set; }

        /// <summary>
        /// Specifies the list of countries from which this license is allowed to be activated
        /// </summary>
        public string[] DisallowedCountries { get; set; }

        /// <summary>
        /// Specifies the list of ip addresses from which this license is allowed to be activated
        /// </summary>
        public string[] AllowedIpAddresses { get; set; }

        /// <summary>
        /// Specifies the list of ip addresses from which this license is allowed to be activated
        /// </summary>
        public string[] DisallowedIpAddresses { get; set; }

        /// <summary>
        /// Identifier of the license policy
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Timestamp at which the license policy was created
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Timestamp at which the license policy was last updated
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
    }
}
