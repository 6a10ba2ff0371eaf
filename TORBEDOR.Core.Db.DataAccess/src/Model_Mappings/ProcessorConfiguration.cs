/*
 * Maps the Processor entity to the Processor table, keyed on ProcessorId, with four plain columns.
 * The class is internal, so only this assembly can construct it.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    internal class ProcessorConfiguration : EntityTypeConfiguration<Processor>
    {
        public ProcessorConfiguration()
        {
            ToTable("Processor");
            HasKey(p => p.ProcessorId);

            Property(p => p.Description).HasColumnName("Description");
            Property(p => p.Version).HasColumnName("Version");
            Property(p => p.ProcessorCode).HasColumnName("ProcessorCode");
            Property(p => p.XamlFilePath).HasColumnName("XamlFilePath");
        }
    }
}
