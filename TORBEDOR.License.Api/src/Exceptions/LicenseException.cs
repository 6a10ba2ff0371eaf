using System;
using System.Runtime.Serialization;

namespace TORBEDOR.License.Api.Exceptions
{
    /// <summary>
    /// A failure of the licence service.
    /// </summary>
    [Serializable]
    public class LicenseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseException"/> class.
        /// </summary>
        public LicenseException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseException"/> class.
        /// </summary>
        public LicenseException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseException"/> class.
        /// </summary>
        public LicenseException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseException"/> class from serialized data.
        /// </summary>
        protected LicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
