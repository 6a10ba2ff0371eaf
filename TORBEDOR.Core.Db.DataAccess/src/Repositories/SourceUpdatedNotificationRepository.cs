namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    using System;
    using System.Linq;

    using TORBEDOR.Core.Db.DataAccess.Helper.ServiceBroker;
    using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

    /// <summary>
    /// The source updated notification repository.
    /// </summary>
    /// <typeparam name="T"><see cref="object"/></typeparam>
    public class SourceUpdatedNotificationRepository<T> : BaseRepository, ISourceUpdatedNotificationRepository
        where T : class
    {
        /// <summary>
        ///     The SQL dependency.
        /// </summary>
        protected UpdatesDatabaseNotifier UpdatesDatabaseNotifier;

        /// <summary>Initializes a new instance of the <see cref="T:AM.Core.Db.DataAccess.Repositories.SourceUpdatedNotificationRepository`1"/> class. </summary>
        /// <param name="connectionString">database connection string </param>
        protected SourceUpdatedNotificationRepository(string connectionString)
            : base(connectionString)
        {
            // This context is passed to the notifier and is not disposed here.
            var context = GetDbContext();
            this.UpdatesDatabaseNotifier = new UpdatesDatabaseNotifier();
            this.UpdatesDatabaseNotifier.SourceUpdated += this.DatabaseSourceUpdated;
            // Availability is fixed at construction time from what Initialize returns; it is never
            // re-evaluated.
            this.IsDatabaseNotificationAvailable = UpdatesDatabaseNotifier.Initialize(context, connectionString, context.Set<T>());
        }

        public event EventHandler SourceUpdated;

        #region Public Properties

        public bool IsDatabaseNotificationAvailable { get; }
        #endregion

        #region Methods

        /// <summary>
        /// The database source updated.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event params.
        /// </param>
        private void DatabaseSourceUpdated(object sender, EventArgs e)
        {
            // The notifier can be shared by several entity types, so only notifications whose
            // sender is generic over T are forwarded; the sender must be a generic type or First
            // throws.
            if (sender.GetType().GetGenericArguments().First() == typeof(T) && this.SourceUpdated != null)
            {
                this.SourceUpdated(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
