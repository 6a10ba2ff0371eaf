/*
 * Manages DataCollector rows with four operations: an ordered query for browsing, insert-or-update
 * of one collector, bulk delete by id, and a check for remaining references. The reference check
 * looks at Productions, Logs and InputDefs through their DataCollectorId columns. LoadAll leaves
 * its query on a context obtained under the caller's guid. Every other method opens and disposes
 * its own context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class DataCollectorRepository : BaseRepository, IDataCollectorRepository
    {
        public DataCollectorRepository(string connectionString) : base(connectionString)
        {
        }

        public IQueryable LoadAll(System.Guid contextGuid, string filter)
        {
            DisposeDbContext(contextGuid, "LoadAll");
            // The query runs only when the caller enumerates it, on the context held under the
            // guid and "LoadAll".
            return GetDbContext(contextGuid, "LoadAll").DataCollectors.OrderBy(t => t.DataCollectorId);
        }

        public void Save(DataCollector dataCollector)
        {
            using (var dbContext = GetDbContext())
            {
                // Inserts when the key is new, otherwise updates, and commits at once.
                dbContext.DataCollectors.AddOrUpdate(dataCollector);
                dbContext.SaveChanges();
            }
        }

        public void Delete(IList<DataCollector> dataCollectors)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var dataCollector in dataCollectors)
                {
                    // Ids without a row are skipped; removals commit together.
                    var collector = dbContext.DataCollectors.FirstOrDefault(item => item.DataCollectorId == dataCollector.DataCollectorId);
                    if (collector != null)
                        dbContext.DataCollectors.Remove(collector);
                }
                dbContext.SaveChanges();
            }
        }

        public bool CheckIfInUse(IList<DataCollector> selectedItems)
        {
            using (var dbContext = GetDbContext())
            {
                foreach (var dataCollector in selectedItems)
                {
                    // All three tables are queried for each collector, even if the first already
                    // has a hit. Any reference returns true at once, and an empty list returns
                    // false.
                    var existInProduction = dbContext.Productions.Any(item => item.DataCollectorId == dataCollector.DataCollectorId);
                    var existInLog = dbContext.Logs.Any(item => item.DataCollectorId == dataCollector.DataCollectorId);
                    var existInInputDef = dbContext.InputDefs.Any(item => item.DataCollectorId == dataCollector.DataCollectorId);

                    if (existInProduction || existInLog || existInInputDef)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
