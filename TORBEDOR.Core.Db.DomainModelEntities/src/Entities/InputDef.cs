/*
 * Input definition that ties a task type, data collector, processor and input type to a path, a
 * location, a priority, an active flag and a last position. Each linked object has a matching
 * nullable id: the object setters keep that id in step, while the id can also be set on its own.
 * Identity is InputDefId only.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class InputDef
    {
        /// <summary>
        /// Backing fields for the linked objects; writing them directly skips the id update that
        /// the setters perform.
        /// </summary>
        private TaskType _taskType;
        private DataCollector _dataCollector;
        private Processor _processor;
        private InputType _inputType;

        public InputDef()
        {
        }

        /// <summary>
        /// The ids are copied first, then the navigation objects into their fields, so the copied
        /// ids always match the source, also where the source has a bare id and no object.
        /// </summary>
        public InputDef(InputDef inputDef)
        {
            InputDefId = inputDef.InputDefId;
            Description = inputDef.Description;
            Priority = inputDef.Priority;
            InputTypeId = inputDef.InputTypeId;
            ProcessorId = inputDef.ProcessorId;
            InputPath = inputDef.InputPath;
            InputLocation = inputDef.InputLocation;
            IsActive = inputDef.IsActive;
            DataCollectorId = inputDef.DataCollectorId;
            LastPosition = inputDef.LastPosition;
            LastPositionField = inputDef.LastPositionField;
            SourceIdFieldName = inputDef.SourceIdFieldName;
            PrepareCode = inputDef.PrepareCode;
            TaskTypeId = inputDef.TaskTypeId;
            _taskType = inputDef.TaskType;
            _dataCollector = inputDef.DataCollector;
            _inputType = inputDef.InputType;
            _processor = inputDef.Processor;
        }
        
        public int InputDefId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A byte, so a set priority ranges from 0 to 255.
        /// </summary>
        public byte? Priority { get; set; }
        public int? InputTypeId { get; set; }
        public int? ProcessorId { get; set; }
        public string InputPath { get; set; }
        public string InputLocation { get; set; }
        public bool? IsActive { get; set; }
        public int? DataCollectorId { get; set; }
        public string LastPosition { get; set; }
        public string LastPositionField { get; set; }
        public string SourceIdFieldName { get; set; }
        public string PrepareCode { get; set; }
        public int? TaskTypeId { get; set; }
        public TaskType TaskType
        {
            get { return _taskType; }
            // Example: setting a TaskType whose TaskTypeId is 4 sets TaskTypeId to 4, and setting
            // null sets it to null, not 0.
            set { _taskType = value; TaskTypeId = value == null ? (int?)null : value.TaskTypeId; }
        }
        public DataCollector DataCollector
        {
            get { return _dataCollector; }
            set { _dataCollector = value; DataCollectorId = value == null ? (int?)null : value.DataCollectorId; }
        }
        public Processor Processor
        {
            get { return _processor; }
            set { _processor = value; ProcessorId = value == null ? (int?)null : value.ProcessorId; }
        }
        public InputType InputType
        {
            get { return _inputType; }
            set { _inputType = value; InputTypeId = value == null ? (int?)null : value.InputTypeId; }
        }

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as InputDef;
            // Two unsaved definitions, both with the default InputDefId of 0, compare equal.
            return o != null && (o.InputDefId == InputDefId);
        }

        public override int GetHashCode()
        {
            // Every instance returns the same hash, so hash lookups are decided by the id
            // comparison in Equals.
            return 1;
        }

        #endregion
    }
}
