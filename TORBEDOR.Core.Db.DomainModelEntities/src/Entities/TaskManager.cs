/*
 * Plain entity for a task manager record holding scripts, task id lists and a shutdown flag. The
 * copy constructor duplicates all nine properties, and identity is defined by TaskManagerId alone.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class TaskManager
    {
        public TaskManager()
        {
            
        }

        /// <summary>
        /// A null argument throws NullReferenceException. The properties are strings, an int and a
        /// bool, so the copy shares nothing mutable with the source.
        /// </summary>
        public TaskManager(TaskManager taskManager)
        {
            this.TaskManagerId = taskManager.TaskManagerId;
            this.Description = taskManager.Description;
            this.Version = taskManager.Version;
            this.TaskManagerCode = taskManager.TaskManagerCode;
            this.PostLaunchCodeScript = taskManager.PostLaunchCodeScript;
            this.PreLaunchCodeScript = taskManager.PreLaunchCodeScript;
            this.ShutDownTaskManager = taskManager.ShutDownTaskManager;
            this.TaskIdsToDo = taskManager.TaskIdsToDo;
            this.TaskIdsToSkip = taskManager.TaskIdsToSkip;
        }

        public int TaskManagerId { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string TaskManagerCode { get; set; }
        public string PreLaunchCodeScript { get; set; }
        public string PostLaunchCodeScript { get; set; }
        public bool ShutDownTaskManager { get; set; }
        public string TaskIdsToDo { get; set; }
        public string TaskIdsToSkip { get; set; }

        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// TaskManagerId is the primary key, we must not call base.Equals() to keep the primary key identification.
        /// </summary>
        public override bool Equals(object obj)
        {
            TaskManager o = obj as TaskManager;
            // Only the id counts, so two unsaved instances that both still hold the default 0 are
            // equal.
            return o != null && this.TaskManagerId == o.TaskManagerId;
        }
        /// <summary>
        /// TaskManagerId is the primary key.
        /// </summary>
        public override int GetHashCode()
        {
            // A constant keeps hashes consistent with Equals even after TaskManagerId, which has a
            // public setter, changes. As a result, all instances share one hash bucket.
            return 1;
        }
    }
}
