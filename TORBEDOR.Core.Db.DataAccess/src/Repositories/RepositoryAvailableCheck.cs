/*
 * Tests whether the database can be reached and whether its recorded schema version matches the
 * one the application expects. Each check uses its own disposed context and reports the outcome as
 * a boolean, with a log entry.
 */
namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    using System.Data;
    using System.Data.Common;
    using System.Linq;

    using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
    using TORBEDOR.Logging;

    public class RepositoryAvailableCheck : BaseRepository, IRepositoryAvailableCheck
    {
        public RepositoryAvailableCheck(string connectionString)
            : base(connectionString)
        {
        }

        public bool CheckIfAvailableRepository()
        {
            using (var context = this.GetDbContext())
            {
                LogHelper.Info("Checking for a database connection");
                // Limits commands on this context to 10 seconds.
                context.Database.CommandTimeout = 10;
                DbConnection connection = context.Database.Connection;
                try
                {
                    connection.Open();
                    connection.Close();
                    return true;
                }
                catch
                {
                    LogHelper.Error("Database connection string is not valid or the server is not available:<<" + connection.DataSource + ">>");
                    return false;
                }
            }
        }

        public bool CheckDatabaseVersion(string version)
        {
            using (var context = this.GetDbContext())
            {
                LogHelper.Debug("Check if database version is the same with the one that the application requires.");
                // Takes the row with the highest HiVersion, breaking ties by the highest
                // LoVersion.
                var dbVersion = context.DbVersions.OrderByDescending(item => item.HiVersion).ThenByDescending(item => item.LoVersion).FirstOrDefault();
                if (dbVersion == null)
                {
                    LogHelper.Info("There is no DB Version set in the db. We consider to not be ok. Please check DBVersion table.");
                    return false;
                }

                // Null parts count as 0, and the comparison is an exact string match. For example,
                // Hi 3 with Lo null gives "3.0", which matches "3.0" but not "3" or "3.00".
                var ok = string.Equals(string.Format("{0}.{1}", dbVersion.HiVersion ?? 0, dbVersion.LoVersion ?? 0), version);
                LogHelper.Info(string.Format("The DB version is{0}the same with the required one - {1}.", ok ? " " : " NOT ", dbVersion));
                return ok;
            }
        }
    }
}
