/*
 * Maps the TaskStatus entity to the TaskStatus table, keyed on TaskStatusId, with Description as
 * its only configured column.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    internal class TaskStatusConfiguration : EntityTypeConfiguration<TaskStatus>
    {
        public TaskStatusConfiguration()
        {
            ToTable("TaskStatus");
            HasKey(p => p.TaskStatusId);
            Property(p => p.Description).HasColumnName("Description");
        }
    }
}
