/*
 * Keeps an application's configuration file in step with supplied values: app settings are added
 * or overwritten, a named connection string is replaced only when it already exists, and SQL
 * Server connection strings are built from a server description. Every method reopens the
 * configuration from the path given to the constructor, so that path is the only state shared
 * between calls, and each write is saved before the method returns. GenerateConnectionString
 * starts from the entry that GetDefaultConnectionString reads back from that same file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Logging;
using TORBEDOR.Wpf.Common.UI.Security;

namespace TORBEDOR.Launcher.Logic.Services
{
    /// <summary>
    /// This class is used to set app settings in the configuration file relative to any changes in the license data
    /// </summary>
    public class ProductConfigurationService : IProductConfigurationService
    {
        /// <summary>
        /// Passed to ConfigurationManager.OpenExeConfiguration, which takes it as an executable
        /// path and opens the configuration that belongs to it.
        /// </summary>
        private readonly string _configFilePath;

        public ProductConfigurationService(string configFilePath)
        {
            _configFilePath = configFilePath;
        }

        public void SetAppSettings(Dictionary<string, string> appSettings)
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(_configFilePath);

            // All changes are collected in memory and saved once after the loop, so an exception
            // part way through writes nothing to disk.
            foreach (var appSetting in appSettings)
            {
                // The keys are read again on every pass, so a key added earlier in the loop counts
                // as existing for a later entry.
                var keys = configuration.AppSettings.Settings.AllKeys;
                // Matching ignores case: an incoming "Mode" updates an existing "mode" instead of
                // adding a second entry.
                var keyExists = keys.Any(x => x.ToLower().Equals(appSetting.Key.ToLower()));
                if (keyExists)
                {
                    configuration.AppSettings.Settings[appSetting.Key].Value = appSetting.Value;
                }
                else
                {
                    configuration.AppSettings.Settings.Add(new KeyValueConfigurationElement(appSetting.Key, appSetting.Value));
                }
            }

            configuration.Save();
        }

        public void SetConnectionString(ConnectionStringSettings connectionStringSettings)
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(_configFilePath);
            // An unknown name is ignored and nothing is saved; this method never adds a connection
            // string.
            if (configuration.ConnectionStrings.ConnectionStrings[connectionStringSettings.Name] != null)
            {
                configuration.ConnectionStrings.ConnectionStrings[connectionStringSettings.Name].ConnectionString = connectionStringSettings.ConnectionString;
                configuration.Save();
            }
        }

        public string GenerateConnectionString(DatabaseServer server, string dataBase, ConnectionStringSettings connectionStringSettings)
        {
            try
            {
                // Other keywords already in the base string are kept; only the server, the
                // database and the authentication mode are replaced.
                var builder = new SqlConnectionStringBuilder(GetDefaultConnectionString(connectionStringSettings))
                {
                    DataSource = server.Hostname,
                    InitialCatalog = dataBase,
                    IntegratedSecurity = server.WindowsAuthentication
                };

                // With SQL authentication the stored password is decrypted before it goes into the
                // string; with Windows authentication no user or password is set here.
                if (!server.WindowsAuthentication)
                {
                    var cryptoHelper = new CryptoHelper();

                    builder.UserID = server.Username;
                    builder.Password = cryptoHelper.Decrypt(server.Password);
                }

                return builder.ConnectionString;
            }
            catch (Exception ex)
            {
                // Any failure, including one during decryption, gives the default constant instead
                // of a partly built string.
                LogHelper.LogError(ex.Message);

                return Definitions.Database.DefaultConnectionString;
            }
        }

        protected string GetDefaultConnectionString(ConnectionStringSettings connectionStringSettings)
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(_configFilePath);
            var localConnectionString = configuration.ConnectionStrings.ConnectionStrings[connectionStringSettings.Name];
            // The file's own entry is returned unless it is missing or equal to the default
            // constant; both of those cases give the default, so callers see the default whenever
            // nothing specific is configured.
            if (localConnectionString != null && !localConnectionString.ConnectionString.Equals(Definitions.Database.DefaultConnectionString))
            {
                return localConnectionString.ConnectionString;
            }

            return Definitions.Database.DefaultConnectionString;
        }
    }
}
