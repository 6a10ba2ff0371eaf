/*
 * Error record with a description and two optional flags, ForceShutdown and IsFinishedWithError.
 * The copy constructor copies all four fields. Equality is by ErrorId only, and all instances hash
 * alike.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class Error
    {
        public Error()
        {
        }

        public Error(Error error)
        {
            ErrorId = error.ErrorId;
            Description = error.Description;
            ForceShutdown = error.ForceShutdown;
            IsFinishedWithError = error.IsFinishedWithError;
        }
        
        public int ErrorId { get; set; }
        public string Description { get; set; }
        public bool? ForceShutdown { get; set; }
        public bool? IsFinishedWithError { get; set; }

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as Error;
            return o != null && (o.ErrorId == ErrorId);
        }

        public override int GetHashCode()
        {
            return 1;
        }

        #endregion
    }
}
