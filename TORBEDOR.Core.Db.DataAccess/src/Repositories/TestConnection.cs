/*
 * Checks whether a connection string reaches an existing database. On any failure it logs the
 * error with the password hidden and returns false instead of throwing.
 */
using System;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class TestConnection : ITestDatabaseConnection
    {
        public TestConnection()
        {
        }

        public Boolean IsValidConnection(IDatabaseConnection connection)
        {
            try
            {
                using (var context = DatabaseContext.CreateInstance(connection.ConnectionString))
                {
                    // Exists asks the server whether the database is there, so a reachable server
                    // without that database gives false without an exception.
                    return context.Database.Exists();
                }
            }
            catch (Exception ex)
            {
                Logging.LogHelper.Error("Error occurred while trying to reach the database: <{0}>: {1}",
                    MaskConnectionString(connection.ConnectionString), ex.Message);
                return false;
            }
        }

        private static String MaskConnectionString(String connectionString)
        {
            try
            {
                var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
                // DbConnectionStringBuilder keys are case-insensitive, so both Password=x and
                // PWD=x are found, and each value becomes five asterisks.
                foreach (var key in new[] { "password", "pwd" })
                {
                    if (builder.ContainsKey(key))
                    {
                        builder[key] = "*****";
                    }
                }

                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // A string the builder cannot parse is logged as empty, so no part of it reaches
                // the log.
                return String.Empty;
            }
        }
    }
}
