using System;
using System.Security.Cryptography;
using System.Text;
using TORBEDOR.Logging;

namespace TORBEDOR.Wpf.Common.UI.Security
{
    /// <summary>
    /// Encrypts the passwords kept in the configuration files for the current user (Windows data protection), so a
    /// stored password is readable only by the user who stored it. The cipher text is base64.
    /// </summary>
    public class CryptoHelper
    {
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes(typeof(CryptoHelper).FullName);

        /// <summary>
        /// Encrypts a text; null or empty gives an empty string.
        /// </summary>
        /// <param name="plainText">The text.</param>
        /// <returns>The cipher text.</returns>
        public string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            var cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), Entropy,
                DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(cipher);
        }

        /// <summary>
        /// Decrypts a text that Encrypt gave; null or empty gives an empty string, and a text that cannot be
        /// decrypted is logged and gives an empty string.
        /// </summary>
        /// <param name="cipherText">The cipher text.</param>
        /// <returns>The text.</returns>
        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            try
            {
                var plain = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), Entropy,
                    DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                LogHelper.LogError($"Could not decrypt a stored password: {e.Message}");
                return string.Empty;
            }
        }
    }
}
