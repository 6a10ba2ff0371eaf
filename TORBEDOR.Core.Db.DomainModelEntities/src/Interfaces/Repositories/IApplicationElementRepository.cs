/*
 * Repository for application elements. It fetches one element by id, queries all elements or those
 * of one window through a non-generic IQueryable, and saves or deletes in batches. It also
 * inherits the SourceUpdated event.
 */
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IApplicationElementRepository : ISourceUpdatedNotificationRepository
    {
        ApplicationElement GetApplicationElemmentById(int applicationElementId);

        IQueryable LoadAll();

        IQueryable LoadAllWithApplicationWindowId(int applicationWindowId);

        void Save(IList<ApplicationElement> applicationElementEntities);

        void Delete(IList<ApplicationElement> applicationElementEntities);
    }
}
