using System;
using System.IO;
using System.Security.Cryptography;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util
{
    /// <summary>
    /// Verifies downloaded files against their check sums.
    /// </summary>
    public class FileCheckSumValidation
    {
        /// <summary>
        /// Compares the MD5 hash of the file with the expected hex string (case is ignored).
        /// </summary>
        /// <returns>False when the file is missing or the hash differs.</returns>
        public bool CheckMd5Hash(string filePath, string md5)
        {
            if (!File.Exists(filePath))
            {
                LogHelper.LogError($"File {filePath} for the check sum validation not found.");
                return false;
            }

            using (var algorithm = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                var hash = BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", string.Empty);
                return string.Equals(hash, md5?.Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
