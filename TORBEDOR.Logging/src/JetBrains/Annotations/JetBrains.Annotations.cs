// ReSharper disable InconsistentNaming

namespace JetBrains.Annotations
{
    /// <summary>
    /// Specifies the type of parameter assertion for null or empty values.
    /// </summary>
    internal enum AssertionConditionType
    {
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to true.
        /// </summary>
        IS_TRUE = 0,
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to false.
        /// </summary>
        IS_FALSE = 1,
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to null value.
        /// </summary>
        IS_NULL = 2,
        /// <summary>
        /// Indicates that the marked parameter should be evaluated to not null value.
        /// </summary>
        IS_NOT_NULL = 3,
    }
    
    /// <summary>
    /// Indicates if the affected content of collection/array is read or modified.
    /// </summary>
    [System.Flags]
    internal enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// Combines ModifyExistingContent with 4, so the value is 6 and also includes the modify
        /// flag.
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4 // 6
    }

    /// <summary>
    /// Indicates how the method invocation or attribute instantiation uses conditional implicitly.
    /// </summary>
    [System.Flags]
    internal enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Combines the first three flags into 7, leaving out
        /// InstantiatedNoFixedConstructorSignature.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature, // 7
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    /// <summary>
    /// Specify what is considered to be used implicitly when method
    /// is callable from any location and code someone is decorated with attribute.
    /// </summary>
    [System.Flags]
    internal enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Equals Itself, value 1; WithMembers adds Members to give 3.
        /// </summary>
        Default = Itself, // 1
        Itself = 1,
        Members = 2,
        WithInheritors = 4,
        WithMembers = Itself | Members // 3
    }
}
