using System;
using System.Runtime.Serialization;

namespace TORBEDOR.Launcher.Logic.Exceptions
{
    /// <summary>
    /// Exception for launcher Services
    /// </summary>
    /// <seealso cref="System.Exception" />
    [Serializable]
    public class LauncherServiceException : Exception
    {
        /// <summary>
        /// Exception for launcher Services
        /// </summary>
        /// <seealso cref="System.Exception" />
        public LauncherServiceException()
        {
        }

        /// <summary>
        /// Handles launcher service error.
        /// </summary>
        /// <param name="message">The message for exception</param>
        public LauncherServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Handles launcher service error.
        /// </summary>
        /// <param name="message">The message for exception.</param>
        /// <param name="inner">The inner that occured before.</param>
        public LauncherServiceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LauncherServiceException"/> class.
        /// </summary>
        /// <param name="info">The info which contains serialized data.</param>
        /// <param name="context">The context.</param>
        protected LauncherServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
