/*
 * Supplies module parameters when installing from an unpacked MSI roll-out kit, reading every
 * answer from the saved kit data and the single kit item it was built with. Directories sit under
 * the kit's installation path, the license key comes from the item, and database settings come
 * from the kit's environment. The activities version is taken from the item's MSI paths rather
 * than looked up by release.
 */
using System;
using System.IO;
using System.Linq;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Exceptions;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Util.Configuration.RollOutKit;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Logic.Provider
{
	/// <summary>
	/// This class defines a module parameter provider for a roll out kit msi.
	/// </summary>
	public class ModuleParameterProviderRollOutKitMsi : IModuleParameterProvider
	{
		private readonly RollOutKitData _rollOutKitData;
		private readonly RollOutKitItemData _rollOutKitItemData;
		
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ModuleParameterProviderRollOutKitMsi(RollOutKitData rollOutKitData, RollOutKitItemData rollOutKitItemData)
		{
			_rollOutKitItemData = rollOutKitItemData;
			_rollOutKitData = rollOutKitData;
		}

		/// <inheritdoc />
		public string GetProductInstallationDirectory(object productIdentifier)
		{
			// productIdentifier is ignored: the result is InstallationPath combined with the
			// item's ProductName, e.g. C:\Apps and "Studio" give C:\Apps\Studio.
			return Path.Combine(_rollOutKitData.InstallationPath, _rollOutKitItemData.ProductName);
		}

		/// <inheritdoc />
		public string GetMainInstallationDirectory()
		{
			return _rollOutKitData.InstallationPath;
		}
		
		/// <inheritdoc />
		public string GetLicenseKey()
		{
			return _rollOutKitItemData.LicenseKey;
		}

		/// <inheritdoc />
		public DatabaseServer GetEnvironmentServer()
		{
			return EnvironmentConfiguration.ConvertEnvironmentDataToDatabaseServer(_rollOutKitData.Environment);
		}

		/// <inheritdoc />
		public string GetEnvironmentDatabaseName()
		{
			return _rollOutKitData.Environment.Database;
		}

		/// <inheritdoc />
		public string GetEnvironmentServerName()
		{
			return _rollOutKitData.Environment.Server;
		}

		/// <inheritdoc />
		public int GetEnvironmentPort()
		{
			return _rollOutKitData.Environment.Port;
		}

		/// <inheritdoc />
		public bool GetEnvironmentWindowsAuthentication()
		{
			return _rollOutKitData.Environment.WindowsAuthentication;
		}

		/// <inheritdoc />
		public string GetEnvironmentUser()
		{
			return _rollOutKitData.Environment.EnvironmentUser;
		}

		/// <inheritdoc />
		public string GetEnvironmentPassword()
		{
			return _rollOutKitData.Environment.Password;
		}

		/// <inheritdoc />
		public Version GetActivitiesVersion(Version releaseVersion)
		{
			if (_rollOutKitItemData.MsiPaths != null)
			{
				// FindIndex returns the first path containing "Activities" (case-sensitive), or -1
				// when none does.
				var index = _rollOutKitItemData.MsiPaths.FindIndex(x => x.Contains("Activities"));

				// The short-circuit keeps the list from being indexed with -1; a null MsiPaths
				// list, a missing entry and unparsable version text all reach the same logged
				// exception.
				if (index > -1 && Version.TryParse(_rollOutKitItemData.MsiPaths[index].GetVersionFromFile(), out var activitiesVersion))
				{
					return activitiesVersion;
				}
			}

			LogHelper.LogError("Get activity version failed. Activity version couldn't be provided.");
			throw new ModuleConfigurationException("Get activity version failed. Activity version couldn't be provided.");
		}

		/// <inheritdoc />
		public string GetActivitiesDirectory()
		{
			// Unlike the archive provider, activities sit under the installation path rather than
			// a download directory.
			return Path.Combine(_rollOutKitData.InstallationPath, Definitions.Directories.Names.Activities);
		}
	}
}
