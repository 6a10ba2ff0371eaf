/*
 * Records how a plugin's initialization ended: a load status, optionally with a message and the
 * exception behind it. The static factories pair each outcome with its enum value, so callers need
 * not set both.
 */
using System;

namespace TORBEDOR.PluginAssembly
{
    /// <summary>
    /// Plugin status, that returned after initialization
    /// </summary>
    public class PluginStatus
    {
        #region Properties
        public PluginLoadStatus LoadStatus { get; }
        
        public string ErrorMessage { get; }

        public Exception Exception { get; }
        #endregion
        
        #region Construction
        public PluginStatus(PluginLoadStatus loadStatus, string errorMessage, Exception exception)
        {
            LoadStatus = loadStatus;
            ErrorMessage = errorMessage;
            Exception = exception;
        }

        /// <summary>
        /// Success carries no message or exception, so both are null. Callers should check
        /// LoadStatus rather than ErrorMessage.
        /// </summary>
        public static PluginStatus Ok()
        {
            return new PluginStatus(PluginLoadStatus.Loaded, null, null);
        }

        /// <summary>
        /// Maps to Crashed, since the enum has no Error member. The exception is optional and
        /// defaults to null.
        /// </summary>
        public static PluginStatus Error(string message, Exception exception = null)
        {
            return new PluginStatus(PluginLoadStatus.Crashed, message, exception);
        }
        
        public static PluginStatus FailedToLoad(string message, Exception exception = null)
        {
            return new PluginStatus(PluginLoadStatus.FailedToLoad, message, exception);
        }
        
        public static PluginStatus InvalidMetadata(string message, Exception exception = null)
        {
            return new PluginStatus(PluginLoadStatus.InvalidMetadata, message, exception);
        }
        
        /// <summary>
        /// Empty also leaves the message and exception null, as Ok does, so only LoadStatus tells
        /// the two apart.
        /// </summary>
        public static PluginStatus Empty()
        {
            return new PluginStatus(PluginLoadStatus.Empty, null, null);
        }
        #endregion
    }
    
    public enum PluginLoadStatus
    {
        Loaded,
        FailedToLoad,
        Crashed,
        Empty,
        InvalidMetadata
    }
}
