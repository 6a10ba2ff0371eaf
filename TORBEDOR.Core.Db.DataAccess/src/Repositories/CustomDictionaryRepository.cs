/*
 * Reads and writes CustomDictionary key/value rows, each belonging to a CustomDictionaryContext.
 * Lookups filter either by the related context's Context text or directly by
 * CustomDictionaryContextId, and each one loads its results in a short-lived context before
 * returning. GetCustomValue narrows a lookup to one value. LoadAll returns a query that has not
 * run yet, loads the related context with each row, and uses a context obtained under the caller's
 * guid. Save clears the navigation property so that only the foreign key links each row.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
using TORBEDOR.Logging;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class CustomDictionaryRepository : BaseRepository, ICustomDictionaryRepository
    {
        public CustomDictionaryRepository(string connectionString) : base(connectionString)
        {

        }

        public string GetCustomValue(string context, string customKey)
        {
            using (var dbContext = GetDbContext())
            {
                // Both filters become SQL, with a join to the context table for Context, so
                // matching follows the database's string comparison rules.
                var customDictionaries = dbContext.CustomDictionaries.Where(d => d.CustomDictionaryContext.Context.Equals(context)).Where(d => d.CustomKey.Equals(customKey)).ToList();
                
                // No match gives null, which looks the same as a found row whose CustomValue is
                // null.
                if (customDictionaries.Count == 0)
                {
                    return null;
                }

                // Duplicates are only logged at Info level; the first row of an unordered result
                // is used, so which duplicate wins is not fixed.
                if (customDictionaries.Count > 1)
                {
                    LogHelper.Info("More than 1 key found for context: " + context + " and key " + customKey + " ");
                }
                // With two rows for the same context and key holding "A" and "B", either value may
                // come back.
                return customDictionaries[0].CustomValue;
            }
        }

        /// <summary>
        /// Get all dictionaries by context and custom key
        /// </summary>
        /// <param name="context"> Context value.</param>
        /// <param name="customKey">CustomKeyvalue</param>
        /// <returns>List with all dictionaries that matched conditions.</returns>
        public List<CustomDictionary> GetDictionaries(string context, string customKey)
        {
            using (var dbContext = GetDbContext())
            {
                // Unlike GetCustomValue, every match is returned; an empty list means none.
                return dbContext.CustomDictionaries.Where(d => d.CustomDictionaryContext.Context.Equals(context)).Where(d => d.CustomKey.Equals(customKey)).ToList();
            }
        }

        /// <summary>
        /// Get all dictionaries by context id and custom key
        /// </summary>
        /// <param name="contextId"> Context id.</param>
        /// <param name="customKey">CustomKeyvalue</param>
        /// <returns>List with all dictionaries that matched conditions.</returns>
        public List<CustomDictionary> GetDictionaries(int contextId, string customKey)
        {
            using (var dbContext = GetDbContext())
            {
                // Filters on the foreign key itself, so no join to the context table is needed.
                return dbContext.CustomDictionaries.Where(d => d.CustomDictionaryContextId == contextId).Where(d => d.CustomKey.Equals(customKey)).ToList();
            }
        }

        public List<CustomDictionary> GetDictionariesInContext(int contextId)
        {
            using (var dbContext = GetDbContext())
            {
                return dbContext.CustomDictionaries.Where(d => d.CustomDictionaryContextId == contextId).ToList();
            }
        }

        public IQueryable<CustomDictionary> LoadAll(System.Guid contextGuid, string filter)
        {
            DisposeDbContext(contextGuid, "LoadAll");
            // Include fills CustomDictionaryContext on each row when the caller enumerates; the
            // context is obtained under the guid and "LoadAll" key and left open.
            return GetDbContext(contextGuid, "LoadAll").CustomDictionaries.Include(item => item.CustomDictionaryContext).OrderBy(t => t.CustomDictionaryId);
        }

        public void Delete(IList<CustomDictionary> customDictionaries)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var customDictionary in customDictionaries)
                {
                    // Each row is fetched by id in this context; ids without a row are skipped and
                    // all removals commit together.
                    var item = dbContext.CustomDictionaries.FirstOrDefault(item1 => item1.CustomDictionaryId == customDictionary.CustomDictionaryId);
                    if (item != null)
                        dbContext.CustomDictionaries.Remove(item);
                }
                dbContext.SaveChanges();
            }
        }

        public void Save(List<CustomDictionary> list)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var item in list)
                {
                    // The navigation property is cleared before AddOrUpdate, so the related
                    // context object is not written along with the row; the caller's objects
                    // change in place.
                    DetachChildEntity(item);
                    dbContext.CustomDictionaries.AddOrUpdate(item);
                }
                dbContext.SaveChanges();
            }
        }

        private void DetachChildEntity(CustomDictionary dictionary)
        {
            // The id is kept and restored around nulling the navigation property, which can reset
            // it; a row with context id 5 still has 5 afterwards.
            var contextId = dictionary.CustomDictionaryContextId;
            dictionary.CustomDictionaryContext = null;
            dictionary.CustomDictionaryContextId = contextId;
        }

    }
}
