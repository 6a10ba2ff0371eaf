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
    /// Derived from SourceUpdatedNotificationRepository to provide DataAccess functions for ApplicationElements
    /// </summary>
    public class ApplicationElementRepository : SourceUpdatedNotificationRepository<ApplicationElement>, IApplicationElementRepository
    {
        /// <summary>
        /// Constructs an ApplicationElementRepository from a connectionString
        /// </summary>
        /// <param name="connectionString">the connection string for the database being affected</param>
        public ApplicationElementRepository(string connectionString)
            : base(connectionString)
        {
            
        }
        
        /// <summary>
        /// Function to load the ApplicationElement identified by the id passed into it
        /// </summary>
        /// <param name="applicationElementId">integer key for ApplicationElement being loaded</param>
        /// <returns>ApplicationElement with that id (or null if not found)</returns>
        public ApplicationElement GetApplicationElemmentById(int applicationElementId)
        {
            using (var dbcontext = GetDbContext())
            {
                try
                {
                    // The context is disposed on return, so lazy navigation properties of the
                    // returned element cannot be loaded afterwards.
                    return dbcontext.ApplicationElements.FirstOrDefault(item => item.ApplicationElementId == applicationElementId);
                }
                catch (Exception ex)
                {
                    // Any failure, including a lost connection, is logged and reported as null, so
                    // callers cannot tell an error from a missing id.
                    LogHelper.Error(ex.ToString());
                    return null;
                }
            }
        }


        /// <summary>
        /// Sorted list of all ApplicationElements
        /// </summary>
        /// <returns></returns>
        public IQueryable LoadAll()
        {
            LogHelper.Debug("Loading all ApplicationElements");
            // The context is not disposed here, because the returned query runs only when it is
            // enumerated and needs the context open at that moment.
            return GetDbContext().ApplicationElements.OrderBy(t => t.ApplicationElementId);
        }

        /// <summary>
        /// Loads a sorted list of ApplicationElements filtered by WindowId
        /// </summary>
        /// <param name="applicationWindowId"></param>
        /// <returns></returns>
        public IQueryable LoadAllWithApplicationWindowId(int applicationWindowId)
        {
            LogHelper.Debug("Loading all ApplicationElements with WindowId " + applicationWindowId);
            // The filter and the order are applied on the database side when the query is
            // enumerated.
            return GetDbContext().ApplicationElements.Where(a => a.ApplicationWindowId == applicationWindowId).OrderBy(t => t.ApplicationElementId);
        }

        /// <summary>
        /// Inserts or updates all of the ApplicationElements within the ApplicationElementEntity list that are sent 
        /// to utilize AddOrUpdate within Entity Framework. AddOrUpdate is currently unable to IDENTITY_INSERT ON 
        /// when appropriate primary key values are passed in... 
        /// Description: http://entityframework.codeplex.com/workItem/list/advanced
        /// ID:	413, 654, 
        /// </summary>
        /// <param name="applicationElementEntities"></param>
        public void Save(IList<ApplicationElement> applicationElementEntities)
        {
            using (var dbcontext = GetDbContext())
            {
                // AddOrUpdate matches on the primary key, so an element whose key is not yet
                // present is inserted. Per the summary, an explicit key value is not kept on
                // insert for an identity column.
                dbcontext.ApplicationElements.AddOrUpdate(applicationElementEntities.ToArray());
                // All adds and updates are written in one SaveChanges call, and nothing is caught,
                // so a failure reaches the caller.
                dbcontext.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes ApplicationElements using Entity Framework based on the list of ApplicationElementEntities provided
        /// </summary>
        /// <param name="applicationElementEntities"></param>
        public void Delete(IList<ApplicationElement> applicationElementEntities)
        {
            using (var dbcontext = GetDbContext())
            {
                foreach (var applicationElement in applicationElementEntities)
                {
                    // Each element is looked up by id in this context, because Remove needs an
                    // instance that this context tracks.
                    var itemToRemove = dbcontext.ApplicationElements.FirstOrDefault(item => item.ApplicationElementId == applicationElement.ApplicationElementId);
                    // Ids that are not found are skipped silently, so deleting an already deleted
                    // element does nothing.
                    if (itemToRemove != null)
                    {
                        dbcontext.ApplicationElements.Remove(itemToRemove);
                    }
                }
                // All removals are written in a single SaveChanges call after the loop, and an
                // empty list saves nothing.
                dbcontext.SaveChanges();
            }
        }

    }
}
