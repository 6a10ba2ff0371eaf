/*
 * Loads, saves, deletes and checks CustomDictionaryContext rows, which CustomDictionary rows
 * reference through CustomDictionaryContextId. LoadAll returns a query that has not run yet, on a
 * context obtained under the caller's guid. The other methods each open a context in a using block
 * and finish before it closes. CheckIfInUse and CheckIfUnique let a caller test references or
 * existing ids before calling Delete or Save.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class CustomDictionaryContextRepository : BaseRepository, ICustomDictionaryContextRepository
    {
        public CustomDictionaryContextRepository(string connectionString)
            : base(connectionString)
        {
        }

        public IQueryable LoadAll(Guid contextGuid, string filter)
        {
            DisposeDbContext(contextGuid, "LoadAll");
            // DisposeDbContext and GetDbContext get the same guid and "LoadAll" key, and the query
            // runs on that context only when the caller enumerates it.
            return GetDbContext(contextGuid, "LoadAll").CustomDictionaryContexts.OrderBy(t => t.CustomDictionaryContextId);
        }

        public void Delete(IList<CustomDictionaryContext> customDictionaryContexts)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var customDictionaryContext in customDictionaryContexts)
                {
                    // Ids without a matching row are skipped; all removals commit together below.
                    var item = dbContext.CustomDictionaryContexts.FirstOrDefault(item1 => item1.CustomDictionaryContextId == customDictionaryContext.CustomDictionaryContextId);
                    if (item != null)
                        dbContext.CustomDictionaryContexts.Remove(item);
                }
                dbContext.SaveChanges();
            }
        }

        public void Save(List<CustomDictionaryContext> list)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var item in list)
                {
                    // AddOrUpdate inserts items whose key is absent and updates the rest. Unlike
                    // the CustomDictionary save, no navigation property is cleared first, and one
                    // SaveChanges commits the whole list.
                    dbContext.CustomDictionaryContexts.AddOrUpdate(item);
                }
                dbContext.SaveChanges();
            }
        }

        public bool CheckIfUnique(CustomDictionaryContext customDictionaryContext)
        {
            using (var dbContext = GetDbContext())
            {
                    // Uniqueness is judged only by CustomDictionaryContextId, not by the Context
                    // text: true when no row has that id.
                    return !dbContext.CustomDictionaryContexts.Any(item => item.CustomDictionaryContextId == customDictionaryContext.CustomDictionaryContextId);
            }
        }

        public bool CheckIfInUse(IList<CustomDictionaryContext> selectedItems)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var selectedItem in selectedItems)
                {
                    // The first context that any CustomDictionary row references returns true
                    // without querying the rest; an empty list returns false.
                    if (dbContext.CustomDictionaries.Any(item => item.CustomDictionaryContextId == selectedItem.CustomDictionaryContextId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public IList<CustomDictionaryContext> GetCustomDictionaryContextList()
        {
            using (var dbContext = GetDbContext())
            {
                // ToList loads every row before the context is disposed.
                return dbContext.CustomDictionaryContexts.ToList();
            }
        }
    }
}
