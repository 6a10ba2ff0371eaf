// ReSharper disable once CheckNamespace
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class TaskStatus
    {
        public TaskStatus()
        {
            
        }

        public TaskStatus(TaskStatus taskStatus)
        {
            this.TaskStatusId = taskStatus.TaskStatusId;
            this.Description = taskStatus.Description;
        }

        public int TaskStatusId { get; set; }
        public string Description { get; set; }

        ///<summary>
        ///TaskStatusId is the primary key, we must not call base.Equals() to keep the primary key identification.
        ///</summary>
        public override bool Equals(object obj)
        {
            TaskStatus o = obj as TaskStatus;
            return o != null && o.TaskStatusId == TaskStatusId;
        }
        /// <summary>
        /// TaskStatusId is the primary key.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }
    }
}
