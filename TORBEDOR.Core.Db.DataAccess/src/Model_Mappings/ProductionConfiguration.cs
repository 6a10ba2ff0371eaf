/*
 * Maps the Production entity to the Production table, keyed on ProductionId. It declares the
 * scalar columns and three optional references to Processor, DataCollector and TaskManager through
 * the matching id properties.
 */
using System.Data.Entity.ModelConfiguration;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess.Model_Mappings
{
    public class ProductionConfiguration : EntityTypeConfiguration<Production>
    {
        public ProductionConfiguration()
        {
            // RunningTask, DelayedTasks and ErrorTasks are excluded from the model. Entity
            // Framework neither reads nor writes columns for them, so they live only on the
            // in-memory object.
            Ignore(p => p.RunningTask);
            Ignore(p => p.DelayedTasks);
            Ignore(p => p.ErrorTasks);
            ToTable("Production");
            HasKey(p => p.ProductionId);

            Property(p => p.ClientId).HasColumnName("ClientId");
            Property(p => p.ProcessorId).HasColumnName("ProcessorId");
            Property(p => p.TaskManagerId).HasColumnName("TaskManagerId");
            Property(p => p.DataCollectorId).HasColumnName("DataCollectorId");
            Property(p => p.AllowAutoUpdate).HasColumnName("AllowAutoUpdate");
            Property(p => p.ProcessorPath).HasColumnName("ProcessorPath");
            Property(p => p.PROIdentifier).HasColumnName("PROIdentifier");
            Property(p => p.PROVersion).HasColumnName("PROVersion");
            Property(p => p.PROIsActive).HasColumnName("PROIsActive");
            Property(p => p.TMAIdentifier).HasColumnName("TMAIdentifier");
            Property(p => p.TMAVersion).HasColumnName("TMAVersion");
            Property(p => p.TMAIsActive).HasColumnName("TMAIsActive");
            Property(p => p.DCOIdentifier).HasColumnName("DCOIdentifier");
            Property(p => p.DCOVersion).HasColumnName("DCOVersion");
            Property(p => p.DCOIsActive).HasColumnName("DCOIsActive");
            Property(p => p.ProtocolType).HasColumnName("ProtocolType");

            // Each reference is optional, so a null id means there is no related row. WithMany()
            // with no argument gives the related type no collection back to Production. Disabling
            // cascade means deleting a Processor, DataCollector or TaskManager does not delete its
            // productions.
            HasOptional(p => p.Processor).WithMany().HasForeignKey(p => p.ProcessorId).WillCascadeOnDelete(false);
            HasOptional(p => p.DataCollector).WithMany().HasForeignKey(p => p.DataCollectorId).WillCascadeOnDelete(false);
            HasOptional(p => p.TaskManager).WithMany().HasForeignKey(p => p.TaskManagerId).WillCascadeOnDelete(false);
        }
    }
}
