/*
 * Maps Info onto the Info table, keyed by InfoId, and binds its blob, value, name and screen id to
 * columns.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class InfoConfiguration : EntityTypeConfiguration<Info>
    {
        public InfoConfiguration()
        {
            this.ToTable("Info");
            this.HasKey(p => p.InfoId);


            this.Property(p => p.InfoBlob).HasColumnName("InfoBlob");
            this.Property(p => p.InfoValue).HasColumnName("InfoValue");
            // ScreenId goes to the column ScreenID and is mapped only as a scalar; no link to
            // Screen is set up here.
            this.Property(p => p.ScreenId).HasColumnName("ScreenID");
            this.Property(p => p.InfoName).HasColumnName("InfoName");
        }
    }
}
