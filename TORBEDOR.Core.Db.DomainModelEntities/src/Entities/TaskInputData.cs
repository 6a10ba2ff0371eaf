/*
 * Holds a task id with its input data as one string.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class TaskInputData
    {
        #region properties

        public int TaskId { get; set; }
        public string Data { get; set; }
        #endregion
    }
}
