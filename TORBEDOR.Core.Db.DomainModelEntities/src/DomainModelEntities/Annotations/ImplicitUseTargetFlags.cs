using System;

namespace DomainModelEntities.Annotations
{
    /// <summary>
    /// Specifies what is considered to be used implicitly when marked
    /// with <see cref="MeansImplicitUseAttribute"/> or <see cref="UsedImplicitlyAttribute"/>.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>Entity marked with attribute and its members are considered used.</summary>
        WithMembers = Itself | Members,

        // ReSharper disable once UnusedMember.Global
        /// <summary> Default value. Entity itself is considered used.</summary>
        Default = Itself,

        /// <summary> Entity itself is considered used.</summary>
        Itself = 1,

        /// <summary> Members of entity marked with attribute are considered used.</summary>
        Members = 2,
    }
}
