using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using TORBEDOR.Logging;

namespace TORBEDOR.Core.Db.DataAccess.Helper.ServiceBroker
{
    /// <summary>
    /// Keeps EF-loaded collections current: each collection is tied to a one-shot SqlDependency,
    /// and it is reloaded and re-subscribed whenever SQL Server reports a change.
    /// </summary>
    public class UpdatesDatabaseNotifier
    {
        /// <summary>
        /// The call context cookie used to store the dependency id. (Found it in the sql dependency source code)
        /// </summary>
        const string SqlDependencyCookie = "MS.SqlDependencyCookie";

       /// <summary>
       ///Connections are registered to the sql dependency listener which checks for changes to the database 
       /// And performs the event handler
       /// </summary>
        private static readonly HashSet<string> ConnectionStrings = new HashSet<string>();

        /// <summary>
        /// Raised with the refreshed collection as sender after the observed data changed
        /// </summary>
        public event EventHandler SourceUpdated;
        /// <summary>
        /// The object context where the refresh of the data is performed
        /// Sets once in the initialize methode
        /// </summary>
        private ObjectContext _objectContext;

        /// <summary>
        /// With this dictionary the collections are linked with the sql dependency. It is also the
        /// lock that keeps the dictionary and the object context to one thread at a time, since
        /// change notifications arrive on pool threads.
        /// </summary>
        private readonly Dictionary<string, IEnumerable> _collections = new Dictionary<string, IEnumerable>();

        /// <summary>
        /// Initializes the notifier and generates the service broker based data changed listener
        /// </summary>
        /// <param name="dbContext"> The database context.</param>
        /// <param name="connectionString">Connection string for of the database containing the table dependencies.</param>
        /// <param name="collection">Observable collection containing the data</param>
        public bool Initialize(DbContext dbContext, string connectionString, IEnumerable collection)
        {
            // Refresh needs the ObjectContext underneath the DbContext. A second Initialize call
            // replaces it for all collections of this instance.
            var contextAdapter =(IObjectContextAdapter)dbContext;
            _objectContext = contextAdapter.ObjectContext;

            try
            {
                // The string is recorded only after Start succeeds, so if Start throws, later calls
                // with the same string retry it.
                if (!ConnectionStrings.Contains(connectionString))
                {
                    SqlDependency.Start(connectionString);
                    ConnectionStrings.Add(connectionString);
                }

                lock (_collections)
                {
                    UpdateCollection(collection);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e.Message);
                // A failed refresh leaves no query on the new dependency, so its entry is dropped.
                StopAutoRefresh(collection);
                return false;
            }
            return true;

        }



        /// <summary>
        /// Removes a collection from the observed list
        /// </summary>
        /// <param name="collection">The list with the data to stop observing</param>
        public void StopAutoRefresh(IEnumerable collection)
        {
            lock (_collections)
            {
                // Searches by reference equality on the collection. ToList copies the entries so the
                // lookup does not depend on the dictionary while it is changed.
                var item = _collections.ToList().FirstOrDefault(kvp1 => kvp1.Value == collection);


                // A default pair means no match was found. Removing the entry only stops
                // re-subscription; a notification already pending is ignored because its id is gone.
                if (!item.Equals(new KeyValuePair<string, IEnumerable>()))
                {
                    _collections.Remove(item.Key);
                }
            }

        }

        /// <summary>
        /// Called whenever the observed  data changes.
        /// </summary>
        /// <param name="sender">SQL Dependency which changes the data</param>
        /// <param name="e">SqlNotificationEventArgs</param>
        private void OnDataSourceChange(object sender, SqlNotificationEventArgs e)
        {
            // Invalid means the query can never be notified, so the collection is not
            // re-subscribed and stops refreshing.
            if (e.Info == SqlNotificationInfo.Invalid)
            {
                LogHelper.Error("SqlNotification:  A statement was provided that cannot be notified.");
                return;
            }


            try
            {

                var dependency = (SqlDependency)sender;
                // Get the id from the sqldependency
                var dependencyId = dependency.Id;

                // Get the Collection which was registered to the dependency                

                IEnumerable changedCollection;
                // SqlDependency fires only once, so the old id is dropped and UpdateCollection
                // registers the collection again under a new id.
                lock (_collections)
                {
                    if (_collections.TryGetValue(dependencyId, out changedCollection))
                    {
                        // remove the collection from the dependency checking
                        _collections.Remove(dependencyId);
                        // refresh the collection and reregister the collection to the sql dependency
                        UpdateCollection(changedCollection);
                    }
                }

                // Call the sourceUpdated event handler, if its bound and the collection was
                // registered; it runs outside the lock.
                if (changedCollection != null && SourceUpdated != null)
                {
                    // The refreshed collection is passed as the sender, not this notifier.
                    SourceUpdated(changedCollection, e);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("Error in OnChange: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Refreshes a data collection with the freshest data from the mssql database
        /// </summary>
        /// <param name="collection">The collection which should be refreshed</param>
        private void UpdateCollection(IEnumerable collection)
        {
            // The previous cookie is saved and restored in finally so unrelated commands on this
            // logical call context are not tied to this dependency.
            var oldContext = CallContext.GetData(SqlDependencyCookie);
            try
            {
                var dependency = new SqlDependency();

                // The collection is registered before the refresh query runs, so a change
                // notification racing the refresh can still find it.
                _collections.Add(dependency.Id, collection);

                // this trick is important!!!
                // It makes sure that the SqlDependency will only hold the reference to the CollectionChanged event handler 
                // if there is a peding request.
                // The sql dependency has to be re-registered for an update which creates a new request
                // otherwise the sql dependency will be re-registered to the old request.
                CallContext.SetData(SqlDependencyCookie, dependency.Id);

                dependency.OnChange += OnDataSourceChange;

                // The refresh query runs while the cookie is set, which ties it to this
                // dependency. StoreWins overwrites local entity values with database values.
                _objectContext.Refresh(RefreshMode.StoreWins, collection);

            }
            finally
            {
                CallContext.SetData(SqlDependencyCookie, oldContext);
            }
        }

    }
}
