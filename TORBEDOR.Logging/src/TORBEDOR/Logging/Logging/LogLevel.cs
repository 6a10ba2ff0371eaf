namespace TORBEDOR.Logging.Logging
{
    /// <summary>
    /// The level of a log entry.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error
    }
}
