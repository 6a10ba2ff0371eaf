/*
 * Maps the InputDef entity onto the InputDef table for Entity Framework, with InputDefId as the
 * primary key and each scalar property pinned to an explicit column name.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class InputDefConfiguration : EntityTypeConfiguration<InputDef>
    {
        public InputDefConfiguration()
        {
            ToTable("InputDef");
            HasKey(p => p.InputDefId);

            Property(p => p.Description).HasColumnName("Description");
            Property(p => p.Priority).HasColumnName("Priority");
            // Several columns (InputTypeID, ProcessorID, DataCollectorID, SourceIDFieldName,
            // TaskTypeID) spell ID in capitals, unlike their properties. Pinning each name ties
            // the mapping to the table's spelling rather than the property's.
            Property(p => p.InputTypeId).HasColumnName("InputTypeID");
            Property(p => p.ProcessorId).HasColumnName("ProcessorID");
            Property(p => p.InputPath).HasColumnName("InputPath");
            Property(p => p.InputLocation).HasColumnName("InputLocation");
            Property(p => p.IsActive).HasColumnName("IsActive");
            Property(p => p.DataCollectorId).HasColumnName("DataCollectorID");
            Property(p => p.LastPosition).HasColumnName("LastPosition");
            Property(p => p.LastPositionField).HasColumnName("LastPositionField");
            Property(p => p.SourceIdFieldName).HasColumnName("SourceIDFieldName");
            Property(p => p.PrepareCode).HasColumnName("PrepareCode");
            Property(p => p.TaskTypeId).HasColumnName("TaskTypeID");
        }
    }
}
