/*
 * Reads, saves and deletes Credentials rows through Entity Framework contexts taken from
 * BaseRepository. The lookups and the delete each open a context in a using block and run their
 * query before it closes, and lookup failures are logged and turned into null. LoadAll instead
 * returns an ordered query that has not run yet, on a context it leaves open, so the caller
 * enumerates it later. Every save goes through Save(Credentials), which clears the Client and
 * Application navigation properties but keeps their ids, then calls AddOrUpdate and SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
using TORBEDOR.Logging;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class CredentialsRepository : BaseRepository, ICredentialsRepository
    {
        public CredentialsRepository(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Get credentials from database by application and client.
        /// </summary>
        /// <param name="applicationId">Application id.</param>
        /// <param name="clientId">Client id</param>
        /// <returns>Credentials.</returns>
        public Credentials GetCredentials(int applicationId, int clientId)
        {
            using (var dbContext = GetDbContext())
            {
                try
                {
                    // Returns the first row matching both ids, or null when none does; with no
                    // ordering given, which of several matching rows comes first is not fixed.
                    return dbContext.Credentials.FirstOrDefault(item => item.ApplicationId == applicationId
                        && item.ClientId == clientId);
                }
                catch (Exception ex)
                {
                    // The full exception text, stack trace included, is logged and then swallowed,
                    // so null means either "no row" or "query failed".
                    LogHelper.Error(ex.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// Get credentials from database.
        /// </summary>
        /// <param name="clientId">Client id</param>
        /// <returns>Credentials.</returns>
        public List<Credentials> GetCredentials(int clientId)
        {
            using (var dbContext = GetDbContext())
            {
                try
                {
                    // ToList runs inside the using block; an empty list means no rows for the
                    // client, while null means the query threw.
                    return dbContext.Credentials.Where(c => c.ClientId == clientId).ToList();
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// Get credentials from database.
        /// </summary>
        /// <returns>Credentials.</returns>
        public IQueryable<Credentials> LoadAll()
        {
            LogHelper.Debug("Load all credentials.");

            // Not wrapped in using, because the query is deferred and needs its context when the
            // caller enumerates it; ordering by CredentialsId gives a fixed order.
            return GetDbContext().Credentials.OrderBy(t => t.CredentialsId);
        }

        /// <summary>
        /// Save credentials in database.
        /// </summary>
        /// <param name="credentials">Credentials to save.</param>
        public void Save(IList<Credentials> credentials)
        {
            // Count is read first, so a null list throws here before any context is opened.
            LogHelper.Debug(string.Format("Save {0} credentials.", credentials.Count));

            using (var dbContext = GetDbContext())
            {
                // Each item is committed on its own by Save(Credentials), so if a later item
                // fails, the earlier ones are already written.
                foreach (var credential in credentials)
                {
                    Save(credential);
                }

                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Save credential in database.
        /// </summary>
        /// <param name="credential">Credentials to save.</param>
        public void Save(Credentials credential)
        {
            using (var dbContext = GetDbContext())
            {
                // Marking an unchanged tracked entity Modified makes SaveChanges write all its
                // columns; if the context does not track the object, Entry reports Detached and
                // this step is skipped.
                if (dbContext.Entry(credential).State == System.Data.Entity.EntityState.Unchanged)
                {
                    dbContext.Entry(credential).State = System.Data.Entity.EntityState.Modified;
                }

                // Only the foreign-key ids link the row, so AddOrUpdate does not also take in the
                // Client and Application objects; the caller's object is changed in place.
                DetachChildEntities(credential);

                // AddOrUpdate matches on the entity key, updating an existing CredentialsId and
                // inserting otherwise.
                dbContext.Credentials.AddOrUpdate(credential);
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Delete credentials from database.
        /// </summary>
        /// <param name="credentials">Credentials to delete.</param>
        public void Delete(IList<Credentials> credentials)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var credential in credentials)
                {
                    // Rows are looked up again by id in this context, so the passed objects need
                    // not be tracked; missing ids are skipped, and all removals commit in the one
                    // SaveChanges.
                    var cred = dbContext.Credentials.FirstOrDefault(item => item.CredentialsId == credential.CredentialsId);
                    if (cred != null)
                    {
                        dbContext.Credentials.Remove(cred);
                    }
                }

                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Detach child entity from parent
        /// </summary>
        /// <param name="credential">Parent entity.</param>
        private void DetachChildEntities(Credentials credential)
        {
            // The ids are copied before the navigation properties are nulled and written back
            // after, since nulling them can reset the foreign keys; ApplicationId 7 and ClientId 3
            // stay 7 and 3.
            var applicationId = credential.ApplicationId;
            var clientId = credential.ClientId;

            credential.Client = null;
            credential.Application = null;

            credential.ClientId = clientId;
            credential.ApplicationId = applicationId;
        }
    }
}
