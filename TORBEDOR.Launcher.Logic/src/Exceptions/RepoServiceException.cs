using System;
using System.Runtime.Serialization;

namespace TORBEDOR.Launcher.Logic.Exceptions
{
    /// <summary>
    /// Exception for repo services
    /// </summary>
    /// <seealso cref="System.Exception" />
    [Serializable]
    public class RepoServiceException : Exception
    {
        /// <summary>
        /// Exception for repo services
        /// </summary>
        /// <seealso cref="System.Exception" />
        public RepoServiceException()
        {
        }

        /// <summary>
        /// Handles repo service error.
        /// </summary>
        /// <param name="message">The message for exception</param>
        public RepoServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Handles repo service error.
        /// </summary>
        /// <param name="message">The message for exception.</param>
        /// <param name="inner">The inner that occured before.</param>
        public RepoServiceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepoServiceException"/> class.
        /// </summary>
        /// <param name="info">The info which contains serialized data.</param>
        /// <param name="context">The context.</param>
        protected RepoServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
