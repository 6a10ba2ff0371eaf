using System;
using System.Runtime.Serialization;

namespace TORBEDOR.License.Api.Cryptlex.Exceptions
{
    /// <summary>
    /// This is the single exception type that the API and service layers throw and rethrow.
    /// </summary>
    [Serializable]
    public class CryptlexApiException : Exception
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
