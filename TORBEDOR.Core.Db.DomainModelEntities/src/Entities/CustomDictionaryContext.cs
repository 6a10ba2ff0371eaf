/*
 * Named context for dictionary entries, with an optional last refresh time and an optional cache
 * expiration value. The copy constructor copies all four fields. Identity is the id alone, and
 * ToString gives the Context text.
 */
using System;

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class CustomDictionaryContext
    {
        public CustomDictionaryContext()
        {
        }

        public CustomDictionaryContext(CustomDictionaryContext customDictionaryContext)
        {
            CustomDictionaryContextId = customDictionaryContext.CustomDictionaryContextId;
            Context = customDictionaryContext.Context;
            LastRefreshTime = customDictionaryContext.LastRefreshTime;
            CacheExpirationTime = customDictionaryContext.CacheExpirationTime;
        }

        public int CustomDictionaryContextId { get; set; }
        public string Context { get; set; }
        public DateTime? LastRefreshTime { get; set; }
        public int? CacheExpirationTime { get; set; }

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as CustomDictionaryContext;
            return o != null && (o.CustomDictionaryContextId == CustomDictionaryContextId);
        }

        public override int GetHashCode()
        {
            // All instances hash alike, which leaves equality to the id comparison in Equals.
            return 1;
        }

        #endregion

        #region toString

        public override string ToString()
        {
            // Returns null when Context is unset.
            return Context;
        }

        #endregion
    }
}
