using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TORBEDOR.Core.Crypt
{
    /// <summary>
    /// Encrypts and decrypts strings with a key string (AES-256-CBC, key and MAC key derived from the key string
    /// with PBKDF2 and a random salt, random IV, HMAC-SHA256 over salt, IV and cipher text; base64 output).
    /// </summary>
    public static class Encryption
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int MacSize = 32;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        /// <summary>
        /// Encrypts a text with a key.
        /// </summary>
        /// <param name="plain">The text to encrypt (null gives null).</param>
        /// <param name="key">The key.</param>
        /// <returns>The cipher text, base64 encoded.</returns>
        public static string Encrypt(string plain, string key)
        {
            if (plain == null)
            {
                return null;
            }

            var salt = RandomBytes(SaltSize);
            var iv = RandomBytes(IvSize);
            DeriveKeys(key, salt, out var aesKey, out var macKey);

            byte[] cipher;
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(aesKey, iv))
            {
                var plainBytes = Encoding.UTF8.GetBytes(plain);
                cipher = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            }

            var body = salt.Concat(iv).Concat(cipher).ToArray();
            using (var hmac = new HMACSHA256(macKey))
            {
                return Convert.ToBase64String(body.Concat(hmac.ComputeHash(body)).ToArray());
            }
        }

        /// <summary>
        /// Decrypts a text that <see cref="Encrypt"/> gave with the same key.
        /// </summary>
        /// <param name="cipher">The cipher text, base64 encoded (null gives null).</param>
        /// <param name="key">The key.</param>
        /// <returns>The plain text.</returns>
        /// <exception cref="CryptographicException">The key is wrong or the cipher text is damaged.</exception>
        public static string Decrypt(string cipher, string key)
        {
            if (cipher == null)
            {
                return null;
            }

            byte[] data;
            try
            {
                data = Convert.FromBase64String(cipher);
            }
            catch (FormatException exception)
            {
                throw new CryptographicException("The cipher text is not valid.", exception);
            }

            if (data.Length < SaltSize + IvSize + MacSize)
            {
                throw new CryptographicException("The cipher text is not valid.");
            }

            var salt = data.Take(SaltSize).ToArray();
            var iv = data.Skip(SaltSize).Take(IvSize).ToArray();
            var body = data.Take(data.Length - MacSize).ToArray();
            var mac = data.Skip(data.Length - MacSize).ToArray();
            DeriveKeys(key, salt, out var aesKey, out var macKey);

            using (var hmac = new HMACSHA256(macKey))
            {
                var expected = hmac.ComputeHash(body);
                var difference = 0;
                for (var i = 0; i < MacSize; i++)
                {
                    difference |= expected[i] ^ mac[i];
                }

                if (difference != 0)
                {
                    throw new CryptographicException("The key is wrong or the cipher text is damaged.");
                }
            }

            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(aesKey, iv))
            {
                var offset = SaltSize + IvSize;
                var plainBytes = decryptor.TransformFinalBlock(body, offset, body.Length - offset);
                return Encoding.UTF8.GetString(plainBytes);
            }
        }

        private static void DeriveKeys(string key, byte[] salt, out byte[] aesKey, out byte[] macKey)
        {
            using (var deriveBytes = new Rfc2898DeriveBytes(key ?? string.Empty, salt, Iterations))
            {
                aesKey = deriveBytes.GetBytes(KeySize);
                macKey = deriveBytes.GetBytes(KeySize);
            }
        }

        private static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return bytes;
        }
    }
}
