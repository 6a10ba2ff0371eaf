using System;

namespace TORBEDOR.License.Api.Data
{
    /// <summary>
    /// A downloadable file of a release.
    /// </summary>
    public class File
    {
        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the download address.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the MD5 check sum of the file.
        /// </summary>
        public string CheckSum { get; set; }

        /// <summary>
        /// Gets the download address as Uri.
        /// </summary>
        public Uri DownloadUrl()
        {
            return new Uri(Url);
        }
    }
}
