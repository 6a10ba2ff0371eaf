/*
 * Named info entry holding a string value, a binary blob and an optional screen id. The copy
 * constructor shares the same blob array instead of copying its bytes. Equality compares InfoId
 * only, and ToString gives InfoName.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Info
    {
        public Info()
        {
        }
        
        public Info(Info infoEntry)
        {
            InfoId = infoEntry.InfoId;
            InfoValue = infoEntry.InfoValue;
            InfoBlob = infoEntry.InfoBlob;
            ScreenId = infoEntry.ScreenId;
            InfoName = infoEntry.InfoName;
        }
        
        public int InfoId { get; set; }
        public string InfoValue { get; set; }
        public byte[] InfoBlob { get; set; }
        public int? ScreenId { get; set; }
        public string InfoName { get; set; }

        #region toString

        public override string ToString()
        {
            return InfoName;
        }

        #endregion

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as Info;
            return o != null && (o.InfoId == InfoId);
        }

        public override int GetHashCode()
        {
            // Constant hash; Equals does the id check.
            return 1;
        }

        #endregion
    }
}
