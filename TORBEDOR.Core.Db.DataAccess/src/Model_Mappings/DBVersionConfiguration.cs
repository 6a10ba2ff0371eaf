/*
 * Maps DBVersion onto the DBVersion table with a composite key of HiVersion and LoVersion.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class DBVersionConfiguration : EntityTypeConfiguration<DBVersion>
    {
        public DBVersionConfiguration()
        {
            this.ToTable("DBVersion");
            // The two parts together identify a row, so (2, 1) and (2, 3) are distinct rows, but a
            // second (2, 1) is not allowed.
            this.HasKey(p => new { p.HiVersion, p.LoVersion });

            this.Property(p => p.HiVersion).HasColumnName("HiVersion");
            this.Property(p => p.LoVersion).HasColumnName("LoVersion");
        }
    }
}
