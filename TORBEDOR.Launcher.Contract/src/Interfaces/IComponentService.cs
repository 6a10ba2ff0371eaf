using System;
using TORBEDOR.Launcher.Contract.Enums;

namespace TORBEDOR.Launcher.Contract.Interfaces
{
    /// <summary>
    /// A component configured separately and identified by ProductCode. Its Configure takes the
    /// mode without a default, unlike ILauncherModule.Configure.
    /// </summary>
    public interface IComponentService
    {
        #region Properties

        /// <summary>
        /// Gets the product code.
        /// </summary>
        /// <value>
        /// The product code.
        /// </value>
        Guid ProductCode { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Configures the specified product.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="moduleParameterProvider">The environment.</param>
        /// <param name="configurationModeEnum">The configuration mode.</param>
        void Configure(
            Version version,
            IModuleParameterProvider moduleParameterProvider,
            ConfigurationModeEnum configurationModeEnum);
        
        #endregion Methods
    } // interface IComponentService
} // namespace TORBEDOR.Launcher.Contract.Interfaces
