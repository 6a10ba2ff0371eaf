using System;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;

namespace TORBEDOR.Launcher.Logic.Base
{
    /// <summary>
    /// Base class of the component services: a component is identified by its product code and
    /// configured after its installation.
    /// </summary>
    public abstract class ComponentServiceBase : IComponentService
    {
        /// <inheritdoc />
        public abstract Guid ProductCode { get; }

        /// <inheritdoc />
        public abstract void Configure(Version version, IModuleParameterProvider moduleParameterProvider,
            ConfigurationModeEnum configurationModeEnum);
    }
}
