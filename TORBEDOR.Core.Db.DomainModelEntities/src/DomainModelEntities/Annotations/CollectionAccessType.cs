using System;

namespace DomainModelEntities.Annotations
{
    /// <summary>
    /// Specifies how the content of a collection is accessed.
    /// </summary>

    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>Nothing is set</summary>
        None = 0,

        /// <summary>Indicates that the marked symbol is used for reading</summary>
        Read = 1,

        /// <summary>Indicates that the marked symbol is used for modifing the current content</summary>
        ModifyExistingContent = 2,

        /// <summary>Indicates that the marked symbol is used for updating existing content</summary>
        UpdatedContent = ModifyExistingContent | 4, // UpdatedContent implies ModifyExistingContent
    }


}
