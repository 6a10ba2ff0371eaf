/*
 * Task-manager states follow the same singleton pattern. Subclasses pass Paused or Started to a
 * protected constructor, TaskManagerStatus<T>.Instance caches one instance per subclass, and
 * Description and ToString return the label. Equality compares the Status objects by reference
 * through object.Equals. A null argument or one that is not a TaskManagerStatus gives false.
 */
using System;
// ReSharper disable UnusedMember.Global
// ReSharper disable VirtualMemberNeverOverriden.Global
// ReSharper disable NonReadonlyMemberInGetHashCode

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities.Status
{
    public class TaskManagerStatus
    {
        public Status<string> Status { get; private set; }

        protected TaskManagerStatus(string status)
        {
            Status = new Status<string>(status);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TaskManagerStatus);
        }

        public string Description
        {
            get { return ToString(); }
        }

        /// <summary>
        /// Handles null itself, so both Equals(object) overrides can pass a failed cast straight
        /// in.
        /// </summary>
        protected bool Equals(TaskManagerStatus other)
        {
            // ReSharper disable once ArrangeMethodOrOperatorBody
            return other != null && object.Equals(Status, other.Status);
        }

        public override int GetHashCode()
        {
            if(Status == null)
                return 0;
            return Status.GetHashCode();
        }

        public override string ToString()
        {
            return Status.ToString();
        }


    }
    public class TaskManagerStatus< T> : TaskManagerStatus where T : class, new()
    {
        private static T _instance;

        protected TaskManagerStatus(String managerStatus) : base(managerStatus)
        {
           
        }


        /// <summary>
        /// Gives the same result as the base override. The cast yields null for other types, and
        /// the protected Equals rejects null.
        /// </summary>
        override public bool Equals(Object obj)
        {
            TaskManagerStatus o = obj as TaskManagerStatus;
            return Equals(o);
        }

        /// <summary>
        /// This constant overrides the Status-based hash from the base, so every instance of every
        /// subclass shares one hash value. It stays consistent with Equals.
        /// </summary>
        override public int GetHashCode()
        {
            return 1;
        }

        /// <summary>
        /// Built lazily with new T() and kept in a static field per closed generic type.
        /// </summary>
        public static T Instance
        {
            get
            {
                // ReSharper disable once JoinNullCheckWithUsage
                if (_instance == null)
                    _instance = new T();
                return _instance;
            }
        }


    }

    public class PausedTaskManagerStatus : TaskManagerStatus<PausedTaskManagerStatus>
    {
        public PausedTaskManagerStatus() : base("Paused")
        {
            
        }
    }


    public class StartedTaskManagerStatus : TaskManagerStatus<StartedTaskManagerStatus>
    {
        public StartedTaskManagerStatus() : base("Started")
        {
            
        }
    }
   
    
}
