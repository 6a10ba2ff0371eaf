/*
 * Key and value string pair, optionally grouped under a CustomDictionaryContext. Assigning the
 * context object also sets CustomDictionaryContextId, or null when there is no object. Identity is
 * CustomDictionaryId only, and ToString lists every field by name.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class CustomDictionary
    {
        private CustomDictionaryContext _customDictionaryContext;

        public CustomDictionary()
        {
        }

        /// <summary>
        /// The context reference is copied into its field, so the copy keeps the source's
        /// CustomDictionaryContextId whether or not the source holds a context object.
        /// </summary>
        public CustomDictionary(CustomDictionary customDictionary)
        {
            CustomDictionaryId = customDictionary.CustomDictionaryId;
            CustomDictionaryContextId = customDictionary.CustomDictionaryContextId;
            CustomKey = customDictionary.CustomKey;
            CustomValue = customDictionary.CustomValue;
            _customDictionaryContext = customDictionary.CustomDictionaryContext;
        }

        public int CustomDictionaryId { get; set; }
        public int? CustomDictionaryContextId { get; set; }
        public string CustomKey { get; set; }
        public string CustomValue { get; set; }
        public CustomDictionaryContext CustomDictionaryContext
        {
            get { return _customDictionaryContext; }
            // A null context clears the id too, so setting the context to null through this setter
            // also drops the old context id.
            set { _customDictionaryContext = value; CustomDictionaryContextId = value == null ? (int?) null : value.CustomDictionaryContextId; }
        }

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as CustomDictionary;
            return o != null && (o.CustomDictionaryId == CustomDictionaryId);
        }

        public override int GetHashCode()
        {
            // All instances hash alike, so hash-based collections fall back to the id comparison
            // in Equals.
            return 1;
        }

        #endregion

        #region toString

        public override string ToString()
        {
            // Null values format as empty text; for example, a null context leaves
            // "CustomDictionaryContext: " with nothing after it. A context that is set shows its
            // ToString, which is its Context string.
            return
                string.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}, {8}: {9}",
                              "CustomDictionaryId", CustomDictionaryId,
                              "CustomDictionaryContextId", CustomDictionaryContextId,
                              "CustomKey", CustomKey,
                              "CustomValue", CustomValue,
                              "CustomDictionaryContext", CustomDictionaryContext);
        }

        #endregion
    }
}
