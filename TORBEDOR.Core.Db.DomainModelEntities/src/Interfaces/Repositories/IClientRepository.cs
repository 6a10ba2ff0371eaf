/*
 * Client repository built on IBaseRepository. It provides queries scoped by a context Guid and id
 * lists for all, active or process-bound clients. It also offers single and batch save and delete,
 * a reference check before deletion, and lookup by identification expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IClientRepository : IBaseRepository
    {
        /// <summary>
        /// The Guid names the context that the inherited DisposeContext later releases.
        /// </summary>
        IQueryable<Client> LoadAll(Guid contextGuid, string filter);

        List<int> LoadClientIDs();

        List<int> LoadActiveClientIDs();

        List<int> LoadActiveClientForProcessIDs(int processid);

        List<int> LoadClientForProcessIDs(int processid);

        IList<Client> LoadAllWithFullProductionInformation(Guid contextGuid); 

        void Save(List<Client> list);

        void Save(Client client);

        void Delete(IList<Client> selectedClients);

        void Delete(Client client);

        /// <summary>
        /// Checks if the clients are referenced to some other tasks
        /// </summary>
        /// <param name="clients"></param>
        /// <returns></returns>
        bool CheckIfClientIsReferenced(IList<Client> clients);

        Client GetClientFromIdentificationExpression(string identificationExpression);
    }
}
