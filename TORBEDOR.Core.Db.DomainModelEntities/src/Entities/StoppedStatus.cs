/*
 * Task status id 3; Status<StoppedStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class StoppedStatus : Status<StoppedStatus>
	{
		public StoppedStatus() : base(3)
		{
		}
	}
}
