/*
 * Declares install, uninstall and state checks for one plugin, plus setup of its installation path
 * and metadata. Install and uninstall run asynchronously and return success flags, while the
 * enabled check and config update take the parent product object.
 */
using System.IO;
using System.Threading.Tasks;
using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.PluginAssembly;

namespace TORBEDOR.Launcher.Logic.Interfaces
{
    public interface IPluginService
    {
        PluginMetadata MetaData { get; }
        string InstallationPath { get; }

        void InitializeInstallationPathAndMetaData();
        Task<bool> InstallPlugin(FileInfo file);
        Task<bool> UninstallPlugin(ProgressStatus progressStatus);
        bool PluginIsInstalled();
        bool PluginIsEnabled(IProductObject parent);
        bool LatestVersion(Plugin pluginPluginVersion);
        void UpdatePluginConfig(bool enable, IProductObject parent);
    }
}
