/*
 * Data collector record with a description, a version, an optional single-run flag and two script
 * strings. Identity is DataCollectorId, and ToString gives Description.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class DataCollector
    {
        public DataCollector()
        {
            // New collectors start as not single-run rather than null.
            IsSingleRun = false;
        }
        
        public DataCollector(DataCollector dataCollector)
        {
            DataCollectorId = dataCollector.DataCollectorId;
            Description = dataCollector.Description;
            // A null flag on the source becomes false on the copy, so a copy made here never
            // carries a null IsSingleRun.
            IsSingleRun = dataCollector.IsSingleRun.GetValueOrDefault(false);
            Version = dataCollector.Version;
            PreCollectCodeScript = dataCollector.PreCollectCodeScript;
            PostCollectCodeScript = dataCollector.PostCollectCodeScript;
        }

        public int DataCollectorId { get; set; }
        public string Description { get; set; }
        public bool? IsSingleRun { get; set; }
        public string Version { get; set; }
        public string PreCollectCodeScript { get; set; }
        public string PostCollectCodeScript { get; set; }

        #region toString

        public override string ToString()
        {
            return Description;
        }

        #endregion

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as DataCollector;
            return o != null && (o.DataCollectorId == DataCollectorId);
        }

        public override int GetHashCode()
        {
            // Shared hash value; Equals decides by id.
            return 1;
        }

        #endregion
    }
}
