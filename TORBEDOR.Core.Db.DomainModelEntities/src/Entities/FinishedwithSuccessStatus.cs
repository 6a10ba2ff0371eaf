/*
 * Task status id 4; Status<FinishedwithSuccessStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class FinishedwithSuccessStatus : Status<FinishedwithSuccessStatus>
	{
		public FinishedwithSuccessStatus() : base(4)
		{
		}
	}
}
