/*
 * Maps DataCollector onto its table, keyed by DataCollectorId, and binds its description,
 * single-run flag, version and two script properties to same-named columns.
 */
using System;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    class DataCollectorConfiguration : EntityTypeConfiguration<DataCollector>
    {
        public DataCollectorConfiguration()
        {
            this.ToTable("DataCollector");
            this.HasKey(p => p.DataCollectorId);

            this.Property(p => p.Description).HasColumnName("Description");
            this.Property(p => p.IsSingleRun).HasColumnName("IsSingleRun");
            this.Property(p => p.Version).HasColumnName("Version");
            // No length limit is set on the script columns, so EF's default for the property type
            // applies.
            this.Property(p => p.PreCollectCodeScript).HasColumnName("PreCollectCodeScript");
            this.Property(p => p.PostCollectCodeScript).HasColumnName("PostCollectCodeScript");
        }
    }
}
