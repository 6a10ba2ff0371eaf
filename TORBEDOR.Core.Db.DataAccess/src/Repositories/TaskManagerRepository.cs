/*
 * Lists, saves, deletes and checks usage of TaskManager rows. LoadAll hands back a deferred query
 * ordered by id, bound to a context kept under the caller's Guid. The other methods each use a
 * context disposed before they return.
 */
namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Linq;

    using TORBEDOR.Core.Db.DomainModelEntities.Entities;
    using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

    public class TaskManagerRepository : BaseRepository, ITaskManagerRepository
    {
        public TaskManagerRepository(string connectionString)
            : base(connectionString)
        {
        }

        public IQueryable LoadAll(Guid contextGuid, string filter)
        {
            // The old context for this Guid is disposed before a new one is obtained, so each load
            // starts fresh. The query executes only when enumerated.
            this.DisposeDbContext(contextGuid, "LoadAll");
            return
                this.GetDbContext(contextGuid, "LoadAll")
                    .TaskManagers.AsQueryable()
                    .OrderBy(t => t.TaskManagerId);
        }
        
        public void Save(TaskManager taskManager)
        {
            using (var context = this.GetDbContext())
            {
                // Inserts the task manager when no row has its key, otherwise updates that row,
                // then commits.
                context.TaskManagers.AddOrUpdate(taskManager);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Ids with no row are skipped.
        /// </summary>
        public void Delete(IList<TaskManager> taskManagers)
        {
            using (DatabaseContext context = this.GetDbContext())
            {
                foreach (TaskManager taskManager in taskManagers)
                {
                    // Reloading by id gives Remove an entity tracked by this context.
                    TaskManager localTaskManager = context.TaskManagers.FirstOrDefault(item => item.TaskManagerId == taskManager.TaskManagerId);
                    if (localTaskManager != null)
                    {
                        context.TaskManagers.Remove(localTaskManager);
                    }
                }

                // All removals in the list are committed together by this single call.
                context.SaveChanges();
            }
        }

        public bool CheckIfInUse(IList<TaskManager> selectedItems)
        {
            using (DatabaseContext context = GetDbContext())
            {
                foreach (TaskManager taskManager in selectedItems)
                {
                    int selectedItemId = taskManager.TaskManagerId;
                    // A task manager counts as in use if any production or any log references it.
                    // Both queries run for every item checked. The method returns at the first
                    // item in use, and an empty list gives false.
                    bool productionExists = context.Productions.Any(item => item.TaskManagerId == selectedItemId);
                    bool logExists = context.Logs.Any(item => item.TaskManagerId == selectedItemId);
                    if (productionExists || logExists)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
