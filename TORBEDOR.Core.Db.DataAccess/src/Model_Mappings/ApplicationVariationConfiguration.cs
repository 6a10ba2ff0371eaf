/*
 * Maps ApplicationVariation onto its table for Entity Framework, keyed by ApplicationVariationId,
 * with four properties bound to columns of the same names.
 */
using System;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    class ApplicationVariationConfiguration : EntityTypeConfiguration<ApplicationVariation>
    {
        public ApplicationVariationConfiguration()
        {
            this.ToTable("ApplicationVariation");
            this.HasKey(p => p.ApplicationVariationId);

            this.Property(p => p.Name).HasColumnName("Name");
            this.Property(p => p.Description).HasColumnName("Description");
            // ApplicationId is mapped only as a plain column here; this class configures no
            // relationship to Application.
            this.Property(p => p.ApplicationId).HasColumnName("ApplicationId");
            this.Property(p => p.AutomationTypeID).HasColumnName("AutomationTypeID");
        }
    }
}
