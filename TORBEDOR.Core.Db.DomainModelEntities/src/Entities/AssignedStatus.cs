/*
 * Task status id 7; Status<AssignedStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class AssignedStatus : Status<AssignedStatus>
	{
		public AssignedStatus() : base(7)
		{
		}
	}
}
