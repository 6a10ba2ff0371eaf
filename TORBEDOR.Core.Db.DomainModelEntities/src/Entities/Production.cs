/*
 * Production record that links a client, processor, task manager and data collector, and holds an
 * identifier, a version and an active flag under each of the PRO, TMA and DCO prefixes. The task
 * manager status is derived on each read from TMAIsActive, and Pause and Start change that flag
 * only when the status differs. The copy constructor and CopyFrom copy fields and linked objects
 * without running the setters that update ids. IsValidForCreation requires the linked objects
 * themselves, not just their ids.
 */
using TORBEDOR.Core.Db.DomainModelEntities.Entities.Status;

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Production
    {
        /// <summary>
        /// Backing fields for the linked objects; the copy constructor and CopyFrom write them
        /// directly, which leaves the copied ids untouched.
        /// </summary>
        private TaskManager _taskManager;
        private Client _client;
        private Processor _processor;
        private DataCollector _dataCollector;

        public Production()
        {
            // The four flags start false rather than null, so a new production reports a paused
            // task manager.
            AllowAutoUpdate = false;
            PROIsActive = false;
            DCOIsActive = false;
            TMAIsActive = false;
        }
        
        /// <summary>
        /// A null source gives the same defaults as the parameterless constructor. Navigation
        /// objects are copied into their fields, so the copied ids match the source even where
        /// the source has an id but no object.
        /// </summary>
        public Production(Production production)
        {
            if (production == null)
            {
                AllowAutoUpdate = false;
                PROIsActive = false;
                DCOIsActive = false;
                TMAIsActive = false;
                return;
            }

            ProductionId = production.ProductionId;
            ClientId = production.ClientId;
            ProcessorId = production.ProcessorId;
            TaskManagerId = production.TaskManagerId;
            DataCollectorId = production.DataCollectorId;
            AllowAutoUpdate = production.AllowAutoUpdate;
            ProcessorPath = production.ProcessorPath;
            PROIdentifier = production.PROIdentifier;
            PROVersion = production.PROVersion;
            PROIsActive = production.PROIsActive;
            TMAIdentifier = production.TMAIdentifier;
            TMAVersion = production.TMAVersion;
            TMAIsActive = production.TMAIsActive;
            DCOIdentifier = production.DCOIdentifier;
            DCOVersion = production.DCOVersion;
            DCOIsActive = production.DCOIsActive;
            ProtocolType = production.ProtocolType;
            _taskManager = production.TaskManager;
            _client = production.Client;
            _processor = production.Processor;
            _dataCollector = production.DataCollector;
            // RunningTask is shared by reference, so both productions point at the same Task.
            RunningTask = production.RunningTask;
            DelayedTasks = production.DelayedTasks;
            ErrorTasks = production.ErrorTasks;
        }
        
        public int ProductionId { get; set; }

        #region Entities
        
        public int? ClientId { get; set; }
        public int? ProcessorId { get; set; }
        public int? TaskManagerId { get; set; }
        public int? DataCollectorId { get; set; }
        public bool? AllowAutoUpdate { get; set; }
        public string ProcessorPath { get; set; }
        public string PROIdentifier { get; set; }
        public string PROVersion { get; set; }
        public bool? PROIsActive { get; set; }
        public string TMAIdentifier { get; set; }
        public string TMAVersion { get; set; }
        public bool? TMAIsActive { get; set; }
        public string DCOIdentifier { get; set; }
        public string DCOVersion { get; set; }
        public bool? DCOIsActive { get; set; }
        public int ProtocolType { get; set; }
        public TaskManager TaskManager
        {
            get { return _taskManager; }
            // Example: assigning a TaskManager whose TaskManagerId is 3 sets TaskManagerId to 3,
            // and assigning null sets it to null.
            set { _taskManager = value; TaskManagerId = value == null ? (int?)null : value.TaskManagerId; }
        }
        public Client Client
        {
            get { return _client; }
            set { _client = value; ClientId = value == null ? (int?)null : value.ClientId; }
        }
        public Processor Processor
        {
            get { return _processor; }
            set { _processor = value; ProcessorId = value == null ? (int?)null : value.ProcessorId; }
        }
        public DataCollector DataCollector
        {
            get { return _dataCollector; }
            set { _dataCollector = value; DataCollectorId = value == null ? (int?)null : value.DataCollectorId; }
        }

        #endregion Entities
      
        #region Status

        public TaskManagerStatus TaskManagerStatus
        {
            // Computed on every read from TMAIsActive, so it always matches the flag and cannot be
            // set directly.
            get { return GetTaskManagerStatus(); }
        }

        #endregion

        #region Extra

        /// <summary>
        /// Set independently of the task's own ProductionId; nothing here keeps the two in step.
        /// </summary>
        public Task RunningTask { get; set; }
        public int DelayedTasks { get; set; }
        public int ErrorTasks { get; set; }

        #endregion

        #region methods

        public void Pause()
        {
            // Changes TMAIsActive only when the status is not already paused; a null flag already
            // reads as paused, so Pause leaves it null.
            if (!Equals(TaskManagerStatus, TaskManagerStatus<PausedTaskManagerStatus>.Instance))
                TMAIsActive = false;
        }

        public void Start()
        {
            // Sets TMAIsActive to true unless the status already reads as started, which happens
            // only when the flag is true.
            if (!Equals(TaskManagerStatus, TaskManagerStatus<StartedTaskManagerStatus>.Instance))
                TMAIsActive = true;
        }

        private TaskManagerStatus GetTaskManagerStatus()
        {
            // Null and false both map to paused; only an explicit true gives started.
            if (!this.TMAIsActive.HasValue || !this.TMAIsActive.Value)
                return TaskManagerStatus<PausedTaskManagerStatus>.Instance;

            return TaskManagerStatus<StartedTaskManagerStatus>.Instance;
        }

        #endregion methods

        #region equals and hash
        
        public override bool Equals(object obj)
        {
            var o = obj as Production;
            return o != null && this.ProductionId == o.ProductionId;
        }

        public override int GetHashCode()
        {
            // All productions hash alike, and Equals separates them by ProductionId.
            return 1;
        }

        #endregion

        public bool IsValidForCreation()
        {
            // Checks the linked objects, not their ids, so a production that carries only ClientId
            // and the other ids fails. ProcessorPath and all six identifier and version strings
            // must hold non-blank text.
            return
                this.Client != null &&
                this.Processor != null &&
                this.TaskManager != null &&
                !string.IsNullOrWhiteSpace(PROIdentifier) &&
                !string.IsNullOrWhiteSpace(ProcessorPath) &&
                !string.IsNullOrWhiteSpace(PROVersion) &&
                this.DataCollector != null &&
                !string.IsNullOrWhiteSpace(DCOVersion) &&
                !string.IsNullOrWhiteSpace(DCOIdentifier) &&
                !string.IsNullOrWhiteSpace(TMAVersion) &&
                !string.IsNullOrWhiteSpace(TMAIdentifier);
        }

        public void CopyFrom(Production production)
        {
            // A null source only resets the four flags to false; every other field keeps its
            // current value.
            if (production == null)
            {
                AllowAutoUpdate = false;
                PROIsActive = false;
                DCOIsActive = false;
                TMAIsActive = false;
                return;
            }
            // Same copy as the constructor except ProtocolType, which keeps its current value
            // here.
            ProductionId = production.ProductionId;
            ClientId = production.ClientId;
            ProcessorId = production.ProcessorId;
            TaskManagerId = production.TaskManagerId;
            DataCollectorId = production.DataCollectorId;
            AllowAutoUpdate = production.AllowAutoUpdate;
            ProcessorPath = production.ProcessorPath;
            PROIdentifier = production.PROIdentifier;
            PROVersion = production.PROVersion;
            PROIsActive = production.PROIsActive;
            TMAIdentifier = production.TMAIdentifier;
            TMAVersion = production.TMAVersion;
            TMAIsActive = production.TMAIsActive;
            DCOIdentifier = production.DCOIdentifier;
            DCOVersion = production.DCOVersion;
            DCOIsActive = production.DCOIsActive;
            // Written to the fields so the ids copied above stay as they are on the source, even
            // where its objects are null.
            _taskManager = production.TaskManager;
            _client = production.Client;
            _processor = production.Processor;
            _dataCollector = production.DataCollector;
            RunningTask = production.RunningTask;
            DelayedTasks = production.DelayedTasks;
            ErrorTasks = production.ErrorTasks;
        }
    }
}
