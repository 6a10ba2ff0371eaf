using System;

namespace TORBEDOR.License.Api.Cryptlex.Data
{
    /// <summary>
    /// A release together with its files.
    /// </summary>
    public class Release
    {
        /// <summary>
        /// Release name (e.g. daily, stable)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Specifies the stability of the release - "stable", "beta" or "alpha"
        /// </summary>
        public string Channel { get; set; }

        /// <summary>
        /// Version of the release
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Specifies whether this release is only for Windows operating system or if it can be used on any operating system
        /// </summary>
        public string Platform { get; set; }

        /// <summary>
        /// User notes or release description
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// The server reports TotalFiles. It isn't checked against the length of Files.
        /// </summary>
        public int TotalFiles { get; set; }
        public File[] Files { get; set; }

        /// <summary>
        /// Identifier of the product this release belongs to
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// Identifier of the release
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Timestamp at which the release was created
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Timestamp at which the release was last updated
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
    }
}
