/*
 * Maps the Position entity to the Position table, keyed on PositionId, pinning each property to
 * its column.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class PositionConfiguration : EntityTypeConfiguration<Position>
    {
        public PositionConfiguration()
        {
            ToTable("Position");
            HasKey(p => p.PositionId);

            Property(p => p.PositionCode).HasColumnName("PositionCode");
            Property(p => p.Description).HasColumnName("Description");
            // Coordinates come in separate column pairs (ProdX/ProdY, X2/Y2, UatX/UatY), each
            // mapped as its own scalar. InfoId and ScreenId are stored in InfoID and ScreenID.
            Property(p => p.ProdX).HasColumnName("ProdX");
            Property(p => p.ProdY).HasColumnName("ProdY");
            Property(p => p.X2).HasColumnName("X2");
            Property(p => p.Y2).HasColumnName("Y2");
            Property(p => p.InfoId).HasColumnName("InfoID");
            Property(p => p.ScreenId).HasColumnName("ScreenID");
            Property(p => p.UatX).HasColumnName("UatX");
            Property(p => p.UatY).HasColumnName("UatY");
        }
    }
}
