using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ITaskManagerRepository
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        void Save(TaskManager taskManager);

        /// <summary>
        /// Checks if the TaskManger instance in the list is in use.
        /// </summary>
        /// <param name="selectedItems">a lit of taskmanagers to be removed</param>
        /// <returns>True if any of the TaskManager objects in the list is in use</returns>
        bool CheckIfInUse(IList<TaskManager> selectedItems);

        void Delete(IList<TaskManager> selectedItems);
    }
}
