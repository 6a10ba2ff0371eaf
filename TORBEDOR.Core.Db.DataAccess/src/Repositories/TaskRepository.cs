using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
using TORBEDOR.Logging;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    /// <summary>
    /// Reads, saves and queues rows of the Task table.
    /// </summary>
    public class TaskRepository : BaseRepository, ITaskRepository
    {
        /// <summary>
        /// Task statuses in which a task still waits or is being worked on. A new task whose
        /// diversity matches one of these is a duplicate.
        /// </summary>
        private static readonly List<int> OpenTaskStatusIds = new List<int>
        {
            Status<PendingStatus>.Instance.TaskStatusId,
            Status<RunningStatus>.Instance.TaskStatusId,
            Status<InitializingStatus>.Instance.TaskStatusId,
            Status<AssignedStatus>.Instance.TaskStatusId,
            Status<DelayedStatus>.Instance.TaskStatusId
        };

        public TaskRepository(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Loads the task with its type and status, or null when no task has this id.
        /// </summary>
        public Task GetTaskByTaskId(int taskId)
        {
            using (var context = GetDbContext())
            {
                return context.Tasks
                    .Include(item => item.TaskType)
                    .Include(item => item.TaskStatus)
                    .FirstOrDefault(item => item.TaskId == taskId);
            }
        }

        /// <summary>
        /// Reads only the input data of a task, through the context that maps that column alone.
        /// Null when no task has this id.
        /// </summary>
        public string GetInputDataByTaskId(int taskId)
        {
            using (var context = GetLazyDataDbContext())
            {
                var taskInputData = context.TaskInputData.FirstOrDefault(item => item.TaskId == taskId);
                return taskInputData?.Data;
            }
        }

        public void Save(Task task, bool checkDiversity)
        {
            Save(new[] { task }, checkDiversity);
        }

        /// <summary>
        /// Inserts new tasks (TaskId 0) and updates stored ones in one SaveChanges. With
        /// checkDiversity, a new task is skipped when a task of the same type with the same
        /// diversity is still open (pending, running, initializing, assigned or delayed), in the
        /// database or earlier in this batch. Tasks without a diversity are never skipped.
        /// </summary>
        public void Save(IEnumerable<Task> tasks, bool checkDiversity)
        {
            using (var context = GetDbContext())
            {
                var queued = new List<Task>();
                foreach (var task in tasks)
                {
                    if (checkDiversity && task.TaskId == 0 && !string.IsNullOrEmpty(task.Diversity) &&
                        (queued.Any(item => item.TaskTypeId == task.TaskTypeId && item.Diversity == task.Diversity) ||
                         IsDiversityOpen(context, task.TaskTypeId, task.Diversity)))
                    {
                        LogHelper.Info(string.Format("Task of type {0} with diversity <{1}> is already queued; the new task is not saved.",
                            task.TaskTypeId, task.Diversity));
                        continue;
                    }

                    context.Tasks.AddOrUpdate(task);
                    queued.Add(task);
                }

                context.SaveChanges();
            }
        }

        /// <summary>
        /// Queues a new, active task created now.
        /// </summary>
        public void CreateTask(int taskTypeId, int processorId, string source, DateTime executionDate, int taskStatusId = 1,
            string inputData = "", short priority = 1, int retries = 0, string diversity = null, bool redoable = true,
            bool checkDiversity = true)
        {
            var task = new Task
            {
                TaskTypeId = taskTypeId,
                ProcessorId = processorId,
                Source = source,
                ExecutionDate = executionDate,
                TaskStatusId = taskStatusId,
                InputData = inputData,
                Priority = priority,
                Retries = retries,
                Diversity = diversity,
                Redoable = redoable,
                IsActive = true,
                CreateRecord = DateTime.Now
            };
            Save(task, checkDiversity);
        }

        private static bool IsDiversityOpen(DatabaseContext context, int? taskTypeId, string diversity)
        {
            return context.Tasks.Any(item => item.TaskTypeId == taskTypeId && item.Diversity == diversity &&
                                             item.TaskStatusId.HasValue && OpenTaskStatusIds.Contains(item.TaskStatusId.Value));
        }
    }
}
