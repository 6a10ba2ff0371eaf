/*
 * Entity Framework context for the task, processing, logging, dictionary and application-window
 * entities, obtained only through the static CreateInstance factory because its constructor is
 * private. The constructor turns off the database initializer, so EF never creates or migrates the
 * schema, and turns on lazy loading. OnModelCreating runs when EF first builds the model for this
 * context type and registers one fluent configuration per entity set.
 */
using System.Data.Entity;
// Custom References
using TORBEDOR.Core.Db.DataAccess.Model_Mappings;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DataAccess
{
    /// <summary>
    /// Defines the DbContext representation for a DatabaseContext within our Model
    /// </summary>
    public class DatabaseContext : DbContext
    {
        /// <summary>
        /// Each set is mapped by the configuration of the same entity registered in
        /// OnModelCreating; being virtual IDbSet properties, a derived class can override them.
        /// </summary>
        public virtual IDbSet<TaskStatus> TaskStatus { get; set; }
        public virtual IDbSet<TaskType> TaskTypes { get; set; }
        public virtual IDbSet<Task> Tasks { get; set; }
        public virtual IDbSet<Processor> Processors { get; set; }
        public virtual IDbSet<DataCollector> DataCollectors { get; set; }
        public virtual IDbSet<Production> Productions { get; set; }
        public virtual IDbSet<Info> Infos { get; set; }
        public virtual IDbSet<Log> Logs { get; set; }
        public virtual IDbSet<Client> Clients { get; set; }
        public virtual IDbSet<DBVersion> DbVersions { get; set; }
        public virtual IDbSet<TaskManager> TaskManagers { get; set; }

        /// <summary>
        /// This second group of sets pairs with the second block of configurations in
        /// OnModelCreating, which includes the ApplicationWindow and ApplicationElement sets used
        /// by the repositories.
        /// </summary>
        public virtual IDbSet<SourceType> SourceTypes { get; set; }
        public virtual IDbSet<InputDef> InputDefs { get; set; }
        public virtual IDbSet<InputType> InputTypes { get; set; }
        public virtual IDbSet<CustomDictionary> CustomDictionaries { get; set; }
        public virtual IDbSet<CustomDictionaryContext> CustomDictionaryContexts { get; set; }
        public virtual IDbSet<Error> Errors { get; set; }
        public virtual IDbSet<Position> Positions { get; set; }
        public virtual IDbSet<Screen> Screens { get; set; }
        public virtual IDbSet<Application> Applications { get; set; }
        public virtual IDbSet<ApplicationVariation> ApplicationVariations { get; set; }
        public virtual IDbSet<ApplicationWindow> ApplicationWindows { get; set; }
        public virtual IDbSet<ApplicationElement> ApplicationElements { get; set; }
        public virtual IDbSet<Credentials> Credentials { get; set; }

        /// <summary>
        /// Our Db repository Context instance. Private so that instances
        /// are obtained through CreateInstance
        /// </summary>
        private DatabaseContext(string connectionString)
            : base(connectionString)
        {
            // Initializes the database Argument with null, so that if Database Context is used
            // within a using block, it will not throw an error
            Database.SetInitializer<DatabaseContext>(null);
            // Navigation properties then load on first access, which needs this context to still
            // be undisposed; an entity read inside a using block and navigated after it ends fails
            // on any relation that was not already loaded.
            this.Configuration.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Creates a new DbContext instance
        /// </summary>
        /// <returns></returns>
        public static DatabaseContext CreateInstance(string connectionString)
        {
            // Each call opens a fresh context, and the caller owns it and must dispose it, as the
            // repository methods that wrap GetDbContext in a using block do.
            return new DatabaseContext(connectionString);
        }

        /// <summary>
        /// Utilizes entity configurations (via the ModelBuilder) to configure our Dbcontext to utilize our entity configurations 
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base call runs first so the registrations below are added to the builder EF
            // passes in.
            base.OnModelCreating(modelBuilder);

            // Every set declared above has exactly one configuration registered in these two
            // blocks; a new set needs its configuration added here, or EF maps it by convention
            // alone.
            modelBuilder.Configurations.Add(new TaskStatusConfiguration());
            modelBuilder.Configurations.Add(new TaskTypeConfiguration());
            modelBuilder.Configurations.Add(new ProcessorConfiguration());
            modelBuilder.Configurations.Add(new DataCollectorConfiguration());
            modelBuilder.Configurations.Add(new TaskConfiguration());
            modelBuilder.Configurations.Add(new ProductionConfiguration());
            modelBuilder.Configurations.Add(new TaskManagerConfiguration());
            modelBuilder.Configurations.Add(new ClientConfiguration());
            modelBuilder.Configurations.Add(new InfoConfiguration());
            modelBuilder.Configurations.Add(new LogConfiguration());
            modelBuilder.Configurations.Add(new DBVersionConfiguration());

            // Second block, matching the second group of sets one for one.
            modelBuilder.Configurations.Add(new SourceTypeConfiguration());
            modelBuilder.Configurations.Add(new CustomDictionaryConfiguration());
            modelBuilder.Configurations.Add(new CustomDictionaryContextConfiguration());
            modelBuilder.Configurations.Add(new ErrorConfiguration());
            modelBuilder.Configurations.Add(new InputDefConfiguration());
            modelBuilder.Configurations.Add(new InputTypeConfiguration());
            modelBuilder.Configurations.Add(new PositionConfiguration());
            modelBuilder.Configurations.Add(new ScreenConfiguration());
            modelBuilder.Configurations.Add(new ApplicationConfiguration());
            modelBuilder.Configurations.Add(new ApplicationVariationConfiguration());
            modelBuilder.Configurations.Add(new ApplicationWindowConfiguration());
            modelBuilder.Configurations.Add(new ApplicationElementConfiguration());
            modelBuilder.Configurations.Add(new CredentialsConfiguration());
        }
    }
}
