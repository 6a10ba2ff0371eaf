namespace TORBEDOR.Logging.Logging
{
    /// <summary>
    /// Gathers log text to be stored in a database.
    /// </summary>
    public interface ILogUtil
    {
        bool WriteToDatabase { get; set; }

        void AddLogLine(string text);

        string GetLogForDatabase();
    }
}
