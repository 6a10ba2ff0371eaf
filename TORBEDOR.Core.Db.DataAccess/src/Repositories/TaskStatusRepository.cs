/*
 * Reads and writes TaskStatus rows. Most methods open a context in a using block and dispose it
 * before returning, so the entities they return or accept are detached. LoadAll instead builds its
 * query on a context looked up by the caller's guid. Delete does not check references itself;
 * CheckIfInUse tells whether any Task still uses a status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
using System.Data.Entity.Migrations;


namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class TaskStatusRepository : BaseRepository, ITaskStatusRepository
    {
        public TaskStatusRepository(String connectionString)
            : base(connectionString)
        {
        }

        public TaskStatus LoadById(Int32 id)
        {
            using (var context = GetDbContext())
            {
                return context.TaskStatus.FirstOrDefault(item => item.TaskStatusId == id);
            }
        }

        public IQueryable LoadAll(Guid contextGuid, String filter)
        {
            DisposeDbContext(contextGuid, "LoadAll");
            // The context is not disposed here, so the caller can still enumerate the ordered
            // IQueryable after this method returns.
            return GetDbContext(contextGuid, "LoadAll").TaskStatus.OrderBy(t => t.TaskStatusId);
        }

        public void Save(TaskStatus taskStatus)
        {
            using (var context = GetDbContext())
            {
                // AddOrUpdate matches on the primary key: an existing TaskStatusId updates that
                // row, and any other id inserts a new row.
                context.TaskStatus.AddOrUpdate(taskStatus);
                context.SaveChanges();
            }
        }

        public void Delete(IList<TaskStatus> selectedItems)
        {
            using (var context = GetDbContext())
            {
                // Ids not found in the database are skipped, the single SaveChanges below writes
                // all removals together, and an empty list writes nothing.
                foreach (var selectedItem in selectedItems)
                {
                    var dbItem = context.TaskStatus.FirstOrDefault(item => item.TaskStatusId == selectedItem.TaskStatusId);
                    if (dbItem != null)
                    {
                        context.TaskStatus.Remove(dbItem);
                    }
                }

                context.SaveChanges();
            }
        }

        public Boolean CheckIfInUse(IList<TaskStatus> selectedItems)
        {
            using (var context = GetDbContext())
            {
                foreach (var selectedItem in selectedItems)
                {
                    // Returns at the first status some Task uses; an empty list gives false.
                    if (context.Tasks.Any(item => item.TaskStatusId == selectedItem.TaskStatusId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public Boolean CheckIfUnique(TaskStatus taskStatus)
        {
            using (var context = GetDbContext())
            {
                // True only when no stored status has this id.
                return !context.TaskStatus.Any(item => item.TaskStatusId == taskStatus.TaskStatusId);
            }
        }
    }
}
