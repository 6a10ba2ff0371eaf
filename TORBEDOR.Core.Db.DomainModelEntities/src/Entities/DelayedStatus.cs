/*
 * Task status id 8; Status<DelayedStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class DelayedStatus : Status<DelayedStatus>
	{
		public DelayedStatus() : base(8)
		{
		}
	}
}
