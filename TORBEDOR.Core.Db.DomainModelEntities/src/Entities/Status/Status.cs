/*
 * Wraps an immutable identifier whose ToString is the status text. A null identifier makes
 * ToString throw NullReferenceException.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities.Status
{
    public class Status<T>
    {
        public T StatusIdentifier { get; private set; }

        public Status(T identifier)
        {
            StatusIdentifier = identifier;
        }

        public override string ToString()
        {
            return StatusIdentifier.ToString();
        }

        
    }

    
}
