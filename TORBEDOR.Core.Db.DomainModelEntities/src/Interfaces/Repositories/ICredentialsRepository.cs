/*
 * Credentials repository. It returns one record for an application and client pair, or every
 * record for a client as a list, plus a typed query, single or batch save, and batch delete.
 */
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ICredentialsRepository
    {
        Credentials GetCredentials(int applicationId, int clientId);

        List<Credentials> GetCredentials(int clientId);

        IQueryable<Credentials> LoadAll();

        void Save(IList<Credentials> credentials);

        void Save(Credentials credential);

        void Delete(IList<Credentials> credentials);
    }
}
