/*
 * Reads, saves and deletes InputType rows. LoadAll returns a live query ordered by id, with
 * SourceType eagerly loaded, on a context kept per guid. Delete and Save each open a short-lived
 * context and commit their whole list in one SaveChanges. CheckIfInUse reports whether any
 * InputDef refers to one of the given types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.Entity;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using System.Data.Entity.Migrations;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class InputTypeRepository : BaseRepository, IInputTypeRepository
    {
        public InputTypeRepository(string connectionString) : base(connectionString)
        {
        }

        public IQueryable LoadAll(Guid contextGuid, string filter)
        {
            // The context stored earlier under this guid and method name is disposed first, so the
            // returned query stays bound to the new context until the next LoadAll with the same
            // guid.
            DisposeDbContext(contextGuid, MethodBase.GetCurrentMethod().Name);
            return GetDbContext(contextGuid, methodName: MethodBase.GetCurrentMethod().Name).InputTypes
                .Include(item => item.SourceType)
                .OrderBy(t => t.InputTypeId);
        }

        public void Delete(IList<InputType> inputTypes)
        {
            using (var context = GetDbContext())
            {
                foreach (var inputType in inputTypes)
                {
                    // Each row is looked up again by id in this context, so instances loaded
                    // elsewhere can be removed; ids with no row are passed over.
                    var existingEntity = context.InputTypes.FirstOrDefault(item => item.InputTypeId == inputType.InputTypeId);
                    if (existingEntity != null)
                    {
                        context.InputTypes.Remove(existingEntity);
                    }
                }
                // Every removal is committed together, so a failing delete applies none of them.
                context.SaveChanges();
            }
        }

        public void Save(IList<InputType> list)
        {
            using (var context = GetDbContext())
            {
                foreach (var inputType in list)
                {
                    // Detaching the SourceType keeps AddOrUpdate from adding it to this context as
                    // a new row.
                    DetachEntityFromContext(context, inputType.SourceType);
                    // AddOrUpdate matches on the key InputTypeId, updating that row when it exists
                    // and inserting a new one otherwise.
                    context.InputTypes.AddOrUpdate(inputType);
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Stops at the first selected type referenced by any InputDef; an empty list gives false.
        /// </summary>
        public bool CheckIfInUse(IList<InputType> selectedItems)
        {
            using (var context = GetDbContext())
            {
                foreach (var selectedItem in selectedItems)
                {
                    // One database query per selected item.
                    if (context.InputDefs.Any(item => item.InputTypeId == selectedItem.InputTypeId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
