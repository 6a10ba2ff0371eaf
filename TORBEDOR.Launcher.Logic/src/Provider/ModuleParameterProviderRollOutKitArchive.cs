/*
 * Supplies module parameters for installing from a downloaded roll-out-kit archive, answering each
 * query from the four values fixed in the constructor. Product and activities paths are built
 * under the download directory, the license key comes from the kit item, and database settings are
 * read straight from the environment data. GetActivitiesVersion takes several steps: it finds the
 * release matching the requested version, picks that release's Activities MSI download entry and
 * parses a version from its name. Whichever step fails logs an error and throws
 * ModuleConfigurationException.
 */
using System;
using System.IO;
using System.Linq;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Exceptions;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Logging;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Launcher.Logic.Provider
{
	/// <summary>
	/// This class defines a module parameter provider for a roll out kit archive
	/// </summary>
	public class ModuleParameterProviderRollOutKitArchive : IModuleParameterProvider
	{
		/// <summary>
		/// Only GetMainInstallationDirectory returns this; product and activities paths use the
		/// download directory instead.
		/// </summary>
		private readonly string _installationDirectory;
		private readonly string _downloadDirectory;
		private readonly RollOutKitItem _rollOutKitItem;
		private readonly EnvironmentData _environmentData;


		/// <summary>
		/// Constructor
		/// </summary>
		public ModuleParameterProviderRollOutKitArchive(string installationDirectory, string downloadDirectory, RollOutKitItem rollOutKitItem, EnvironmentData environmentData)
		{
			_installationDirectory = installationDirectory;
			_rollOutKitItem = rollOutKitItem;
			_environmentData = environmentData;
			_downloadDirectory = downloadDirectory;
		}

		/// <inheritdoc />
		public string GetProductInstallationDirectory(object productIdentifier)
		{
			// The identifier must be a string, or the cast throws InvalidCastException; e.g.
			// "Studio" with download directory D:\dl gives D:\dl\Studio.
			return Path.Combine(_downloadDirectory, (string) productIdentifier);
		}

		/// <inheritdoc />
		public string GetMainInstallationDirectory()
		{
			return _installationDirectory;
		}

		/// <inheritdoc />
		public string GetLicenseKey()
		{
			return _rollOutKitItem.LicenseKey;
		}

		/// <inheritdoc />
		public DatabaseServer GetEnvironmentServer()
		{
			return EnvironmentConfiguration.ConvertEnvironmentDataToDatabaseServer(_environmentData);
		}

		/// <inheritdoc />
		public string GetEnvironmentDatabaseName()
		{
			return _environmentData.Database;
		}

		/// <inheritdoc />
		public string GetEnvironmentServerName()
		{
			return _environmentData.Server;
		}

		/// <inheritdoc />
		public int GetEnvironmentPort()
		{
			return _environmentData.Port;
		}

		/// <inheritdoc />
		public bool GetEnvironmentWindowsAuthentication()
		{
			return _environmentData.WindowsAuthentication;
		}

		/// <inheritdoc />
		public string GetEnvironmentUser()
		{
			return _environmentData.EnvironmentUser;
		}

		/// <inheritdoc />
		public string GetEnvironmentPassword()
		{
			return _environmentData.Password;
		}

		/// <inheritdoc />
		public Version GetActivitiesVersion(Version releaseVersion)
		{
			var release = GetRelease(releaseVersion);
			// TryParse leaves activitiesVersion null when the text cannot be parsed, so the null
			// check below catches unparsable text.
			Version.TryParse(GetReleaseVersionString(release), out var activitiesVersion);

			if (activitiesVersion != null)
			{
				return activitiesVersion;
			}

			LogHelper.LogError("Get activity release version failed. Activity version couldn't be provided.");
			throw new ModuleConfigurationException("Get activity release version failed. Activity version couldn't be provided.");
		}

		/// <inheritdoc />
		public string GetActivitiesDirectory()
		{
			return Path.Combine(_downloadDirectory, Definitions.Directories.Names.Activities);
		}

		private Release GetRelease(Version version)
		{
			// Version's == compares by value, so a requested 2.1.0 matches a release whose Version
			// is 2.1.0 even when they are separate objects; the first match wins.
			var release = _rollOutKitItem.Product.Releases.FirstOrDefault(x => x.Version == version);

			if (release != null)
			{
				return release;
			}

			LogHelper.LogError("Get activity release version failed. No activity release found.");
			throw new ModuleConfigurationException("Get activity release version failed. No activity release found.");
		}

		private string GetReleaseVersionString(Release release)
		{
			// Both substring tests are case-sensitive, so a name spelled "activities" or ".MSI" is
			// not picked; the null-conditional turns no match into null for the check below.
			var filePath = release.DownloadUris.FirstOrDefault(x => x.Name.Contains("Activities") && x.Name.Contains(".msi"))?.Name;

			if (filePath != null)
			{
				return filePath.GetVersionFromFile();
			}

			LogHelper.LogError("Get activity release version failed. Activity version couldn't be provided.");
			throw new ModuleConfigurationException("Get activity release version failed. Activity version couldn't be provided.");
		}
	}
}
