using System;

namespace TORBEDOR.License.Api.Cryptlex.Data
{
    /// <summary>
    /// A release file as it is deserialized from the API.
    /// </summary>
    public class File
    {
        /// <summary>
        /// Name of file
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// URL to download the file
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Size of the file (in bytes)
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// SHA256 fingerprint of the file
        /// </summary>
        public string Checksum { get; set; }

        /// <summary>
        /// ID of the release for this file ("null" if it is not associate with any release)
        /// </summary>
        public string ReleaseId { get; set; }

        /// <summary>
        /// Identifier of the file
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Timestamp at which the file was created
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Timestamp at which the file was last updated
        /// </summary>
        public DateTime? UpdatedAt { get; set; }
    }
}
