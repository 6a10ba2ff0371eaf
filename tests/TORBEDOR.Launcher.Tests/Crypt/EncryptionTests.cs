using System;
using System.Security.Cryptography;
using System.Text;
using TORBEDOR.Core.Crypt;
using Xunit;

namespace TORBEDOR.Launcher.Tests.Crypt
{
    /// <summary>
    /// Values written encrypted (module connection strings, TORBEDOR.Core.Db.DomainModelEntities database connection settings) are read back with Decrypt.
    /// </summary>
    public class EncryptionTests
    {
        [Fact]
        public void Decrypt_WithSameKey_GivesPlainTextBack()
        {
            const string plain = "Data Source=127.0.0.1,1433;Initial Catalog=CoreDb;User ID=sa;Password=p@ss;";
            // The way ModuleConfigurationBase stores a connection string: base64 of the text, then encrypted.
            var value = Convert.ToBase64String(Encoding.UTF8.GetBytes(plain));
            var cipher = Encryption.Encrypt(value, "first key");

            Assert.NotEqual(value, cipher);
            Assert.Equal(plain, Encoding.UTF8.GetString(Convert.FromBase64String(Encryption.Decrypt(cipher, "first key"))));
        }

        [Fact]
        public void Decrypt_WithWrongKey_DoesNotGivePlainTextBack()
        {
            var cipher = Encryption.Encrypt("secret password", "first key");

            Assert.ThrowsAny<CryptographicException>(() => Encryption.Decrypt(cipher, "second key"));
            Assert.ThrowsAny<CryptographicException>(() => Encryption.Decrypt(cipher, string.Empty));
        }
    }
}
