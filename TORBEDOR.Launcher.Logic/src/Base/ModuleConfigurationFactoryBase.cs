/*
 * Selects a configuration object for a product version from a version-keyed dictionary that
 * subclasses supply for install and, optionally, uninstall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Launcher.Logic.Interfaces;

namespace TORBEDOR.Launcher.Logic.Base
{
    public abstract class ModuleConfigurationFactoryBase
    {
        public abstract Dictionary<Version, IModuleConfiguration> InstallConfigurationDictionary { get; }

        /// <summary>
        /// Unless overridden, this returns null, and passing null to Create throws.
        /// </summary>
        public virtual Dictionary<Version, IModuleConfiguration> UninstallConfigurationDictionary { get; }

        public virtual IModuleConfiguration Create(Version version, Dictionary<Version, IModuleConfiguration> configurationDictionary)
        {
            // Keys with a major below the target, or the same major and a minor at or below it,
            // qualify; build and revision of the target are ignored. The highest qualifying key
            // wins. Example: keys 1.2, 2.0 and 2.3 with version 2.1.5 leave 1.2 and 2.0, so 2.0's
            // configuration is returned.
            var installConfiguration = configurationDictionary.Where(x => x.Key.Major < version.Major || (x.Key.Major == version.Major && x.Key.Minor <= version.Minor)).OrderByDescending(y => y.Key).AsQueryable();
            // Returns null when every key is newer than the requested major.minor, so callers must
            // handle a missing configuration.
            if (!installConfiguration.Any())
            {
                return null;
            }
            return installConfiguration.FirstOrDefault().Value;
        }
    }
}
