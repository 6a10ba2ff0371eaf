/*
 * Maps ApplicationElement onto the ApplicationElement table, keyed by ApplicationElementId, with
 * its properties bound to named columns.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    class ApplicationElementConfiguration : EntityTypeConfiguration<ApplicationElement>
    {
        public ApplicationElementConfiguration()
        {
            this.ToTable("ApplicationElement");
            this.HasKey(p => p.ApplicationElementId);

            this.Property(p => p.Name).HasColumnName("Name");
            // The column name ends in upper-case ID while the property ends in Id, so
            // HasColumnName states the exact column rather than leaving it to EF's naming
            // convention.
            this.Property(p => p.ApplicationWindowId).HasColumnName("ApplicationWindowID");
            this.Property(p => p.AutomationProvider).HasColumnName("AutomationProvider");
            this.Property(p => p.SelectorValue).HasColumnName("SelectorValue");
            this.Property(p => p.Tags).HasColumnName("Tags");
        }
    }
}
