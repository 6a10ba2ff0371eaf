/*
 * Maps the TaskManager entity to the TaskManager table, keyed on TaskManagerId.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class TaskManagerConfiguration : EntityTypeConfiguration<TaskManager>
    {
        public TaskManagerConfiguration()
        {
            ToTable("TaskManager");
            HasKey(p => p.TaskManagerId);

            Property(p => p.Description).HasColumnName("Description");
            Property(p => p.Version).HasColumnName("Version");
            Property(p => p.TaskManagerCode).HasColumnName("TaskManagerCode");
            // The pre- and post-launch scripts, the shutdown flag and the TaskIdsToDo and
            // TaskIdsToSkip values are each stored in one column of the same name. No relationship
            // to Task is configured for those ids.
            Property(p => p.PreLaunchCodeScript).HasColumnName("PreLaunchCodeScript");
            Property(p => p.PostLaunchCodeScript).HasColumnName("PostLaunchCodeScript");
            Property(p => p.ShutDownTaskManager).HasColumnName("ShutDownTaskManager");
            Property(p => p.TaskIdsToDo).HasColumnName("TaskIdsToDo");
            Property(p => p.TaskIdsToSkip).HasColumnName("TaskIdsToSkip");
        }
    }
}
