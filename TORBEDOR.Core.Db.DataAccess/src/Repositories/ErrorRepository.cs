/*
 * Manages Error rows with an ordered query for browsing, bulk insert-or-update, delete by id, and
 * two checks. CheckIfInUse tests whether any Log row refers to a selected error through ErrorId,
 * and CheckIfUnique tests whether an ErrorId is free. LoadAll leaves its query on a context
 * obtained under the caller's guid. The other methods use short-lived contexts.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class ErrorRepository : BaseRepository, IErrorRepository
    {
        public ErrorRepository(string connectionString) : base(connectionString)
        {

        }

        public IQueryable LoadAll(System.Guid contextGuid, string filter)
        {
            DisposeDbContext(contextGuid, "LoadAll");
            return GetDbContext(contextGuid, "LoadAll").Errors.OrderBy(t => t.ErrorId);
        }

        public void Delete(IList<Error> errors)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var error in errors)
                {
                    // Ids without a row are skipped; all removals commit in one SaveChanges.
                    var err = dbContext.Errors.FirstOrDefault(item => item.ErrorId == error.ErrorId);
                    if (err != null)
                        dbContext.Errors.Remove(err);
                }
                dbContext.SaveChanges();
            }
        }

        public void Save(IList<Error> list)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var item in list)
                {
                    // Each item is inserted or updated by key, and the whole list is committed by
                    // the single SaveChanges below.
                    dbContext.Errors.AddOrUpdate(item);
                }
                dbContext.SaveChanges();
            }
        }

        public bool CheckIfInUse(IList<Error> selectedItems)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var selectedItem in selectedItems)
                {
                    // The first referenced error returns true without checking the rest; an empty
                    // list returns false.
                    if (dbContext.Logs.Any(item => item.ErrorId == selectedItem.ErrorId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool CheckIfUnique(Error error)
        {
            using (var dbContext = GetDbContext())
            {
                // True when no Error row has this ErrorId.
                return !dbContext.Errors.Any(item => item.ErrorId == error.ErrorId);
            }
        }
    }
}
