/*
 * Hands out Entity Framework contexts built from one connection string, either fresh per call or
 * cached. Cached contexts sit in a two-level map from a context id to a method name, so one id
 * keeps one context per method across calls. A cached context lives until DisposeDbContext
 * releases that pair, or until DisposeContext releases every context under the id. Contexts from
 * the parameterless overloads belong to the caller.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;

using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

#endregion

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class BaseRepository : IBaseRepository
    {
        #region Instance Variables

        private readonly String _connectionString;
        /// <summary>
        /// The outer key is the caller's context id and the inner key is the method name. Inner
        /// maps are emptied but never removed.
        /// </summary>
        private readonly IDictionary<Guid, IDictionary<String, DatabaseContext>> _dbContexts = new ConcurrentDictionary<Guid, IDictionary<String, DatabaseContext>>();
        #endregion

        #region Properties

        protected String ConnectionString { get { return _connectionString; } }

        #endregion

        #region Constructors

        protected BaseRepository(String connectionString)
        {
            _connectionString = connectionString;
        }
        #endregion

        #region Methods
        protected DatabaseContext GetDbContext()
        {
            return DatabaseContext.CreateInstance(_connectionString);
        }
        protected DatabaseContext GetDbContext(Guid contextId, String methodName)
        {
            IDictionary<String, DatabaseContext> dbContexts;
            // For example, the first call with id A and "Load" creates the inner map and a
            // context. A second call with A and "Load" returns that same context, while A and
            // "Save" adds a second one.
            if (_dbContexts.TryGetValue(contextId, out dbContexts))
            {
                DatabaseContext dbContext;
                if (dbContexts.TryGetValue(methodName, out dbContext))
                    return dbContext;
                dbContext = DatabaseContext.CreateInstance(_connectionString);
                dbContexts.Add(methodName, dbContext);
                return dbContext;
            }
            var context = DatabaseContext.CreateInstance(_connectionString);
            dbContexts = new ConcurrentDictionary<String, DatabaseContext>();
            dbContexts.Add(methodName, context);
            _dbContexts.Add(contextId, dbContexts);
            return context;
        }
        protected void DisposeDbContext(Guid contextId, String methodName)
        {
            IDictionary<String, DatabaseContext> dbContexts;
            if (_dbContexts.TryGetValue(contextId, out dbContexts))
            {
                DatabaseContext dbContext;
                if (dbContexts.TryGetValue(methodName, out dbContext))
                {
                    dbContext.Dispose();
                    dbContexts.Remove(methodName);
                }
            }
        }
        protected LazyDataDatabaseContext GetLazyDataDbContext()
        {
            return LazyDataDatabaseContext.CreateInstance(_connectionString);
        }
        protected void DetachEntityFromContext(DatabaseContext context, Object entity)
        {
            // A tracked entity is set to Unchanged, so SaveChanges writes none of its pending
            // edits. Untracked entities and null are left as they are.
            if (entity != null)
                if (context.Entry(entity).State != EntityState.Detached)
                    context.Entry(entity).State = EntityState.Unchanged;
        }
        public void DisposeContext(Guid contextId)
        {
            IDictionary<String, DatabaseContext> dbContexts;
            if (_dbContexts.TryGetValue(contextId, out dbContexts))
            {
                foreach (var dbContext in dbContexts)
                    dbContext.Value.Dispose();
                // The outer entry stays, so a later call with this id reuses the emptied map and
                // creates new contexts.
                dbContexts.Clear();
            }
        }
        #endregion
    }
}
