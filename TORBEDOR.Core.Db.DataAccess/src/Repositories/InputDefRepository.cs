/*
 * Loads, saves and deletes InputDef rows, each of which refers to a task type, an input type, a
 * data collector and a processor. LoadAll returns an unexecuted query ordered by InputDefId, with
 * those four references loaded along with each row. Save and Delete each work on a whole list in
 * one context and commit it with a single SaveChanges call.
 */
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Reflection;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class InputDefRepository : BaseRepository, IInputDefRepository
    {
        public InputDefRepository(string connectionString) : base(connectionString)
        {
        }

        public IQueryable LoadAll(Guid contextGuid, string filter)
        {
            DisposeDbContext(contextGuid, MethodBase.GetCurrentMethod().Name);
            // DisposeDbContext and GetDbContext receive the same guid and the method name
            // "LoadAll", and the query runs only when enumerated.
            return GetDbContext(contextGuid, methodName: MethodBase.GetCurrentMethod().Name).InputDefs
                .Include(item => item.TaskType)
                .Include(item => item.DataCollector)
                .Include(item => item.Processor)
                .Include(item => item.InputType)
                .OrderBy(t => t.InputDefId);
        }

        /// <summary>
        /// Ids with no row are skipped, and an empty list commits nothing.
        /// </summary>
        public void Delete(IList<InputDef> inputDefs)
        {
            using (var context = GetDbContext())
            {
                foreach (var inputDef in inputDefs)
                {
                    var existingEntity = context.InputDefs.FirstOrDefault(item => item.InputDefId == inputDef.InputDefId);
                    if (existingEntity != null)
                    {
                        context.InputDefs.Remove(existingEntity);
                    }
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// For each item, its four references are passed to DetachEntityFromContext on this same
        /// context before AddOrUpdate, which matches the InputDef on its key.
        /// </summary>
        public void Save(IList<InputDef> list)
        {
            using (var context = GetDbContext())
            {
                foreach (var inputDef in list)
                {
                    DetachEntities(context, inputDef);
                    context.InputDefs.AddOrUpdate(inputDef);
                }
                context.SaveChanges();
            }
        }

        private void DetachEntities(DatabaseContext context, InputDef inputDef)
        {
            DetachEntityFromContext(context, inputDef.TaskType);
            DetachEntityFromContext(context, inputDef.InputType);
            DetachEntityFromContext(context, inputDef.DataCollector);
            DetachEntityFromContext(context, inputDef.Processor);
        }
    }
}
