/*
 * Application window repository mirroring the element one: lookup by id, non-generic queries over
 * all windows or those of one application, batch save and delete, and SourceUpdated notification.
 */
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IApplicationWindowRepository : ISourceUpdatedNotificationRepository
    {
        ApplicationWindow GetApplicationWindowById(int applicationWindowId);

        IQueryable LoadAll();

        IQueryable LoadAllWithApplicationId(int applicationId);

        void Save(IList<ApplicationWindow> applicationWindowEntities);

        void Delete(IList<ApplicationWindow> applicationWindowEntities);
    }
}
