using System;
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
using TORBEDOR.Logging;
using System.Data.Entity.Migrations;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    /// <summary>
    /// Derived from SourceUpdatedNotificationRepository to provide DataAccess functions for ApplicationWindows
    /// </summary>
    public class ApplicationWindowRepository : SourceUpdatedNotificationRepository<ApplicationWindow>, IApplicationWindowRepository
    {
        /// <summary>
        /// Constructs an ApplicationWindowRepository from a connectionString
        /// </summary>
        /// <param name="connectionString">the connection string for the database being affected</param>
        public ApplicationWindowRepository(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Function to load the ApplicationWindow identified by the id passed into it
        /// </summary>
        /// <param name="applicationWindowId">integer key for ApplicationWindow being loaded</param>
        /// <returns>ApplicationWindow with that id (or null if not found)</returns>
        public ApplicationWindow GetApplicationWindowById(int applicationWindowId)
        {
            using (var dbcontext = GetDbContext())
            {
                try
                {
                    // The context is disposed on return, so lazy navigation properties of the
                    // returned window cannot be loaded afterwards.
                    return dbcontext.ApplicationWindows.FirstOrDefault(item => item.ApplicationWindowId == applicationWindowId);
                }
                catch (Exception ex)
                {
                    // Any exception is logged and returned as null, the same result as an unknown
                    // id.
                    LogHelper.Error(ex.ToString());
                    return null;
                }
            }
        }


        /// <summary>
        /// Sorted list of all ApplicationWindows
        /// </summary>
        /// <returns></returns>
        public IQueryable LoadAll()
        {
            LogHelper.Debug("Loading all ApplicationWindows");
            // The context is left open on purpose, because the deferred query needs it when it is
            // enumerated later.
            return GetDbContext().ApplicationWindows.OrderBy(t => t.ApplicationWindowId);
        }

        /// <summary>
        /// Loads a sorted list of ApplicationWindows filtered by ApplicationId
        /// </summary>
        /// <param name="applicationId"></param>
        /// <returns></returns>
        public IQueryable LoadAllWithApplicationId(int applicationId)
        {
            LogHelper.Debug("Loading all ApplicationWindow with applicationId " + applicationId);
            // The query runs only when it is enumerated, and it returns windows of the given
            // application ordered by id.
            return GetDbContext().ApplicationWindows.Where(a => a.ApplicationId == applicationId).OrderBy(t => t.ApplicationWindowId);
        }

        /// <summary>
        /// Inserts or updates all of the ApplicationWindows within the ApplicationWindowEntity list that are sent 
        /// to utilize AddOrUpdate within Entity Framework. AddOrUpdate is currently unable to IDENTITY_INSERT ON 
        /// when appropriate primary key values are passed in... 
        /// Description: http://entityframework.codeplex.com/workItem/list/advanced
        /// ID:	413, 654, 
        /// </summary>
        /// <param name="applicationWindowEntities"></param>
        public void Save(IList<ApplicationWindow> applicationWindowEntities)
        {
            using (var dbcontext = GetDbContext())
            {
                // AddOrUpdate compares primary keys, so windows whose keys are already stored are
                // updated and the others are inserted.
                dbcontext.ApplicationWindows.AddOrUpdate(applicationWindowEntities.ToArray());
                // Exceptions are not caught here, so a failed save propagates to the caller.
                dbcontext.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes ApplicationWindows using Entity Framework based on the list of ApplicationWindowEntities provided
        /// </summary>
        /// <param name="applicationWindowEntities"></param>
        public void Delete(IList<ApplicationWindow> applicationWindowEntities)
        {
            using (var dbcontext = GetDbContext())
            {
                foreach (var applicationWindow in applicationWindowEntities)
                {
                    // The window is loaded into this context first, because Remove accepts only
                    // entities tracked by the same context.
                    var itemToRemove = dbcontext.ApplicationWindows.FirstOrDefault(item => item.ApplicationWindowId == applicationWindow.ApplicationWindowId);
                    // Windows whose id no longer exists are skipped instead of raising an error.
                    if (itemToRemove != null)
                    {
                        dbcontext.ApplicationWindows.Remove(itemToRemove);
                    }
                }
                // Removals are batched into this one SaveChanges, and an empty list leads to no
                // database writes.
                dbcontext.SaveChanges();
            }
        }

    }
}
