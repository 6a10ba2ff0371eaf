/*
 * Maps the Application entity onto the Application table for Entity Framework, with ApplicationId
 * as the key and five properties bound to columns of the same names.
 */
using System;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    class ApplicationConfiguration : EntityTypeConfiguration<Application>
    {
        public ApplicationConfiguration()
        {
            this.ToTable("Application");
            // EF identifies, updates and deletes Application rows only by this key.
            this.HasKey(p => p.ApplicationId);


            this.Property(p => p.Name).HasColumnName("Name");
            this.Property(p => p.Version).HasColumnName("Version");
            this.Property(p => p.ApplicationTypeId).HasColumnName("ApplicationTypeId");
            this.Property(p => p.Path).HasColumnName("Path");
            this.Property(p => p.InformativeScreenshot).HasColumnName("InformativeScreenshot");
        }
    }
}
