/*
 * Declares writing product settings: app settings as key-value pairs, a connection string entry,
 * and building a connection string from server, database and existing settings.
 */
using System.Collections.Generic;
using System.Configuration;
using TORBEDOR.Launcher.Contract.Data;

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface IProductConfigurationService
    {
        void SetAppSettings(Dictionary<string, string> appSettings);
        void SetConnectionString(ConnectionStringSettings connectionStringSettings);
        string GenerateConnectionString(DatabaseServer server, string dataBase, ConnectionStringSettings connectionStringSettings);
    }
}
