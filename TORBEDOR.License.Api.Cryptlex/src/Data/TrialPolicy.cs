using System;

namespace TORBEDOR.License.Api.Cryptlex.Data
{
    /// <summary>
    /// The trial policy of a product. TrialLength is counted in days.
    /// </summary>
    public class TrialPolicy
    {
        /// <summary>
        /// Specifies how long the trial remains valid in number of days from the date it was activated
        /// </summary>
        public int TrialLength { get; set; }

        /// <summary>
        /// Specifies how a fingerprint for the installation of your software is calculated - "default", "strict" or "flexible"
        /// </summary>
        public string FingerprintMatchingStrategy { get; set; }

        /// <summary>
        /// Name of the trial policy
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// "true" if trial is allowed to be activated in virtual environment
        /// </summary>
        public bool AllowVmActivation { get; set; }

        /// <summary>
        /// Specifies whether the user - who the trial belongs to - can reset the trial
        /// </summary>
        public bool UserLocked { get; set; }

        /// <summary>
        /// Specifies the list of countries from which this trial is allowed to be activated
        /// </summary>

        public string[] AllowedCountries { get; set; }

        /// <summary>
        /// Specifies the list of countries from which this trial is allowed to be activated
        /// </summary>
        public string[] DisallowedCountries { get; set; }

        /// <summary>
        /// Specifies the list of ip addresses from which this trial is allowed to be activated
        /// </summary>
        public string[] AllowedIpAddresses { get; set; }

        /// <summary>
        /// Specifies the list of ip addresses from which this trial is allowed to be activated
        /// </summary>
        public string[] DisallowedIpAddresses { get; set; }

        /// <summary>
        /// Identifier of the trial policy
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Timestamp at which the trial policy was created
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Timestamp at which the trial policy was last updated
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
    }
}
