/*
 * Application repository with lookup by id, a non-generic IQueryable over all rows, batch save and
 * delete, and change notification through SourceUpdated.
 */
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IApplicationRepository  : ISourceUpdatedNotificationRepository
    {
        Application GetApplicationById(int applicationId);

        IQueryable LoadAll();

        void Save(IList<Application> applicationEntities);

        void Delete(IList<Application> applicationEntities);
    }
}
