/*
 * Maps Client onto the Client table with ClientId as the key, binds four properties to same-named
 * columns, and configures its one-to-many link to Productions.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class ClientConfiguration : EntityTypeConfiguration<Client>
    {
        public ClientConfiguration()
        {
            this.ToTable("Client");
            this.HasKey(p => p.ClientId);

            this.Property(p => p.Description).HasColumnName("Description");
            this.Property(p => p.IdentificationExpression).HasColumnName("IdentificationExpression");
            this.Property(p => p.IdentificationValue).HasColumnName("IdentificationValue");
            this.Property(p => p.EncryptionPublicKey).HasColumnName("EncryptionPublicKey");
            // Each Production must have a Client; with cascade delete off, deleting a Client does
            // not remove its Productions, so they have to be removed or moved to another Client
            // first.
            this.HasMany(p => p.Productions).WithRequired(p => p.Client).WillCascadeOnDelete(false);
        }
    }
}
