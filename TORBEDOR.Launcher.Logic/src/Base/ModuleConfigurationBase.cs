/*
 * Provides shared helpers for module configurations. Each helper reads a value from the
 * IModuleParameterProvider, checks it, and on failure throws a ModuleConfigurationException naming
 * ModuleName, so a subclass's Configure stops at the first missing input. The connection string
 * path runs GetConnectionStringSettings, which generates the string through a
 * ProductConfigurationService bound to the product executable, then encrypts it. Subclasses then
 * pass the result to SetConnectionString. The executable path therefore has to be resolved first,
 * typically with GetProductInstallationDirectory followed by GetExecutableFilePath.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;

using TORBEDOR.Core.Crypt;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Exceptions;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Logic.Base
{
    public abstract class ModuleConfigurationBase : IModuleConfiguration
    {
        public abstract string ModuleName { get; }

        /// <summary>
        /// Receives the release version being configured and a mode; overrides decide which helpers
        /// below to call and in what order.
        /// </summary>
        public abstract void Configure(Version version, IModuleParameterProvider moduleParameterProvider, ConfigurationModeEnum configurationModeEnum);

        /// <summary>
        /// The server and database name are validated before anything is generated, so a missing
        /// parameter fails with its own message. The settings object carries only its name into
        /// generation; the plain string that comes back is replaced by its encrypted form before
        /// return. The provider name is then set to the default. Overrides may replace the whole
        /// sequence.
        /// </summary>
        protected virtual ConnectionStringSettings GetConnectionStringSettings(string executableFilePath, IModuleParameterProvider moduleParameterProvider, string connectionStringName)
        {
            var databaseServer = GetDatabaseServer(moduleParameterProvider);
            var databaseName = GetDatabaseName(moduleParameterProvider);
            var connectionStringSettings = new ConnectionStringSettings { Name = connectionStringName };

            var connectionString = GetConnectionString(connectionStringSettings, databaseServer, databaseName, executableFilePath);
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. Connection string couldn't be provided.");
            }

            connectionStringSettings.ConnectionString = GetEncryptedConnectionString(connectionString);
            connectionStringSettings.ProviderName = Definitions.Database.DefaultConnectionStringProviderName;
            return connectionStringSettings;
        }

        /// <summary>
        /// Any failure from the configuration service is logged with its message and rethrown as a
        /// ModuleConfigurationException. The original exception object is not kept as an inner
        /// exception.
        /// </summary>
        protected void SetConnectionString(ConnectionStringSettings connectionStringSettings, IProductConfigurationService productConfigurationService)
        {
            try
            {
                productConfigurationService.SetConnectionString(connectionStringSettings);
            }
            catch (Exception exception)
            {
                LogHelper.LogError($"Couldn't set connection string. Exception details: {exception.Message}.");
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. Couldn't set connection string.");
            }
        }

        /// <summary>
        /// Hands the whole dictionary to the configuration service in one call, with the same
        /// log-then-wrap handling as SetConnectionString.
        /// </summary>
        protected void SetAppSettings(string executableFilePath, IProductConfigurationService productConfigurationService, Dictionary<string, string> appSettings)
        {
            try
            {
                productConfigurationService.SetAppSettings(appSettings);
            }
            catch (Exception exception)
            {
                LogHelper.LogError($"Couldn't set app settings. Exception details: {exception.Message}.");
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. Couldn't set app settings.");
            }
        }

        /// <summary>
        /// A null, empty or whitespace-only name throws instead of being returned.
        /// </summary>
        protected virtual string GetDatabaseName(IModuleParameterProvider moduleParameterProvider)
        {
            var databaseName = moduleParameterProvider.GetEnvironmentDatabaseName();
            if (string.IsNullOrWhiteSpace(databaseName))
            {
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. DatabaseName couldn't be provided.");
            }
            return databaseName;
        }

        /// <summary>
        /// Same null and whitespace check as GetDatabaseName, applied to the environment server
        /// name.
        /// </summary>
        protected virtual string GetServerName(IModuleParameterProvider moduleParameterProvider)
        {
            var serverName = moduleParameterProvider.GetEnvironmentServerName();
            if (string.IsNullOrWhiteSpace(serverName))
            {
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. DatabaseName couldn't be provided.");
            }
            return serverName;
        }

        /// <summary>
        /// Only null is rejected here; the server object's contents are not inspected.
        /// </summary>
        protected virtual DatabaseServer GetDatabaseServer(IModuleParameterProvider moduleParameterProvider)
        {
            var databaseServer = moduleParameterProvider.GetEnvironmentServer();
            if (databaseServer == null)
            {
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. DatabaseServer couldn't be provided.");
            }
            return databaseServer;
        }

        /// <summary>
        /// The plain string becomes UTF-8 bytes, then Base64 text, and that text is what
        /// Encryption.Encrypt receives with the fixed key. EncryptionPrefix is prepended to the
        /// cipher text.
        /// </summary>
        private string GetEncryptedConnectionString(string connectionString)
        {
            var encrypted = Encryption.Encrypt(Convert.ToBase64String(Encoding.UTF8.GetBytes(connectionString)), "<connection-string-encryption-key>");
            return Definitions.ModuleConfiguration.EncryptionPrefix + encrypted;
        }

        /// <summary>
        /// A new ProductConfigurationService is created per call for the given executable. Any
        /// exception from construction or generation is swallowed and replaced by a generic
        /// ModuleConfigurationException, so the cause is not logged here.
        /// </summary>
        private string GetConnectionString(ConnectionStringSettings connectionStringSettings, DatabaseServer databaseServer, string databaseName, string executableFilePath)
        {
            try
            {
                IProductConfigurationService productConfigurationService = new ProductConfigurationService(executableFilePath);
                return productConfigurationService.GenerateConnectionString(databaseServer, databaseName, connectionStringSettings);
            }
            catch (Exception)
            {
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. Connection string couldn't be generated.");
            }
        }

        /// <summary>
        /// Rejects both a blank result and a path that does not exist on disk; the message includes
        /// whatever path was returned, which may be empty.
        /// </summary>
        protected string GetProductInstallationDirectory(IModuleParameterProvider moduleParameterProvider, object productName)
        {
            var installationDirectory = moduleParameterProvider.GetProductInstallationDirectory(productName);
            if (string.IsNullOrWhiteSpace(installationDirectory) || !Directory.Exists(installationDirectory))
            {
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. Product installation directory not found in {installationDirectory}.");
            }
            return installationDirectory;
        }

        /// <summary>
        /// A blank license key throws; otherwise the key is returned unchanged.
        /// </summary>
        protected string GetLicenseKey(IModuleParameterProvider moduleParameterProvider)
        {
            var licenseKey = moduleParameterProvider.GetLicenseKey();
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. License key not found available.");
            }
            return licenseKey;
        }

        protected string GetExecutableFilePath(IModuleParameterProvider moduleParameterProvider, string installationDirectory, string executableFileName)
        {
            // Path.Combine throws ArgumentNullException if either part is null, before the
            // existence check runs. The file itself must exist, not just its directory.
            var executableFilePath = Path.Combine(installationDirectory, executableFileName);
            if (string.IsNullOrWhiteSpace(executableFilePath) || !File.Exists(executableFilePath))
            {
                throw new ModuleConfigurationException($"Configuration of {ModuleName} failed. Executable not found in {executableFilePath}.");
            }
            return executableFilePath;
        }
    }
}
