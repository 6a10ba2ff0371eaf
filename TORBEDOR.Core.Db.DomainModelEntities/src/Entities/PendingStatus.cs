/*
 * Task status id 1; Status<PendingStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class PendingStatus : Status<PendingStatus>
	{
		public PendingStatus() : base(1)
		{
		}
	}
}
