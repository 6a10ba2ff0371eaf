/*
 * Manages Production rows through Entity Framework, giving reads, batch saves, batch deletes and
 * an in-use check against tasks. Most methods open a short-lived context and dispose it before
 * returning. LoadAllProductionEnvironment instead returns a deferred query tied to a context kept
 * under the caller's Guid. Save first strips related objects from each production so that only the
 * productions themselves are written.
 */
namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Linq;

    using TORBEDOR.Core.Db.DomainModelEntities.Entities;
    using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
    using TORBEDOR.Logging;

    public class ProductionRepository : BaseRepository, IProductionRepository
    {
        public ProductionRepository(string connectionString)
            : base(connectionString)
        {
        }

        public Production GetProductionById(int productionId)
        {
            using (var context = this.GetDbContext())
            {
                try
                {
                    // Returns null both when no row has this id and when the query throws; the
                    // exception is logged in the second case.
                    return context.Productions.FirstOrDefault(p => p.ProductionId == productionId);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                    return null;
                }
            }
        }

        public IQueryable<Production> LoadAllProductionEnvironment(Guid contextGuid, string filter = null)
        {
            LogHelper.Info("Load all production environments");
            // Any context already held under this Guid is disposed first, so each call starts from
            // a fresh context and sees current data.
            this.DisposeDbContext(contextGuid, "LoadAllProductionEnvironment");
            // The query is not run here; it executes when the caller enumerates it. Client,
            // Processor, DataCollector and TaskManager are loaded in the same query.
            return
                this.GetDbContext(contextGuid, "LoadAllProductionEnvironment")
                    .Productions.AsQueryable()
                    .Include(item => item.Processor)
                    .Include(item => item.DataCollector)
                    .Include(item => item.Client)
                    .Include(item => item.TaskManager)
                    .OrderBy(t => t.ProductionId);
        }

        public List<Production> GetProductionsOfClient(int clientID)
        {
            using (var context = this.GetDbContext())
            {
                return
                    context.Productions.AsQueryable().Where(prod => prod.ClientId == clientID).OrderBy(t => t.ProductionId).ToList();
            }
        }

        /// <summary>
        /// Counts distinct non-null ClientId values. For example, client ids {1, 1, null, 2} give
        /// distinct {1, null, 2}, and the count is 2.
        /// </summary>
        public int ProductionEnvironmentClientsCount(string filter)
        {
            LogHelper.Info("Count production environments clients");
            using (var context = this.GetDbContext())
            {
                return
                    context.Productions.AsQueryable()
                        .Select(item => item.ClientId)
                        .Distinct()
                        .Count(item => item != null);
            }
        }

        public void Save(IList<Production> productions)
        {
            using (var context = this.GetDbContext())
            {
                LogHelper.Debug(string.Format("Save {0} productions. - start", productions.Count));
                // After this call, the caller's Production objects have null navigation
                // properties, but their foreign-key ids are kept.
                this.DetachChildEntities(productions, context);
                foreach (var production in productions)
                {
                    // Only detached productions that already have an id are marked Modified; new ones
                    // (id 0) share the default key, so AddOrUpdate adds them, and entities already
                    // tracked keep the state they have.
                    if (production.ProductionId != 0 && context.Entry(production).State == EntityState.Detached)
                    {
                        context.Entry(production).State = EntityState.Modified;
                    }
                }

                // AddOrUpdate matches on the primary key: it inserts rows it cannot find and
                // updates the rest. All changes are committed by the single SaveChanges that
                // follows.
                context.Productions.AddOrUpdate(productions.ToArray());
                context.SaveChanges();
                LogHelper.Debug(string.Format("Save {0} productions. - end", productions.Count));
            }
        }

        public void Delete(IList<Production> productions)
        {
            using (DatabaseContext context = this.GetDbContext())
            {
                foreach (Production production in productions)
                {
                    // Each item is looked up again in this context, because Remove needs an entity
                    // tracked by this context. Ids with no row are skipped.
                    Production localProduction = context.Productions.FirstOrDefault(item => item.ProductionId == production.ProductionId);
                    if (localProduction != null)
                    {
                        context.Productions.Remove(localProduction);
                    }
                }

                // One SaveChanges commits all removals together.
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns true at the first production that any Task references. An empty list returns
        /// false.
        /// </summary>
        public bool CheckIfInUse(IList<Production> selectedItems)
        {
            using (DatabaseContext context = GetDbContext())
            {
                foreach (Production selectedItem in selectedItems)
                {
                    int selectedItemId = selectedItem.ProductionId;
                    if (context.Tasks.Any(item => item.ProductionId == selectedItemId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void DetachChildEntities(IList<Production> productions, DatabaseContext context)
        {
            foreach (var production in productions)
            {
                // The ids are read before the navigation properties are cleared and written back
                // afterwards, because clearing a reference can also reset its key. This keeps the
                // links while preventing the related objects from being attached or saved along
                // with the production.
                var clientId = production.ClientId;
                var taskManagerId = production.TaskManagerId;
                var processorId = production.ProcessorId;
                var dataCollectorId = production.DataCollectorId;
                production.Client = null;
                production.TaskManager = null;
                production.Processor = null;
                production.DataCollector = null;

                production.ClientId = clientId;
                production.TaskManagerId = taskManagerId;
                production.ProcessorId = processorId;
                production.DataCollectorId = dataCollectorId;
            }
        }
    }
}
