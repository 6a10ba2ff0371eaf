/*
 * Task status id 5; Status<ErrorOrAbortedStatus>.Instance lazily creates one shared object.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
	public class ErrorOrAbortedStatus : Status<ErrorOrAbortedStatus>
	{
		public ErrorOrAbortedStatus() : base(5)
		{
		}
	}
}
