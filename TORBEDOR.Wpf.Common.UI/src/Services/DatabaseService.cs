/*
 * Builds a SQL Server connection string from an environment's connection details and reports
 * whether a connection opens within a fixed timeout, logging the reason when it does not.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using TORBEDOR.Logging;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Wpf.Common.UI.Services
{
    /// <summary>
    /// Tests connections to an environment's SQL Server database.
    /// </summary>
    public class DatabaseService : IDatabaseService
    {
        /// <summary>Seconds to wait for the server before the test fails.</summary>
        public const int ConnectTimeoutSeconds = 10;

        /// <inheritdoc />
        public async Task<bool> TestDbConnectionAsync(SqlConnectionData connectionDetails)
        {
            // Null fields become empty strings rather than being passed on, and the fixed timeout
            // ends a test against an unreachable server after ten seconds.
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = connectionDetails.DataSource ?? string.Empty,
                InitialCatalog = connectionDetails.DatabaseName ?? string.Empty,
                IntegratedSecurity = connectionDetails.IntegratedSecurity,
                ConnectTimeout = ConnectTimeoutSeconds
            };

            // User name and password are set only for SQL authentication; with integrated security
            // the stored credentials stay out of the connection string.
            if (!connectionDetails.IntegratedSecurity)
            {
                builder.UserID = connectionDetails.Username ?? string.Empty;
                builder.Password = connectionDetails.Password ?? string.Empty;
            }

            try
            {
                using (var connection = new SqlConnection(builder.ConnectionString))
                {
                    // Opening is the whole test: no command runs, and disposing the connection
                    // closes it again before the result returns.
                    await connection.OpenAsync().ConfigureAwait(false);
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any failure to open, timeouts included, ends as false after logging; the message
                // names the database and server but not the credentials.
                LogHelper.LogError($"Could not connect to database {connectionDetails.DatabaseName} on "
                                   + $"{connectionDetails.DataSource}: {e.Message}");
                return false;
            }
        }
    }
}
