using System.Data.Entity;
// Custom References
using TORBEDOR.Core.Db.DataAccess.Model_Mappings;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess
{
    /// <summary>
    /// Defines the DbContext representation for a LazyDataDatabaseContext within our Model
    /// </summary>
    public class LazyDataDatabaseContext : DbContext
    {
        /// <summary>
        /// Only the TaskInputData set is exposed here, so this context maps a single entity and is
        /// kept apart from DatabaseContext.
        /// </summary>
        public virtual IDbSet<TaskInputData> TaskInputData { get; set; }

        /// <summary>
        /// Our Db repository Context instance. Private so that instances
        /// are obtained through CreateInstance
        /// </summary>
        private LazyDataDatabaseContext(string connectionString)
            : base(connectionString)
        {
            // Initializes the database Argument with null, so that if Database Context is used
            // within a using block, it will not throw an error
            Database.SetInitializer<LazyDataDatabaseContext>(null);
        }

        /// <summary>
        /// Creates a new DbContext instance
        /// </summary>
        /// <returns></returns>
        public static LazyDataDatabaseContext CreateInstance(string connectionString)
        {
            // Each call returns a fresh context, and the caller owns it and must dispose it.
            return new LazyDataDatabaseContext(connectionString);
        }


        /// <summary>
        /// Utilizes entity configurations (via the ModelBuilder) to configure our Dbcontext to utilize our entity configurations 
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // TaskInputData is mapped only through this configuration, so a change to its table or
            // columns belongs in TaskInputDataConfiguration.
            modelBuilder.Configurations.Add(new TaskInputDataConfiguration());
        }

    }
}
