/*
 * Serializable exception for module configuration failures. The two constructors that take a
 * message pass it to LogHelper.LogError as the object is built, so creating one logs even if it is
 * never thrown; the parameterless and serialization constructors log nothing.
 */
using System;
using System.Runtime.Serialization;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Contract.Exceptions
{
    /// <inheritdoc />

    [Serializable]
    public class ModuleConfigurationException : Exception
    {
        #region Construcors

        /// <inheritdoc />
        public ModuleConfigurationException()
        {
        }

        /// <inheritdoc />
        public ModuleConfigurationException(string message)
            : base(message)
        {
            LogHelper.LogError(message);
        }

        /// <inheritdoc />
        public ModuleConfigurationException(string message, Exception inner)
            : base(message, inner)
        {
            // Only the message text is logged here, not the inner exception.
            LogHelper.LogError(message);
        }

        /// <inheritdoc />
        protected ModuleConfigurationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    } // class ModuleConfigurationException
} // namespace TORBEDOR.Launcher.Contract.Exceptions
