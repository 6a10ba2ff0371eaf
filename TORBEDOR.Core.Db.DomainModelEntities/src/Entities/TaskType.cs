// ReSharper disable CheckNamespace
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Entity for a task type, compared by TaskTypeId and displayed by its Description.
    /// </summary>
    public class TaskType
    {
        #region Constructors

        public TaskType()
        {
            
        }

        /// <summary>
        /// Copies all six properties. A null source throws NullReferenceException.
        /// </summary>
        public TaskType(TaskType taskType)
        {
            this.TaskTypeId = taskType.TaskTypeId;
            this.Description = taskType.Description;
            this.MaxPendingTime = taskType.MaxPendingTime;
            this.MappingType = taskType.MappingType;
            this.DiversityField = taskType.DiversityField;
            this.DefaultPriority = taskType.DefaultPriority;
        }
        #endregion Constructors

        #region Properties

        public int TaskTypeId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so a task type may carry no value here.
        /// </summary>
        public int? MaxPendingTime { get; set; }
        public string MappingType { get; set; }
        public string DiversityField { get; set; }
        public int DefaultPriority { get; set; }

        #endregion Properties

        #region Method Override

        /// <summary>
        ///TaskTypeId is the primary key.
        /// </summary>
        public override bool Equals(object obj)
        {
            TaskType o = obj as TaskType;
            // Any two TaskType objects with the same id are equal, including new ones that are
            // both still at 0.
            return o != null && o.TaskTypeId == TaskTypeId;
        }
        /// <summary>
        /// TaskTypeId is the primary key.
        /// </summary>
        public override int GetHashCode()
        {
            // Constant, so the hash never changes when the settable TaskTypeId does. Every
            // instance shares one bucket.
            return 1;
        }

        public override string ToString()
        {
            // Returns null when Description is unset.
            return Description;
        }

        #endregion Method Override
    }
}
