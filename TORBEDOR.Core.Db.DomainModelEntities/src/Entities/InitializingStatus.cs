/*
 * Task status id 6; Status<InitializingStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class InitializingStatus : Status<InitializingStatus>
	{
		public InitializingStatus() : base(6)
		{
		}
	}
}
