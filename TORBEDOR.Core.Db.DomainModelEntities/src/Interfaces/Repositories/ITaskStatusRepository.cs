/*
 * Task status repository with load by id, a non-generic query by context Guid and filter, single
 * save, batch delete, and in-use and uniqueness checks. TaskStatus here is the entity type, since
 * System.Threading.Tasks is not imported.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
// ReSharper disable UnusedMemberInSuper.Global

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ITaskStatusRepository
    {
        // ReSharper disable once UnusedMember.Global
        TaskStatus LoadById(int id);

        IQueryable LoadAll(Guid contextGuid, string filter);

        void Save(TaskStatus taskStatus);

        void Delete(IList<TaskStatus> selectedItems);

        bool CheckIfInUse(IList<TaskStatus> selectedItems);

        bool CheckIfUnique(TaskStatus taskStatus);
    }
}
