/*
 * Maps the SourceType entity to the SourceType table, keyed on SourceTypeId. It stores the plugin
 * assembly name and plugin identifier as plain columns, alongside a description and an active
 * flag.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class SourceTypeConfiguration : EntityTypeConfiguration<SourceType>
    {
        public SourceTypeConfiguration()
        {
            ToTable("SourceType");
            HasKey(st => st.SourceTypeId);

            Property(st => st.Description).HasColumnName("Description");
            Property(st => st.PluginAssemblyName).HasColumnName("PluginAssemblyName");
            Property(st => st.PluginIdentifier).HasColumnName("PluginIdentifier");
            Property(st => st.IsActive).HasColumnName("IsActive");
        }
    }
}
