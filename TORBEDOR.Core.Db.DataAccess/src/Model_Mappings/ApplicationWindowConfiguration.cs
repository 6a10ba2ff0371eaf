/*
 * Maps ApplicationWindow for Entity Framework onto the table named Applicationwindow, keyed by
 * ApplicationWindowId, with five properties bound to named columns.
 */
using System;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    class ApplicationWindowConfiguration : EntityTypeConfiguration<ApplicationWindow>
    {
        public ApplicationWindowConfiguration()
        {
            // The table name is written with a lower-case w, so whether it matches a table cased
            // differently depends on the database's identifier collation.
            this.ToTable("Applicationwindow");
            this.HasKey(p => p.ApplicationWindowId);


            this.Property(p => p.Name).HasColumnName("Name");
            this.Property(p => p.Description).HasColumnName("Description");
            this.Property(p => p.ApplicationId).HasColumnName("ApplicationID");
            this.Property(p => p.SelectorValue).HasColumnName("SelectorValue");
            this.Property(p => p.InformativeScreenshot).HasColumnName("InformativeScreenshot");
        }
    }
}
