/*
 * Client states as singletons. Each concrete subclass passes a fixed label, which ClientStatus
 * wraps in a Status<string>, and ClientStatus<T> hands out one lazily created instance per
 * subclass. Equality and hashing delegate to that Status object, which does not override Equals,
 * so they work by reference.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities.Status
{
    public class ClientStatus
    {
        public Status<string> Status { get; private set; }

        protected ClientStatus(string status)
        {
            Status = new Status<string>(status);
        }

        public override bool Equals(object obj)
        {
            ClientStatus other = obj as ClientStatus;
            return other != null && Equals(other);
        }

        /// <summary>
        /// With two arguments, this call resolves to static object.Equals, so two separately
        /// constructed RunningClientStatus objects compare unequal.
        /// </summary>
        protected bool Equals(ClientStatus other)
        {
            return Equals(Status, other.Status);
        }

        public string Description
        {
            get { return ToString(); }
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
    public class ClientStatus<T> : ClientStatus where T : class, new()
    {
        private static T _instance;

        public ClientStatus(string status) : base(status)
        {
        }
        /// <summary>
        /// Created with new T() on first read and cached in a static field per closed generic type,
        /// so each subclass has its own instance.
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

    public class RunningClientStatus : ClientStatus<RunningClientStatus>
    {
        public RunningClientStatus() : base("Running")
        {
            
        }
    }
    public class IdleClientStatus: ClientStatus<IdleClientStatus>
    {
        public IdleClientStatus() : base("Idle")
        {
            
        }
    }

    
}
