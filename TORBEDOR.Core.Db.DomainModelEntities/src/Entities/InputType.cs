/*
 * Input type with a description, config text and an optional source type. Setting SourceType also
 * sets SourceTypeId, or null when there is no object. Equality is by InputTypeId, all instances
 * hash alike, and ToString gives Description.
 */
namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class InputType
    {
        private SourceType _sourceType;

        public InputType()
        {
        }

        /// <summary>
        /// SourceType is copied into its field, so the copied SourceTypeId matches the source even
        /// where the source has an id but no object.
        /// </summary>
        public InputType(InputType inputType)
        {
            InputTypeId = inputType.InputTypeId;
            Description = inputType.Description;
            ConfigInfo = inputType.ConfigInfo;
            SourceTypeId = inputType.SourceTypeId;
            _sourceType = inputType.SourceType;
        }
        
        public int InputTypeId { get; set; }
        public string Description { get; set; }
        public string ConfigInfo { get; set; }
        public int? SourceTypeId { get; set; }
        public SourceType SourceType
        {
            get { return _sourceType; }
            // Example: a SourceType whose SourceTypeId is 2 makes SourceTypeId 2; assigning the
            // field directly, as the copy constructor does, skips this update.
            set { _sourceType = value; SourceTypeId = value == null ? (int?)null : value.SourceTypeId; }
        }

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as InputType;
            // Only ids are compared, so two objects with different descriptions but the same id
            // are equal.
            return o != null && (o.InputTypeId == InputTypeId);
        }

        public override int GetHashCode()
        {
            return 1;
        }

        #endregion

        #region toString

        public override string ToString()
        {
            return Description;
        }

        #endregion
    }
}
