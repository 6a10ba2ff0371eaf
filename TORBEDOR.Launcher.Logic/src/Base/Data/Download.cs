/*
 * Describes one release file to fetch: URL, expected MD5 hash, file name.
 */
using System;

namespace TORBEDOR.Launcher.Logic.Base.Data
{
    internal class Download
    {
        public Uri Url { get; set; }

        public string Md5Hash { get; set; }

        public string Name { get; set; }
    }
}
