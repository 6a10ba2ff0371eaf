/*
 * Log entry with a date, a description and text, linked to a task, task manager, data collector,
 * status and error by optional ids only, not by objects.
 */
using System;

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Log
    {
        public int LogId { get; set; }
        public DateTime LogDate { get; set; }
        public string Description { get; set; }
        public string LogText { get; set; }
        public int? TaskId { get; set; }
        public int? TaskManagerId { get; set; }
        public int? DataCollectorId { get; set; }
        public int? LogStatusId { get; set; }
        public int? ErrorId { get; set; }

    }

}
