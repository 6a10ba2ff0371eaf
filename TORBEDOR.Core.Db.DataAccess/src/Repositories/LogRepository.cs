/*
 * Reads and stores the log entry kept for a task, with each method using a context of its own.
 */
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Logging;
using System.Data.Entity.Migrations;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class LogRepository : BaseRepository, ILogRepository
    {
        public LogRepository(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Never returns null. When the task has no log yet, a new unsaved Log is returned with
        /// empty texts, the current local time and this TaskId, and SaveOrUpdate can later add it.
        /// The exit message is written in finally, so it appears even when the query throws.
        /// </summary>
        public Log GetLogByTaskId(int taskId)
        {
            using (var context = GetDbContext())
            {
                try
                {
                    LogHelper.Debug("GetLogByTaskId - enter");
                    var log = context.Logs.FirstOrDefault(item => item.TaskId == taskId);
                    if (log == null)
                    {
                        log = new Log
                        {
                            LogDate = System.DateTime.Now,
                            Description = "",
                            LogText = "",
                            TaskId = taskId
                        };
                    }
                    return log;
                }
                finally
                {
                    LogHelper.Debug("GetLogByTaskId - exit");
                }
            }
        }

        /// <summary>
        /// AddOrUpdate matches on the entity key, so an existing log is updated and a new one is
        /// added.
        /// </summary>
        public void SaveOrUpdate(Log log)
        {
            using (var context = GetDbContext())
            {
                context.Logs.AddOrUpdate(log);
                context.SaveChanges();
            }
        }
    }
}
