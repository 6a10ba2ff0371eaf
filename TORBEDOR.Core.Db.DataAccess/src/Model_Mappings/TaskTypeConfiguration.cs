/*
 * Maps the TaskType entity to the TaskType table, keyed on TaskTypeId. MaxPendingTime, MappingType
 * and DiversityField are stored as plain columns of the same names.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    internal class TaskTypeConfiguration : EntityTypeConfiguration<TaskType>
    {
        public TaskTypeConfiguration()
        {
            ToTable("TaskType");
            HasKey(p => p.TaskTypeId);
            Property(p => p.Description).HasColumnName("Description");
            Property(p => p.MaxPendingTime).HasColumnName("MaxPendingTime");
            Property(p => p.MappingType).HasColumnName("MappingType");
            Property(p => p.DiversityField).HasColumnName("DiversityField");
        }
    }
}
