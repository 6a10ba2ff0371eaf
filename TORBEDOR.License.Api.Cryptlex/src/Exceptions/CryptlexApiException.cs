using System;
using System.Runtime.Serialization;
using TORBEDOR.License.Api.Exceptions;

namespace TORBEDOR.License.Api.Cryptlex.Exceptions
{
    /// <summary>
    /// This is the single exception type that the API and service layers throw and rethrow. It is a
    /// LicenseException, which the callers of ILicenseService catch.
    /// </summary>
    [Serializable]
    public class CryptlexApiException : LicenseException
    {
        /// <inheritdoc />
        public CryptlexApiException()
        {
        }

        /// <inheritdoc />
        public CryptlexApiException(string message) : base(message)
        {
        }

        /// <inheritdoc />
        public CryptlexApiException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <inheritdoc />
        protected CryptlexApiException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
