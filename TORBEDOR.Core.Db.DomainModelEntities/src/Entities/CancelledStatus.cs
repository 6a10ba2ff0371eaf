/*
 * Task status id 9; Status<CancelledStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class CancelledStatus : Status<CancelledStatus>
	{
		public CancelledStatus() : base(9)
		{
		}
	}
}
