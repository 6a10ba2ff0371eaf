using System;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ITaskRepository : IBaseRepository
    {
        Task GetTaskByTaskId(int taskId);
        string GetInputDataByTaskId(int taskId);

        void Save(Task task, bool checkDiversity);

        void Save(IEnumerable<Entities.Task> tasks, bool checkDiversity);

        /// <summary>
        /// Creates a new task based on passed parameters.
        /// </summary>
        /// <param name="taskTypeId"></param>
        /// <param name="processorId"></param>
        /// <param name="source"></param>
        /// <param name="executionDate"></param>
        /// <param name="taskStatusId"></param>
        /// <param name="inputData"></param>
        /// <param name="priority"></param>
        /// <param name="retries"></param>
        /// <param name="diversity"></param>
        /// <param name="redoable"></param>
        /// <param name="checkDiversity"></param>
        void CreateTask(int taskTypeId, int processorId, string source, DateTime executionDate, int taskStatusId = 1, string inputData = "", short priority = 1, int retries = 0, string diversity = null, bool redoable = true, bool checkDiversity = true);
    }
}
