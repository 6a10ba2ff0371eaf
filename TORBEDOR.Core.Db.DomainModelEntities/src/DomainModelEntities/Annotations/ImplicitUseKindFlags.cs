using System;

namespace DomainModelEntities.Annotations
{
    /// <summary>
    /// Specifies the details of implicitly used symbol when it is marked
    /// with <see cref="MeansImplicitUseAttribute"/>.
    /// </summary>

    [Flags]
    public enum ImplicitUseKindFlags
    {
        // ReSharper disable once UnusedMember.Global
        /// <summary>Implicit access, assignment and instantiation with fixed constructor signature.</summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        // ReSharper disable once UnusedMember.Global
        /// <summary>Indicates implicit access.</summary>
        Access = 1,

        /// <summary>Indicates implicit assignment.</summary>
        Assign = 2,

        /// <summary>Indicates implicit instantiation with fixed constructor signature.
        /// E.g. uses parameterless constructor.</summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>Indicates implicit instantiation with any constructor.</summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }


}
