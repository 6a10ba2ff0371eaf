/*
 * Manages Processor rows: listing, saving and deleting them, checking whether productions, tasks
 * or input definitions still refer to a processor, and looking up one processor's description or
 * XAML file path. Delete does not call CheckIfInUse, so a caller that must keep referenced
 * processors has to check first. Saves and deletes commit at once in a context of their own.
 */
using System;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Migrations;
using System.Reflection;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class ProcessorRepository : BaseRepository, IProcessorRepository
    {
        public ProcessorRepository(string connectionString) : base(connectionString)
        {
        }

        public IQueryable LoadAll(Guid contextGuid, string filter)
        {
            DisposeDbContext(contextGuid, MethodBase.GetCurrentMethod().Name);
            return GetDbContext(contextGuid, methodName: MethodBase.GetCurrentMethod().Name).Processors.OrderBy(t => t.ProcessorId);
        }

        /// <summary>
        /// Passes the name "LoadAll", the same name LoadAll gets from reflection, so both methods
        /// use the same guid and name pair. Unlike LoadAll, this reads the list at once and does
        /// not order it.
        /// </summary>
        public List<Processor> GetAllProcessors(Guid contextGuid)
        {
            DisposeDbContext(contextGuid, "LoadAll");
            return GetDbContext(contextGuid, methodName: "LoadAll").Processors.ToList();
        }


        public void Save(Processor processor)
        {
            using (var context = GetDbContext())
            {
                context.Processors.AddOrUpdate(processor);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Stops at the first selected processor that any Production, Task or InputDef refers to,
        /// checking them in that order. A list of n items costs up to 3n queries, and an empty list
        /// returns false.
        /// </summary>
        public bool CheckIfInUse(IList<Processor> selectedItems)
        {
            using (var context = GetDbContext())
            {
                foreach (var selectedItem in selectedItems)
                {
                    if (context.Productions.Any(item => item.ProcessorId == selectedItem.ProcessorId))
                    {
                        return true;
                    }
                    if (context.Tasks.Any(item => item.ProcessorId == selectedItem.ProcessorId))
                    {
                        return true;
                    }
                    if (context.InputDefs.Any(item => item.ProcessorId == selectedItem.ProcessorId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Delete(IList<Processor> selectedItems)
        {
            using (var context = GetDbContext())
            {
                foreach (var selectedItem in selectedItems)
                {
                    var existingEntity = context.Processors.FirstOrDefault(item => item.ProcessorId == selectedItem.ProcessorId);
                    if (existingEntity != null)
                    {
                        context.Processors.Remove(existingEntity);
                    }

                }
                context.SaveChanges();
            }
        }


        /// <summary>
        /// A missing processor gives the fixed text Processor_Not_Found rather than null, so
        /// callers that test for absence must compare with that text.
        /// </summary>
        public string GetProcessorDescription(int processorId)
        {
            using (var context = GetDbContext())
            {
                var processor = context.Processors.FirstOrDefault(item => item.ProcessorId == processorId);
                return processor == null ? "Processor_Not_Found" : processor.Description;
            }
        }

        /// <summary>
        /// A missing processor likewise gives a message text in place of the path, not null.
        /// </summary>
        public string GetProcessorFilepath(int processorId)
        {
            using (var context = GetDbContext())
            {
                var processor = context.Processors.FirstOrDefault(item => item.ProcessorId == processorId);
                return processor == null ? "ProcessorFilepath not Found. Please check the processorcolumn" : processor.XamlFilePath;
            }
        }
    }
}
