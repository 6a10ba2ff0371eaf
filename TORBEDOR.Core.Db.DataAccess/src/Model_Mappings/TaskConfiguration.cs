/*
 * Maps the Task entity to the Task table, keyed on TaskId. Each scalar property is pinned to a
 * column of the same name, and four optional references are wired up. TaskInputDataConfiguration
 * maps the InputData column of this same table a second time.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    internal class TaskConfiguration : EntityTypeConfiguration<Task>
    {
        public TaskConfiguration()
        {
            ToTable("Task");
            HasKey(p => p.TaskId);

            Property(p => p.TaskTypeId).HasColumnName("TaskTypeId");
            Property(p => p.ProcessorId).HasColumnName("ProcessorId");
            Property(p => p.IsActive).HasColumnName("IsActive");
            Property(p => p.InputData).HasColumnName("InputData");
            Property(p => p.OutputData).HasColumnName("OutputData");
            Property(p => p.CreateRecord).HasColumnName("CreateRecord");
            Property(p => p.StartTask).HasColumnName("StartTask");
            Property(p => p.EndTask).HasColumnName("EndTask");
            Property(p => p.TaskStatusId).HasColumnName("TaskStatusId");
            Property(p => p.Priority).HasColumnName("Priority");
            Property(p => p.ProductionId).HasColumnName("ProductionId");
            Property(p => p.Source).HasColumnName("Source");
            Property(p => p.ExecutionDate).HasColumnName("ExecutionDate");
            // Retries and the date columns StartTask, EndTask, ExecutionDate and CreateRecord are
            // plain scalars, with no defaults or constraints set here.
            Property(p => p.Retries).HasColumnName("Retries");
            Property(p => p.TargetId).HasColumnName("TargetId");
            Property(p => p.Remarks).HasColumnName("Remarks");
            Property(p => p.ProcessStatus).HasColumnName("ProcessStatus");
            Property(p => p.Diversity).HasColumnName("Diversity");
            Property(p => p.TransactionModelId).HasColumnName("TransactionModelId");
            Property(p => p.Redoable).HasColumnName("Redoable");

            // TaskStatus, TaskType, Processor and Production are each optional and keyed by the
            // matching id property. The related types get no collection of tasks, and deleting any
            // of them does not cascade to tasks.
            HasOptional(p => p.TaskStatus).WithMany().HasForeignKey(p => p.TaskStatusId).WillCascadeOnDelete(false);
            HasOptional(p => p.TaskType).WithMany().HasForeignKey(p => p.TaskTypeId).WillCascadeOnDelete(false);
            HasOptional(p => p.Processor).WithMany().HasForeignKey(p => p.ProcessorId).WillCascadeOnDelete(false);
            HasOptional(p => p.Production).WithMany().HasForeignKey(p => p.ProductionId).WillCascadeOnDelete(false);
        }
    }
}
