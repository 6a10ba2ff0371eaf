/*
 * Declares what a launcher module can ask its host for: installation directories, the license key,
 * the environment database server and its connection details, and the activities version and
 * directory. ILauncherModule.Configure, IComponentService.Configure, PrepareUninstall and
 * UninstallProductAsync receive it; the latter two default it to null.
 */
using System;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.License.Api.Interfaces;

#nullable enable

namespace TORBEDOR.Launcher.Contract.Interfaces
{
    public interface IModuleParameterProvider
    {
        string GetProductInstallationDirectory(
            object productIdentifier);

        string GetMainInstallationDirectory();

        string GetLicenseKey();

        /// <summary>
        /// Nullable under the enabled nullable context, so callers must handle a missing server.
        /// </summary>
        DatabaseServer? GetEnvironmentServer();

        string GetEnvironmentDatabaseName();

        string GetEnvironmentServerName();

        int GetEnvironmentPort();

        bool GetEnvironmentWindowsAuthentication();

        string GetEnvironmentUser();

        string GetEnvironmentPassword();

        /// <summary>
        ///   <para>Gets the version.</para>
        /// </summary>
        /// <param name="releaseVersion"> </param>
        /// <value>
        ///   <para>The version.</para>
        /// </value>
        Version GetActivitiesVersion(Version releaseVersion);

        string GetActivitiesDirectory();
    } // interface IModuleParameterProvider
} // namespace TORBEDOR.Launcher.Contract.Interfaces
