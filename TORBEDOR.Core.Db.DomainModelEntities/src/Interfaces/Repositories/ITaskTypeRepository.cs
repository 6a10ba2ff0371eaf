using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ITaskTypeRepository
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        string GetTaskTypeDescription(int taskTypeId);

        int GetTaskTypeDefaultPriority(int taskTypeId);

        void Save(TaskType taskType);

        void Delete(IList<TaskType> taskTypes);

        /// <summary>
        /// Determinates if the selectedItem is in Use.
        /// </summary>
        /// <param name="selectedItems">List of taskTypes</param>
        /// <returns>Return False if selectedItem is not in use. Return True if selectedItem is in use.</returns>
        bool CheckIfInUse(IList<TaskType> selectedItems);

        List<TaskType> GetAllTaskTypes(Guid contextGuid);

    }
}
