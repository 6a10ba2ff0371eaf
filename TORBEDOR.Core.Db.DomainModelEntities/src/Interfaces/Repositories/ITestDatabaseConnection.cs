/*
 * Contract for checking an IDatabaseConnection, returning a boolean for whether the connection
 * counts as valid.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    #region Using Directives

    using System.Data.SqlClient;

    #endregion Using Directives

    public interface ITestDatabaseConnection
    {
        // ReSharper disable once UnusedParameter.Global
        bool IsValidConnection(IDatabaseConnection connection);
    }
}
