/*
 * Maps Error onto the Error table, keyed by ErrorId, with its description and two flags bound to
 * same-named columns.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class ErrorConfiguration : EntityTypeConfiguration<Error>
    {
        public ErrorConfiguration()
        {
            this.ToTable("Error");
            this.HasKey(p => p.ErrorId);

            this.Property(p => p.Description).HasColumnName("Description");
            // Both flags are mapped as plain columns, and no default value is configured.
            this.Property(p => p.ForceShutdown).HasColumnName("ForceShutdown");
            this.Property(p => p.IsFinishedWithError).HasColumnName("IsFinishedWithError");
        }
    }
}
