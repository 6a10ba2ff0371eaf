using System;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace TORBEDOR.Launcher.Util.Registry
{
    /// <summary>
    /// Finds an installed Microsoft product in the uninstall entries of the registry by a pattern
    /// of its display name.
    /// </summary>
    public class MicrosoftProductRegistryKey
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string UninstallKeyWow64 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        private readonly Regex _displayNameRegex;

        /// <summary>
        /// Creates the lookup for a display name pattern.
        /// </summary>
        /// <param name="displayNameRegex">Regular expression the DisplayName must match.</param>
        public MicrosoftProductRegistryKey(string displayNameRegex)
        {
            _displayNameRegex = new Regex(displayNameRegex, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Tells whether a matching product is installed in the version or a newer one.
        /// </summary>
        public bool IsProductVersionInstalled(Version version)
        {
            return IsInstalled(Microsoft.Win32.Registry.LocalMachine, UninstallKey, version)
                   || IsInstalled(Microsoft.Win32.Registry.LocalMachine, UninstallKeyWow64, version)
                   || IsInstalled(Microsoft.Win32.Registry.CurrentUser, UninstallKey, version);
        }

        private bool IsInstalled(RegistryKey root, string keyPath, Version version)
        {
            using (var uninstallKey = root.OpenSubKey(keyPath))
            {
                if (uninstallKey == null)
                {
                    return false;
                }

                foreach (var subKeyName in uninstallKey.GetSubKeyNames())
                {
                    using (var productKey = uninstallKey.OpenSubKey(subKeyName))
                    {
                        var displayName = productKey?.GetValue("DisplayName") as string;
                        var displayVersion = productKey?.GetValue("DisplayVersion") as string;
                        if (displayName != null && _displayNameRegex.IsMatch(displayName)
                            && Version.TryParse(displayVersion, out var installedVersion)
                            && installedVersion >= version)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
