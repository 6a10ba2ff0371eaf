/*
 * Two optional integer version parts; either one may be null.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class DBVersion
    {
        public int? HiVersion { get; set; }
        public int? LoVersion { get; set; }
    }
}
