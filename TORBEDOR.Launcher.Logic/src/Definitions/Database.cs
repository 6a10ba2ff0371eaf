namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Exposes all database definitions that are needed
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Default connection string to the licensing DB
        /// </summary>
        public const string DefaultConnectionString =
            "Data Source=XXX;Initial Catalog=XXX;Persist Security Info=True;User ID=XXX; password=XXX";

        /// <summary>
        /// Database provider name. Default is System.Data.SqlClient.
        /// </summary>
        public const string DefaultConnectionStringProviderName = "System.Data.SqlClient";
    }
}
