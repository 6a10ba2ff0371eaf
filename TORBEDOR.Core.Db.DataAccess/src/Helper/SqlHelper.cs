/*
 * Runs raw SQL text over a DatabaseContext's underlying connection and returns the rows as a
 * disconnected DataTable. Init must be called first, because it stores the connection string in
 * static state that every call shares. GetDbContext checks that string and builds a fresh context
 * for each query. ExecuteSqlQuery disposes that context once the reader has been loaded.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using TORBEDOR.Logging;

namespace TORBEDOR.Core.Db.DataAccess.Helper
{
    public class SqlHelper
    {
        /// <summary>
        /// All callers and subclasses share this value. It is null until Init runs, and a later
        /// Init call replaces it for every query after that.
        /// </summary>
        protected static string ConnectionString { get; private set; }

        /// <summary>
        ///     Initializes the helper.
        /// </summary>
        public static void Init(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public static DataTable ExecuteSqlQuery(string query, Dictionary<string, object> parameter = null)
        {
            using (var ctx = GetDbContext())
            {
                var result = new DataTable();

                var connection = ctx.Database.Connection;

                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;

                    //If Parameters where submitted, add them
                    if (parameter != null)
                    {
                        foreach (KeyValuePair<string, object> p in parameter)
                        {
                            // This is a plain, case-sensitive substring test that only warns. For
                            // example, a key "@Id" checked against "... WHERE x = @id" logs a
                            // warning, but the parameter is still added.
                            if (!query.Contains(p.Key))
                            {
                                LogHelper.Warn("Parameter \"" + p.Key + "\" is not contained in query.");
                            }

                            var param = command.CreateParameter();
                            param.ParameterName = p.Key;
                            param.Value = p.Value;
                            command.Parameters.Add(param);
                        }
                    }

                    using (DbDataReader rdr = command.ExecuteReader())
                    {
                        // Load copies every row before the reader and the context are disposed, so
                        // the returned table stays usable afterwards.
                        result.Load(rdr);
                    }
                }

                return result;
            }
        }

        protected static DatabaseContext GetDbContext()
        {
            if (ConnectionString == null)
            {
                throw new System.InvalidOperationException("ConnectionString is not specified. Call Init() before usage.");
            }
            return DatabaseContext.CreateInstance(ConnectionString);
        }
    }
}
