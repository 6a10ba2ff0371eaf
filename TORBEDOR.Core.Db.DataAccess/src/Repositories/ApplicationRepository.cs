/*
 * Reads, lists, saves and deletes Application rows. Lookups, saves and deletes each open their own
 * context and dispose it, while the listing returns a query over a context it leaves open.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;

using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

using TORBEDOR.Logging;

#endregion

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class ApplicationRepository : SourceUpdatedNotificationRepository<Application>, IApplicationRepository
    {
        public ApplicationRepository(String connectionString) : base(connectionString) { }
        /// <summary>
        /// Returns the first Application whose ApplicationId matches, or null when none does. A
        /// query failure is logged and also yields null.
        /// </summary>
        public Application GetApplicationById(Int32 applicationId)
        {
            using (var context = GetDbContext())
            {
                try
                {
                    return context.Applications.FirstOrDefault(item => item.ApplicationId == applicationId);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                    return null;
                }
            }
        }
        public System.Linq.IQueryable LoadAll()
        {
            LogHelper.Debug("Loading all Applications");
            // The context is not disposed here, so the ordered query can run when the caller
            // enumerates it later.
            return GetDbContext().Applications.OrderBy(t => t.ApplicationId);
        }
        public void Save(IList<Application> applicationEntities)
        {
            using (var context = GetDbContext())
            {
                // AddOrUpdate matches each entity by key, inserting new ones and updating existing
                // ones. One SaveChanges then writes the whole list.
                context.Applications.AddOrUpdate(applicationEntities.ToArray());
                context.SaveChanges();
            }
        }
        public void Delete(IList<Application> applications)
        {
            using (var context = GetDbContext())
            {
                foreach (var application in applications)
                {
                    // Each entity is reloaded by ApplicationId before removal, and ids with no row
                    // are skipped. All removals commit together below.
                    var entity = context.Applications.FirstOrDefault(item => item.ApplicationId == application.ApplicationId);
                    if (entity != null)
                        context.Applications.Remove(entity);
                }
                context.SaveChanges();
            }
        }
    }
}
