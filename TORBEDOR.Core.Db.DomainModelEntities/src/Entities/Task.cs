/*
 * Task record with scheduling times, status, priority and retry data, linked to its type,
 * processor, status and production. RedoTask returns the task to pending using a status table
 * supplied by the caller. AddPriorityBy adjusts the priority and raises PropertyChanged, the only
 * change notification this class sends.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DomainModelEntities.Annotations;
using JetBrains.Annotations;

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Task : INotifyPropertyChanged
    {
        #region properties

        public int TaskId { get; set; }
        public int? TaskTypeId { get; set; }
        public int? ProcessorId { get; set; }
        public bool? IsActive { get; set; }
        public string InputData { get; set; }
        public string OutputData { get; set; }
        public System.DateTime? CreateRecord { get; set; }
        public System.DateTime? StartTask { get; set; }
        public System.DateTime? EndTask { get; set; }
        public int? TaskStatusId { get; set; }
        public short? Priority { get; set; }
        public int? ProductionId { get; set; }
        public string Source { get; set; }
        public System.DateTime? ExecutionDate { get; set; }
        public int? Retries { get; set; }
        public string TargetId { get; set; }
        public string Remarks { get; set; }
        public int? ProcessStatus { get; set; }
        public string Diversity { get; set; }
        public int? TransactionModelId { get; set; }
        public bool? Redoable { get; set; }
        public bool IsRedoable
        {
            // A null Redoable counts as redoable; only an explicit false gives false.
            get { return Redoable ?? true; }
        }
        #endregion

        #region Entities
        
        public TaskStatus TaskStatus { get; set; }
        public TaskType TaskType { get; set; }
        public Processor Processor { get; set; }
        public Production Production { get; set; }

        /// <summary>
        /// Reads through TaskType, which must be set before this property is read.
        /// </summary>
        public string TaskTypeDescription { get { return TaskType.Description; } }

        #endregion Entities

        public void RedoTask(Dictionary<int, TaskStatus> statusDict)
        {
            // The pending id comes from the PendingStatus singleton and is 1, so statusDict must
            // contain key 1 or the indexer throws KeyNotFoundException.
            TaskStatusId = PendingStatus.Instance.TaskStatusId;
            TaskStatus = statusDict[TaskStatusId.Value];
            Remarks = null;
        }

        public void AddPriorityBy(short step)
        {
            // A null Priority makes the sum null, so the step alone is used. Examples: Priority 3
            // with step -5 gives -2, which is not stored; Priority null with step 2 gives 2.
            var newPriority = (short)((Priority + step) ?? step);
            if (newPriority > 0)
            {
                Priority = newPriority;

                OnPropertyChanged("Priority");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copied to a local so that a handler removed by another thread between the check and
            // the call does not cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
