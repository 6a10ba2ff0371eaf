/*
 * Source type record naming a plugin by assembly name and an optional GUID identifier, with a
 * description and an optional active flag. The copy constructor copies all five fields. Equality
 * is by SourceTypeId, every instance hashes alike, and ToString gives Description.
 */
using System;

namespace TORBEDOR.Core.Db.DomainModelEntities.Entities
{
    public class SourceType
    {
        public SourceType()
        {
        }

        public SourceType(SourceType sourceType)
        {
            SourceTypeId = sourceType.SourceTypeId;
            Description = sourceType.Description;
            PluginAssemblyName = sourceType.PluginAssemblyName;
            PluginIdentifier = sourceType.PluginIdentifier;
            IsActive = sourceType.IsActive;
        }

        public int SourceTypeId { get; set; }
        public string Description { get; set; }
        public string PluginAssemblyName { get; set; }
        public Guid? PluginIdentifier { get; set; }
        public bool? IsActive { get; set; }

        #region equals and hash

        public override bool Equals(object obj)
        {
            var o = obj as SourceType;
            return o != null && (o.SourceTypeId == SourceTypeId);
        }

        public override int GetHashCode()
        {
            // Because the hash is constant, lookups still work if SourceTypeId is assigned after
            // the object goes into a set.
            return 1;
        }

        #endregion

        #region toString

        public override string ToString()
        {
            return this.Description;
        }

        #endregion
    }
}
