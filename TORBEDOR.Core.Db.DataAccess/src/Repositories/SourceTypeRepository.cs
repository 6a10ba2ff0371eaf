/*
 * Provides listing, saving, batch deletion and in-use checks for SourceType rows. LoadAll returns
 * a deferred, ordered query bound to a context kept under the caller's Guid. Save and Delete each
 * open their own context and commit with one SaveChanges.
 */
namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Linq;

    using TORBEDOR.Core.Db.DomainModelEntities.Entities;
    using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

    public class SourceTypeRepository : BaseRepository, ISourceTypeRepository
    {
        public SourceTypeRepository(string connectionString)
            : base(connectionString)
        {
        }

        public IQueryable LoadAll(Guid contextGuid, string filter)
        {
            // Disposing the context held under this Guid before getting a new one means repeated
            // calls do not reuse stale tracked entities. The returned query runs only when
            // enumerated.
            this.DisposeDbContext(contextGuid, "LoadAll");
            return
                this.GetDbContext(contextGuid, "LoadAll")
                    .SourceTypes.AsQueryable()
                    .OrderBy(t => t.SourceTypeId);
        }
        
        public void Save(SourceType sourceType)
        {
            using (var context = this.GetDbContext())
            {
                // AddOrUpdate looks up the row by primary key, inserting it if none exists and
                // updating it otherwise.
                context.SourceTypes.AddOrUpdate(sourceType);
                context.SaveChanges();
            }
        }

        public void Delete(IList<SourceType> sourceTypes)
        {
            using (DatabaseContext context = this.GetDbContext())
            {
                foreach (SourceType sourceType in sourceTypes)
                {
                    // Each item is reloaded so that Remove acts on an entity tracked by this
                    // context. Missing ids are skipped.
                    SourceType localSourceType = context.SourceTypes.FirstOrDefault(item => item.SourceTypeId == sourceType.SourceTypeId);
                    if (localSourceType != null)
                    {
                        context.SourceTypes.Remove(localSourceType);
                    }
                }

                context.SaveChanges();
            }
        }

        /// <summary>
        ///     This tells you if that source type is in use
        /// </summary>
        /// <param name="selectedItems">
        ///     The selected item.
        /// </param>
        /// <returns>
        ///     Returns true if it is in use.
        /// </returns>
        public bool CheckIfInUse(IList<SourceType> selectedItems)
        {
            using (DatabaseContext context = this.GetDbContext())
            {
                foreach (SourceType selectedItem in selectedItems)
                {
                    int selectedItemId = selectedItem.SourceTypeId;
                    // A source type is in use when any InputType references it. The loop stops at
                    // the first match, and an empty list gives false.
                    if (context.InputTypes.Any(item => item.SourceTypeId == selectedItemId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
