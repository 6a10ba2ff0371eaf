namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	/// <summary>
	/// base class for all task status implements the singleton pattern
	/// </summary>
	/// <typeparam name="T">This is the only class allowed to derive from Task status</typeparam>
	public class Status<T> where T : class, new()
	{
		private readonly int _taskStatusId;
		private static T _instance;

        protected Status(int statusId) 
		{
			_taskStatusId = statusId;
		}

        /// <summary>
        /// verifies if a given taskstatus is equal to this status
        /// </summary>
        /// <param name="status">taskstatus to compare for</param>
        /// <returns>true if status is the same else false</returns>
        public bool EqualsStatus(TaskStatus status)
        {
            // Throws NullReferenceException when status is null.
            return _taskStatusId == status.TaskStatusId;
        }

        public static T Instance
		{
			// Lazy creation without locking, so concurrent first reads may build more than one
			// instance. Only the stored one is kept afterwards.
			get { return _instance ?? (_instance = new T()); }
		}

        public int TaskStatusId
        {
            get { return _taskStatusId; }
        }
    }
}
