using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ILogRepository
    {
        /// <summary>
        /// Returns the task log from database
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        Log GetLogByTaskId(int taskId);

        void SaveOrUpdate(Log log);
    }
}
