/*
 * Maps Credentials onto its table and makes each row depend on exactly one Application and one
 * Client through the ApplicationId and ClientId foreign keys.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class CredentialsConfiguration : EntityTypeConfiguration<Credentials>
    {
        public CredentialsConfiguration()
        {
            this.ToTable("Credentials");
            this.HasKey(x => x.CredentialsId);

            this.Property(x => x.Loginname).HasColumnName("Loginname");
            this.Property(x => x.LoginPassword).HasColumnName("LoginPassword");
            this.Property(x => x.Description).HasColumnName("Description");
            this.Property(x => x.Expirationdate).HasColumnName("Expirationdate");
            this.Property(x => x.ApplicationId).HasColumnName("ApplicationID");
            this.Property(x => x.ClientId).HasColumnName("ClientID");

            // WithMany() with no argument gives Application no Credentials collection; cascade
            // delete means that deleting an Application also deletes every Credentials row
            // pointing at it.
            this.HasRequired(x => x.Application).WithMany().HasForeignKey(x => x.ApplicationId)
                .WillCascadeOnDelete(true);
            // The same holds for Client: removing a Client removes its Credentials rows too.
            this.HasRequired(x => x.Client).WithMany().HasForeignKey(x => x.ClientId)
                .WillCascadeOnDelete(true);
        }
    }
}
