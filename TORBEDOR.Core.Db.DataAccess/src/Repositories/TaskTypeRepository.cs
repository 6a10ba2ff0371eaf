/*
 * Reads and writes TaskType rows and looks up single fields by id. The lookups, Save, Delete and
 * CheckIfInUse each use a context that is disposed before they return. LoadAll and GetAllTaskTypes
 * instead get a context by the caller's guid, both under the same LoadAll name. CheckIfInUse
 * reports whether any Task refers to one of the given types, a check that Delete does not make
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
using System.Data.Entity.Migrations;


namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class TaskTypeRepository : BaseRepository, ITaskTypeRepository
    {
        public TaskTypeRepository(String connectionString)
            : base(connectionString)
        {
        }

        public String GetTaskTypeDescription(Int32 taskTypeId)
        {
            using (var context = GetDbContext())
            {
                TaskType taskType = context.TaskTypes.FirstOrDefault(item => item.TaskTypeId == taskTypeId);
                // The description is null when no type has this id.
                return taskType?.Description;
            }
        }

        public Int32 GetTaskTypeDefaultPriority(Int32 taskTypeId)
        {
            using (var context = GetDbContext())
            {
                TaskType taskType = context.TaskTypes.FirstOrDefault(item => item.TaskTypeId == taskTypeId);
                return taskType.DefaultPriority;
            }
        }

        public IQueryable LoadAll(Guid contextGuid, String filter)
        {
            DisposeDbContext(contextGuid, "LoadAll");
            // The query stays lazy and its context is not disposed here, so the caller enumerates
            // it later.
            return GetDbContext(contextGuid, "LoadAll").TaskTypes.OrderBy(t => t.TaskTypeId);
        }

        public List<TaskType> GetAllTaskTypes(Guid contextGuid)
        {
            DisposeDbContext(contextGuid, "LoadAll");
            // ToList runs the query at once and returns every type in no set order, whereas
            // LoadAll orders by id.
            return GetDbContext(contextGuid, "LoadAll").TaskTypes.ToList();
        }

        public void Save(TaskType taskType)
        {
            using (var context = GetDbContext())
            {
                // Inserts when the TaskTypeId is not yet in the table; otherwise it overwrites
                // that row.
                context.TaskTypes.AddOrUpdate(taskType);
                context.SaveChanges();
            }
        }

        public void Delete(IList<TaskType> taskTypes)
        {
            using (var context = GetDbContext())
            {
                // Missing ids are skipped, and one SaveChanges writes all the removals together.
                foreach (var taskType in taskTypes)
                {
                    var dbItem = context.TaskTypes.FirstOrDefault(item => item.TaskTypeId == taskType.TaskTypeId);
                    if (dbItem != null)
                    {
                        context.TaskTypes.Remove(dbItem);
                    }
                }

                context.SaveChanges();
            }
        }

        public Boolean CheckIfInUse(IList<TaskType> taskTypes)
        {
            using (var context = GetDbContext())
            {
                foreach (var taskType in taskTypes)
                {
                    // Returns at the first type that a Task refers to; an empty list gives false.
                    if (context.Tasks.Any(item => item.TaskTypeId == taskType.TaskTypeId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
