/*
 * Reads and writes Client rows through Entity Framework contexts from BaseRepository, and derives
 * lists of client ids from productions and their processors. Most methods open a short-lived
 * context in a using block and commit with SaveChanges. LoadAll and
 * LoadAllWithFullProductionInformation instead dispose and then reacquire a context tied to a
 * caller-supplied guid, and their results come from that guid's context.
 * LoadAllWithFullProductionInformation first has the private helper build separate Production
 * objects that carry each production's latest running task and its error and delayed task counts.
 * It then applies these to the productions loaded under each client.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
using TORBEDOR.Logging;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class ClientRepository : BaseRepository, IClientRepository
    {
        public ClientRepository(string connectionString)
            : base(connectionString)
        {
        }

        public IQueryable<Client> LoadAll(Guid contextGuid, string filter)
        {
            // The guid's context is disposed and then fetched again, so the returned query is
            // built on whatever context GetDbContext hands back afterwards. The query runs only
            // when the caller enumerates it, and it yields clients ordered by ClientId.
            DisposeDbContext(contextGuid, "LoadAll");
            var clients = GetDbContext(contextGuid, "LoadAll").Clients.OrderBy(t => t.ClientId);
            return clients;
        }

        public List<int> LoadClientIDs()
        {
            using (var db = GetDbContext())
            {
                return db.Clients.Select(c => c.ClientId).Cast<int>().ToList();
            }
        }

        /// <summary>
        /// Gets the ids of "active" clients - ie. those with production(s) whose task manager is active.
        /// </summary>
        public List<int> LoadActiveClientIDs()
        {
            using (var db = GetDbContext())
            {
                // Grouping by ClientId and taking the first row's id collapses several active
                // productions of one client into one id. For example, active productions of
                // clients 4, 4 and 9 give 4 and 9, in an order the query does not fix.
                return db.Productions.Where(p => p.TMAIsActive == true).GroupBy(x => x.ClientId).Select(grp=> grp.FirstOrDefault().ClientId).Cast<int>().ToList();
            }
        }

        /// <summary>
        /// Gets the ids of "active" clients for a specific processor - ie. those with production(s) whose task manager is active.
        /// </summary>
        public List<int> LoadActiveClientForProcessIDs(int processid)
        {
            using (var db = GetDbContext())
            {
                // Uses the same grouping as LoadActiveClientIDs but also filters on the processor.
                // A client whose active productions are all on other processors is left out.
                return db.Productions.Where(p => p.TMAIsActive == true && p.ProcessorId == processid).GroupBy(x => x.ClientId).Select(grp => grp.FirstOrDefault().ClientId).Cast<int>().ToList();
            }
        }

        /// <summary>
        /// Gets the ids of clients that have productions on the given processor.
        /// </summary>
        public List<int> LoadClientForProcessIDs(int processid)
        {
            using (var db = GetDbContext())
            {
                // The join yields one row per matching production, so the ids are made distinct to
                // give each client once.
                return db.Clients.Join(db.Productions, c=> c.ClientId, p=> p.ClientId, (c,p) => new {c,p}).Where(h => h.p.ProcessorId == processid).Select(h => h.c.ClientId).Distinct().Cast<int>().ToList();
            }
        }

        public IList<Client> LoadAllWithFullProductionInformation(Guid contextGuid)
        {
            // As in LoadAll, the guid's context is disposed and fetched again before use, and the
            // clients returned below come from it.
            DisposeDbContext(contextGuid, "LoadAllWithFullProductionInformation");
            var context = GetDbContext(contextGuid, "LoadAllWithFullProductionInformation");

            // Built before the clients are loaded. It maps ProductionId to a new Production object
            // and holds only productions that have a ClientId.
            var productionInfo = LoadAllProductionsWithRunningTasks(context);
            
            // Include loads each client's productions in the same query, so the loop below walks
            // the loaded collections.
            var clients = context.Clients.Include(item => item.Productions).ToList();
            foreach (var production in clients.SelectMany(x => x.Productions))
            {
                Production extendedProduction;
                // A production missing from the dictionary keeps only the values loaded with its
                // client. A matching one takes the values of its counterpart through CopyFrom.
                if (productionInfo.TryGetValue(production.ProductionId, out extendedProduction))
                {
                    production.CopyFrom(extendedProduction);
                }
            }

            return clients;
        }

        public void Save(List<Client> clients)
        {
            using (var db = GetDbContext())
            {
                foreach (var client in clients)
                {
                    // Each client is committed by Save(Client) in that method's own context, so
                    // clients saved before a failing one stay saved.
                    Save(client);
                }
                db.SaveChanges();
            }
        }

        public void Save(Client client)
        {
            using (var db = GetDbContext())
            {
                // Entry reports Unchanged only for an entity this context already tracks, and
                // marking it Modified makes the save write its properties.
                if (db.Entry(client).State == EntityState.Unchanged)
                {
                    db.Entry(client).State = EntityState.Modified;
                }
                // AddOrUpdate matches on the key, inserting the client when no row has it and
                // updating the row otherwise.
                db.Clients.AddOrUpdate(client);
                db.SaveChanges();
            }
        }

        public void Delete(IList<Client> selectedClients)
        {
            using (var db = GetDbContext())
            {
                foreach (var client in selectedClients)
                {
                    // Each client is removed and committed by Delete(Client) in its own context,
                    // so clients deleted before a failure stay deleted.
                    Delete(client);
                }
                db.SaveChanges();
            }
        }

        public void Delete(Client client)
        {
            using (var db = GetDbContext())
            {
                // The client is looked up by ClientId in this context rather than removed
                // directly, so an instance from elsewhere can be passed. An id with no row is
                // skipped without error.
                var foundClient = db.Clients.FirstOrDefault(item => item.ClientId == client.ClientId);

                if (foundClient != null)
                {
                    db.Clients.Remove(foundClient);
                }

                db.SaveChanges();
            }
        }

        public bool CheckIfClientIsReferenced(IList<Client> clients)
        {
            using (var db = GetDbContext())
            {
                foreach (var client in clients)
                {
                    // Runs one Any query per client and returns at the first client that a
                    // production references. An empty list returns false without querying.
                    if (db.Productions.Any(item => item.ClientId == client.ClientId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public Client GetClientFromIdentificationExpression(string identificationExpression)
        {
            // Get the machine name for the wanted client
            string identificationValue = Environment.MachineName;

            // The value compared is the machine name of the running process, so the same
            // expression can find different clients on different hosts.
            try
            {
                using (var db = GetDbContext())
                {
                    // Both the expression and the value must match. No match gives null, and when
                    // several rows match, no ordering decides which one comes first.
                    return db.Clients.Where(client => client.IdentificationExpression.Equals(identificationExpression) &&
                                                      client.IdentificationValue.Equals(identificationValue)).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                // throw; rethrows the logged exception with its original stack trace.
                LogHelper.Error(e.ToString());
                throw;
            }
        }

        public Client GetClient(string identificationExpression, string identificationValue)
        {
            try
            {
                using (var db = GetDbContext())
                {
                    // Does the same lookup as GetClientFromIdentificationExpression, but the value
                    // comes from the caller instead of the machine name.
                    return db.Clients.Where(client => client.IdentificationExpression.Equals(identificationExpression) &&
                                                      client.IdentificationValue.Equals(identificationValue)).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
                throw;
            }
        }

        #region Private methods

        private Dictionary<int, Production> LoadAllProductionsWithRunningTasks(DatabaseContext context)
        {
            LogHelper.Debug("GetTaskCounts grouped by ProductionId and TaskStatusId = start");
            // Counts tasks per pair of ProductionId and TaskStatusId and keeps the counts in
            // memory under an anonymous-type key. Anonymous types compare by value, so the later
            // lookups with a new key of the same shape find the entry. Tasks without a production
            // are excluded.
            var counts = context.Tasks.Where(task => task.ProductionId != null)
                .GroupBy(task => new {ProductionId = task.ProductionId.Value, TaskStatusId = task.TaskStatusId.Value})
                .Select(countGroup => new {countGroup.Key.ProductionId, countGroup.Key.TaskStatusId, Count = countGroup.Count()})
                .ToDictionary(t => new {t.ProductionId, t.TaskStatusId}, t => t.Count);
            LogHelper.Debug("GetTaskCounts grouped by ProductionId and TaskStatusId = end");

            LogHelper.Debug("GetProductions with running tasks and client information = start");
            // Among running or initializing tasks, keeps for each production the task whose
            // StartTask equals the group's maximum, which is the most recently started one. This
            // query does not run here; it is composed into the next one.
            var lastRunningTaskPerProduction = context.Tasks.Where(item => item.TaskStatusId == Status<RunningStatus>.Instance.TaskStatusId ||
                                                                          item.TaskStatusId == Status<InitializingStatus>.Instance.TaskStatusId)
                .GroupBy(x => x.ProductionId)
                .Select(x => new {ProductionId = x.Key, Task = x.FirstOrDefault(r => r.StartTask == x.Max(m => m.StartTask))});
            // SelectMany over DefaultIfEmpty acts as a left join, so a production with no running
            // or initializing task still yields a row, with no running task. Because the inner
            // query is grouped by ProductionId, each production yields one row.
            var productionModels = context.Productions.Include(p => p.Client)
                .SelectMany(production => lastRunningTaskPerProduction
                                                    .Where(x => x.ProductionId == production.ProductionId)
                                                    .DefaultIfEmpty(),
                            (production, task) => new {Production = production, Client = production.Client, RunningTask = task.Task})
                .ToList();
            LogHelper.Debug("GetProductions with running tasks and client information = end");
            LogHelper.Debug("Create Production entities from previously retrieved data = start");
            // This projection runs in memory after ToList, which is what allows the dictionary
            // lookups. A status with no tasks has no key and counts as 0. For example, production
            // 7 with three error tasks and no delayed tasks gets ErrorTasks 3 and DelayedTasks 0.
            var productions = productionModels.Select(item => new Production
                                                                   {
                                                                       AllowAutoUpdate = item.Production.AllowAutoUpdate,
                                                                       Client = item.Production.Client,
                                                                       ClientId = item.Production.ClientId,
                                                                       DataCollectorId = item.Production.DataCollectorId,
                                                                       DCOIdentifier = item.Production.DCOIdentifier,
                                                                       DCOIsActive = item.Production.DCOIsActive,
                                                                       ProtocolType = item.Production.ProtocolType,
                                                                       DCOVersion = item.Production.DCOVersion,
                                                                       ProcessorId = item.Production.ProcessorId,
                                                                       ProcessorPath = item.Production.ProcessorPath,
                                                                       ProductionId = item.Production.ProductionId,
                                                                       TaskManager = item.Production.TaskManager,
                                                                       TMAIsActive = item.Production.TMAIsActive,
                                                                       TaskManagerId = item.Production.TaskManagerId,
                                                                       PROIdentifier = item.Production.PROIdentifier,
                                                                       PROIsActive = item.Production.PROIsActive,
                                                                       PROVersion = item.Production.PROVersion,
                                                                       RunningTask = item.RunningTask,
                                                                       TMAIdentifier = item.Production.TMAIdentifier,
                                                                       TMAVersion = item.Production.TMAVersion,
                                                                       ErrorTasks = counts.TryGetValue(new { ProductionId = item.Production.ProductionId, TaskStatusId = Status<ErrorOrAbortedStatus>.Instance.TaskStatusId }, out int errorTasks) ? errorTasks : 0,
                                                                       DelayedTasks = counts.TryGetValue(new { ProductionId = item.Production.ProductionId, TaskStatusId = Status<DelayedStatus>.Instance.TaskStatusId }, out int delayedTasks) ? delayedTasks : 0
                                                                   })
                .ToList();
            LogHelper.Debug("Create Production entities from previously retrieved data = end");
            // Productions without a ClientId are dropped. Since there is one row per production,
            // ToDictionary meets no duplicate ProductionId.
            return productions.Where(p => p.ClientId != null).ToDictionary(g => g.ProductionId, g => g);
        }

        #endregion
    }
}
