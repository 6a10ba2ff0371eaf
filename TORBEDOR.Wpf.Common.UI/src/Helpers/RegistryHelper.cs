using System;
using Microsoft.Win32;
using TORBEDOR.Logging;

namespace TORBEDOR.Wpf.Common.UI.Helpers
{
    /// <summary>
    /// Reads and writes single registry values.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Tells whether a value exists under a key.
        /// </summary>
        /// <param name="root">The root key, e.g. Registry.CurrentUser.</param>
        /// <param name="subKeyPath">The key path below the root.</param>
        /// <param name="name">The value name.</param>
        /// <returns>True when the value exists.</returns>
        public static bool RegistryEntryExists(RegistryKey root, string subKeyPath, string name)
        {
            try
            {
                using (var key = root.OpenSubKey(subKeyPath, false))
                {
                    return key?.GetValue(name) != null;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError($"Could not read registry value {name} of {subKeyPath}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Writes a string value, creating the key when missing.
        /// </summary>
        /// <param name="root">The root key.</param>
        /// <param name="subKeyPath">The key path below the root.</param>
        /// <param name="name">The value name.</param>
        /// <param name="value">The value.</param>
        /// <returns>True when written.</returns>
        public static bool WriteToRegistry(RegistryKey root, string subKeyPath, string name, string value)
        {
            try
            {
                using (var key = root.CreateSubKey(subKeyPath))
                {
                    key.SetValue(name, value, RegistryValueKind.String);
                    return true;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError($"Could not write registry value {name} of {subKeyPath}: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Removes a value; a missing value counts as removed.
        /// </summary>
        /// <param name="root">The root key.</param>
        /// <param name="subKeyPath">The key path below the root.</param>
        /// <param name="name">The value name.</param>
        /// <returns>True when the value is gone.</returns>
        public static bool RemoveFromRegistry(RegistryKey root, string subKeyPath, string name)
        {
            try
            {
                using (var key = root.OpenSubKey(subKeyPath, true))
                {
                    key?.DeleteValue(name, false);
                    return true;
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError($"Could not remove registry value {name} of {subKeyPath}: {e.Message}");
                return false;
            }
        }
    }
}
