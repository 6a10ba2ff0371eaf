/*
 * Maps the Log entity to the Log table, keyed on LogId.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class LogConfiguration : EntityTypeConfiguration<Log>
    {
        public LogConfiguration()
        {
            ToTable("Log");
            HasKey(p => p.LogId);

            Property(p => p.LogDate).HasColumnName("LogDate");
            Property(p => p.Description).HasColumnName("Description");
            Property(p => p.LogText).HasColumnName("LogText");
            // These column names equal the property names, so the calls only make the names
            // explicit. This configuration declares no relationships for these id columns, so they
            // are plain scalars.
            Property(p => p.TaskId).HasColumnName("TaskId");
            Property(p => p.TaskManagerId).HasColumnName("TaskManagerId");
            Property(p => p.DataCollectorId).HasColumnName("DataCollectorId");
            Property(p => p.LogStatusId).HasColumnName("LogStatusId");
            Property(p => p.ErrorId).HasColumnName("ErrorId");
        }
    }
}
