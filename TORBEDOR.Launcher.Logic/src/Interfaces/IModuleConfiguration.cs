/*
 * Declares configuring against a version and a parameter provider, in a mode that defaults to
 * Standard.
 */
using System;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface IModuleConfiguration
    {
        void Configure(Version version, IModuleParameterProvider moduleParameterProvider, ConfigurationModeEnum configurationModeEnum = ConfigurationModeEnum.Standard);
    }
}
