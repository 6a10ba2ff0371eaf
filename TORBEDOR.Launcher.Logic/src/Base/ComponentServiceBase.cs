using System;
using System.ComponentModel.Composition;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;

namespace TORBEDOR.Launcher.Logic.Base
{
    /// <summary>
    /// Base class of the component services: a component is identified by its product code and
    /// configured after its installation. Exported through MEF, so the component libraries in the
    /// Modules folder are composed together with the modules that list them.
    /// </summary>
    [InheritedExport(typeof(IComponentService))]
    public abstract class ComponentServiceBase : IComponentService
    {
        /// <inheritdoc />
        public abstract Guid ProductCode { get; }

        /// <inheritdoc />
        public abstract void Configure(Version version, IModuleParameterProvider moduleParameterProvider,
            ConfigurationModeEnum configurationModeEnum);
    }
}
