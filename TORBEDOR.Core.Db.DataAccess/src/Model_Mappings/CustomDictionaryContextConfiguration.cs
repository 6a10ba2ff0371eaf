/*
 * Maps CustomDictionaryContext onto its table, keyed by CustomDictionaryContextId, with the
 * context and its two time values bound to same-named columns.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class CustomDictionaryContextConfiguration : EntityTypeConfiguration<CustomDictionaryContext>
    {
        public CustomDictionaryContextConfiguration()
        {
            this.ToTable("CustomDictionaryContext");
            this.HasKey(p => p.CustomDictionaryContextId);


            this.Property(p => p.Context).HasColumnName("Context");
            // No column type is set here, so these columns take EF's defaults for the entity's
            // property types.
            this.Property(p => p.LastRefreshTime).HasColumnName("LastRefreshTime");
            this.Property(p => p.CacheExpirationTime).HasColumnName("CacheExpirationTime");
        }
    }
}
