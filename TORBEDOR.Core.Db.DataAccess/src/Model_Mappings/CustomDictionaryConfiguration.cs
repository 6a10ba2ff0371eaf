/*
 * Maps CustomDictionary onto its table, keyed by CustomDictionaryId, with its context id, key and
 * value bound to columns.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class CustomDictionaryConfiguration : EntityTypeConfiguration<CustomDictionary>
    {
        public CustomDictionaryConfiguration()
        {
            this.ToTable("CustomDictionary");
            this.HasKey(p => p.CustomDictionaryId);


            // The column is spelled with upper-case ID; the id is mapped only as a scalar, and no
            // relationship is configured here.
            this.Property(p => p.CustomDictionaryContextId).HasColumnName("CustomDictionaryContextID");
            this.Property(p => p.CustomKey).HasColumnName("CustomKey");
            this.Property(p => p.CustomValue).HasColumnName("CustomValue");
        }
    }
}
