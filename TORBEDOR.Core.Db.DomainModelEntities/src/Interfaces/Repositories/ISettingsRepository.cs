/*
 * Settings source exposing an address string and the configured database connections as
 * IDatabaseConnection objects.
 */
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ISettingsRepository
    {
        string GetAddress();

        IEnumerable<IDatabaseConnection> GetDatabaseConnections();

    }
}
