/*
 * Task status id 2; Status<RunningStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class RunningStatus : Status<RunningStatus>
	{
		public RunningStatus() : base(2)
		{
		}
	}
}
