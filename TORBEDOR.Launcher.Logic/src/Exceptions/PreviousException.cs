using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;

namespace TORBEDOR.Launcher.Logic.Exceptions
{
    /// <summary>
    /// Wraps an exception thrown in a different app domain or different machine and is used
    /// when throwing with <see cref="ExceptionDispatchInfo.Capture">ExceptionDispatchInfo.Capture</see>.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "This type should only exist to wrap another exception as an inner.")]
    [Serializable]
    public sealed class PreviousException : Exception
    {
        internal const string OriginalTypeElementName = "type";
        internal const string MessageElementName = "message";

        /// <summary>
        /// Gets the original type of the exception or, if it could not be resolved in this AppDomain,
        /// it is <see langword="null" /> and <see cref="OriginalTypeName" /> should be checked.
        /// </summary>
        public Type OriginalType { get; }

        /// <summary>
        /// Gets the original type's full name as a string that must always be populated, either directly
        /// or from the <see cref="OriginalType" /> type's <see cref="Type.FullName" />.
        /// </summary>
        public string OriginalTypeName { get; }

        /// <summary>
        /// A type name that cannot be resolved leaves OriginalType null instead of failing the
        /// constructor.
        /// </summary>
        internal PreviousException(string originalTypeName, string message)
            : base(message)
        {
            try
            {
                OriginalType = Type.GetType(originalTypeName);
            }
            catch
            {
                // in the worst case, GetType can throw even when the type name doesn't contain an assembly
            }

            // Prefers the resolved full name and falls back to the given string, so
            // OriginalTypeName is always set when a name is passed in.
            OriginalTypeName = OriginalType?.FullName ?? originalTypeName;
        }
    }
}
