/*
 * Screen record with a code, a description and screen dump bytes. Equality compares ScreenId only,
 * all instances share one hash so collections rely on Equals, and ToString gives ScreenCode.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Screen
    {
        public int ScreenId { get; set; }
        public string ScreenCode { get; set; }
        public string Description { get; set; }
        public byte[] Screendump { get; set; }

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as Screen;
            return o != null && (o.ScreenId == ScreenId);
        }

        public override int GetHashCode()
        {
            return 1;
        }

        #endregion

        #region toString

        public override string ToString()
        {
            return ScreenCode;
        }

        #endregion
    }
}
