/*
 * Maps the InputType entity to the InputType table, keyed on InputTypeId, with three scalar
 * columns. SourceTypeId is stored in the column spelled SourceTypeID.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class InputTypeConfiguration : EntityTypeConfiguration<InputType>
    {
        public InputTypeConfiguration()
        {

            ToTable("InputType");
            HasKey(p => p.InputTypeId);

            Property(p => p.Description).HasColumnName("Description");
            Property(p => p.ConfigInfo).HasColumnName("ConfigInfo");
            Property(p => p.SourceTypeId).HasColumnName("SourceTypeID");
        }
    }
}
