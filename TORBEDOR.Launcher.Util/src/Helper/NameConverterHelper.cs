using System;
using System.Collections.Generic;

namespace TORBEDOR.Launcher.Util.Helper
{
    /// <summary>
    /// Maps the configuration file name formed from a product name ("Product.Name.exe.config") to the
    /// configuration file name of the product's executable where the two differ.
    /// </summary>
    public static class NameConverterHelper
    {
        private static readonly Dictionary<string, string> ExecutableNameMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Meldanix.RPA.Login.Service.exe.config", "AM.LoginService.Host.exe.config" }
        };

        /// <summary>
        /// The mapped configuration file name; the given name when there is no mapping.
        /// </summary>
        public static string GetExecutableNameMap(string configFileName)
        {
            return configFileName != null && ExecutableNameMap.TryGetValue(configFileName, out var executableConfigFileName)
                ? executableConfigFileName
                : configFileName;
        }
    }
}
