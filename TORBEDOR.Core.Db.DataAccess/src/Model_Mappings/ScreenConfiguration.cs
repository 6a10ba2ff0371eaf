/*
 * Maps Screen onto the Screen table, keyed by ScreenId, with its description, code and dump bound
 * to same-named columns.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class ScreenConfiguration : EntityTypeConfiguration<Screen>
    {
        public ScreenConfiguration()
        {
            this.ToTable("Screen");
            this.HasKey(p => p.ScreenId);


            this.Property(p => p.Description).HasColumnName("Description");
            this.Property(p => p.ScreenCode).HasColumnName("ScreenCode");
            // No relationship to Info is configured from this side.
            this.Property(p => p.Screendump).HasColumnName("Screendump");
        }
    }
}
