using System;
using System.Collections.Generic;
using TORBEDOR.License.Api.Enums;

namespace TORBEDOR.License.Api.Data
{
    /// <summary>
    /// A release of a product or plug-in.
    /// </summary>
    public class Release
    {
        /// <summary>
        /// Gets or sets the version of the release.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Gets or sets the channel of the release.
        /// </summary>
        public ReleaseStateEnum Channel { get; set; }

        /// <summary>
        /// Gets or sets the files of the release.
        /// </summary>
        public List<File> DownloadUris { get; set; } = new List<File>();

        /// <summary>
        /// Gets or sets the address of the help of the release.
        /// </summary>
        public Uri HelpUri { get; set; }
    }
}
