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
    /// Derived from BaseRepository to provide DataAccess functions for ApplicationVariations
    /// </summary>
    public class ApplicationVariationRepository : BaseRepository, IApplicationVariationRepository
    {
        /// <summary>
        /// Constructs an ApplicationVariationRepository from a connectionString
        /// </summary>
        /// <param name="connectionString">the connection string for the database being affected</param>
        public ApplicationVariationRepository(string connectionString)
            : base(connectionString)
        {

        }

        /// <summary>
        /// Function to load the ApplicationVariation identified by the id passed into it
        /// </summary>
        /// <param name="applicationVariationId">integer key for ApplicationVariation being loaded</param>
        /// <returns>ApplicationVariation with that id (or null if not found)</returns>
        public ApplicationVariation GetApplicationVariationById(int applicationVariationId)
        {
            // Unlike the element and window repositories, this one derives directly from
            // BaseRepository, and GetDbContext is taken from it.
            using (var dbcontext = GetDbContext())
            {
                try
                {
                    // The context closes on return, so lazy navigation properties of the returned
                    // variation cannot be loaded afterwards.
                    return dbcontext.ApplicationVariations.FirstOrDefault(item => item.ApplicationVariationId == applicationVariationId);
                }
                catch (Exception ex)
                {
                    // Errors are logged and turned into null, so null can mean either a missing
                    // row or a failed query.
                    LogHelper.Error(ex.ToString());
                    return null;
                }
            }
        }


        /// <summary>
        /// Sorted list of all ApplicationVarations
        /// </summary>
        /// <returns></returns>
        public IQueryable LoadAll()
        {
            LogHelper.Debug("Loading all ApplicationVarations");
            // The returned query holds an undisposed context and runs only when it is enumerated.
            return GetDbContext().ApplicationVariations.OrderBy(t => t.ApplicationVariationId);
        }

        /// <summary>
        /// Loads a sorted list of ApplicationVariations filtered by ApplicationId
        /// </summary>
        /// <param name="applicationId"></param>
        /// <returns></returns>
        public IQueryable LoadAllWithApplicationId(int applicationId)
        {
            LogHelper.Debug("Loading all ApplicationVarations with applicationId " + applicationId);
            // Variations are filtered by application and ordered by their own id when the query is
            // enumerated.
            return GetDbContext().ApplicationVariations.Where(a => a.ApplicationId == applicationId).OrderBy(t => t.ApplicationVariationId);
        }


        /// <summary>
        /// Inserts or updates all of the ApplicationVariations within the ApplicationVariationEntity list that are sent 
        /// to utilize AddOrUpdate within Entity Framework. AddOrUpdate is currently unable to IDENTITY_INSERT ON 
        /// when appropriate primary key values are passed in... 
        /// Description: http://entityframework.codeplex.com/workItem/list/advanced
        /// ID:	413, 654, 
        /// </summary>
        /// <param name="applicationVariationEntities"></param>
        public void Save(IList<ApplicationVariation> applicationVariationEntities)
        {
            using (var dbcontext = GetDbContext())
            {
                // Records are matched on the primary key, so existing rows are updated and
                // unmatched ones are inserted.
                dbcontext.ApplicationVariations.AddOrUpdate(applicationVariationEntities.ToArray());
                // The whole batch is saved in a single SaveChanges, and any exception reaches the
                // caller.
                dbcontext.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes ApplicationVariations using Entity Framework based on the list of ApplicationVariationEntities provided
        /// </summary>
        /// <param name="applicationVariationEntities"></param>
        public void Delete(IList<ApplicationVariation> applicationVariationEntities)
        {
            using (var dbcontext = GetDbContext())
            {
                foreach (var applicationVariation in applicationVariationEntities)
                {
                    // Each variation is reloaded through this context so that Remove receives a
                    // tracked instance.
                    var itemToRemove = dbcontext.ApplicationVariations.FirstOrDefault(item => item.ApplicationVariationId == applicationVariation.ApplicationVariationId);
                    // Ids that are not found are ignored, so repeating a delete is harmless.
                    if (itemToRemove != null)
                    {
                        dbcontext.ApplicationVariations.Remove(itemToRemove);
                    }
                }
                // All removals are committed together, and an empty list results in no writes.
                dbcontext.SaveChanges();
            }
        }

    }
}
