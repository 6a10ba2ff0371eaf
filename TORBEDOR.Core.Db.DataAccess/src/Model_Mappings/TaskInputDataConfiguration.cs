/*
 * Maps TaskInputData onto the Task table, sharing its TaskId key and exposing the InputData column
 * as the Data property.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    internal class TaskInputDataConfiguration : EntityTypeConfiguration<TaskInputData>
    {
        public TaskInputDataConfiguration()
        {
            ToTable("Task");
            HasKey(p => p.TaskId);

            Property(p => p.Data).HasColumnName("InputData");
        }
    }
}
