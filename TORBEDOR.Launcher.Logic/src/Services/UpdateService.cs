/*
 * Updates the launcher itself. IsUpdateAvailable compares the version offered by the update data
 * service with the executing assembly's file version. DownloadUpdate fetches the update MSI into a
 * temp updater folder, and RestartAndInstall copies the updater program into that same folder and
 * starts it with the MSI path and the launcher's install directory. The static IsUpdating flag is
 * shared by every instance: it is raised when a download starts and lowered on download failure or
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Logic.Definitions;
using TORBEDOR.Launcher.Logic.Helper;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.InstallationStatus;
using TORBEDOR.Launcher.Util.Services;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Logic.Services
{
	/// <summary>
	/// Service class which handles the launcher update functionality
	/// </summary>
	public class UpdateService
	{
		/// <summary>
		/// Created once per instance; its token is passed to each download so CancelUpdate can stop
		/// it.
		/// </summary>
		private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
		private readonly IUpdateDataService _updateDataService;
		private readonly WebClientService _webClientService;
		/// <summary>
		/// Set by IsUpdateAvailable and null until that has been called.
		/// </summary>
		private Version _latestVersion;

		/// <summary>
		/// Object for managing updates.
		/// </summary>
		public UpdateService() : this(new UpdateDataService())
		{

		}

		/// <summary>
		/// Object for managing updates.
		/// </summary>
		public UpdateService(IUpdateDataService updateDataService)
		{
			_webClientService = new WebClientService();
			_updateDataService = updateDataService;
		}

		/// <summary>
		/// Starts the download of the update file
		/// </summary>
		public async Task<FileInfo> DownloadUpdate(ProgressStatus progressStatus = null)
		{
			IsUpdating = true;
			// The file lands in the temp updater folder, where GetMsiPath later finds it again by
			// LatestUpdateFileName.
			var downloadUtil = new DownloadUtil(GetLocalUpdateDirectoryPath(), _webClientService.GetProxy());
			var fileUri = _updateDataService.LatestUpdateFileAddress;

			return await Task.Run(() =>
			                      {
				                      try
				                      {
					                      // Progress is reported only when a callback was given;
					                      // any exception is logged and turned into a null result,
					                      // so callers must check for null.
					                      return downloadUtil.DownloadFile(fileUri, _updateDataService.LatestUpdateFileName, b => { progressStatus?.Invoke(Definitions.Status.Downloading, b, false); }, _cancellationTokenSource.Token);
				                      }
				                      catch (Exception ex)
				                      {
					                      LogHelper.LogError("Failed to auto update. Please download current version from: http://www.launcher-vendor.example/launcher ");
					                      LogHelper.LogError("Reason for failed update: " + ex);
					                      IsUpdating = false;

					                      return null;
				                      }
			                      });
		}


		/// <summary>
		/// Returns the file path and the install directory
		/// </summary>
		/// <param name="msiFilePath">Path to the MSI file</param>
		/// <param name="installDirPath">Path to the installation directory</param>
		private string GetUpdaterArguments(string msiFilePath, string installDirPath)
		{
			if (installDirPath.EndsWith("\\"))
			{
				// A trailing backslash would sit right before the closing quote and, under Windows
				// command-line parsing, escape it; e.g. C:\App\ becomes C:\App, so the argument is
				// "C:\App".
				installDirPath = installDirPath.Remove(installDirPath.Length - 1);
			}

			return $"\"{msiFilePath}\" \"{installDirPath}\"";
		}

		/// <summary>
		/// Indicates whether an update is in progress
		/// </summary>
		public static bool IsUpdating { get; set; }

		/// <summary>
		/// Checks the server for up to date launcher file
		/// </summary>
		public bool IsUpdateAvailable(string latestVersionString = null)
		{
			// A null or empty string falls back to the service's latest version; otherwise
			// Version.Parse throws on malformed text.
			_latestVersion = latestVersionString == null || string.IsNullOrEmpty(latestVersionString)
				? _updateDataService.LatestVersion
				: Version.Parse(latestVersionString);

			// E.g. latest 3.2.0 against current 3.1.5 returns true; a null latest version returns
			// false.
			return _latestVersion != null && _latestVersion > GetCurrentFileVersion();
		}

		/// <summary>
		/// Retrieves the current version of the launcher executable
		/// </summary>
		public Version GetCurrentFileVersion()
		{
			// The file version text is parsed, so a missing or non-numeric file version makes this
			// throw.
			return Version.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
		}

		/// <summary>
		/// Cancels the update process
		/// </summary>
		public void CancelUpdate()
		{
			_cancellationTokenSource?.Cancel();
			IsUpdating = false;
		}

		/// <summary>
		/// Restarts the app and installs the downloaded update
		/// </summary>
		public void RestartAndInstall()
		{
			// Without initialized update data the call returns and starts nothing.
			if (!_updateDataService.IsInitialized)
			{
				return;
			}

			// The updater is started from this temp copy rather than from the launcher folder
			// passed to it as the install target.
			var tempUpdaterPath = MoveUpdaterToTemp();
			var updaterArguments = GetUpdaterArguments(GetMsiPath(), GetInstallationDirectory());

			LogExtension.ExtendedLogging($"Starting Updater with arguments: '{updaterArguments}'.");
			// Started hidden with no window; nothing here waits for the updater or exits the
			// launcher.
			Process.Start(new ProcessStartInfo
					{
					FileName = tempUpdaterPath,
					Arguments = updaterArguments,
					UseShellExecute = false,
					WindowStyle = ProcessWindowStyle.Hidden,
					CreateNoWindow = true
					});
		}

		private string MoveUpdaterToTemp()
		{
			// Same folder as GetLocalUpdateDirectoryPath, so the updater files land beside the
			// downloaded MSI.
			var destFolder = Path.Combine(TempFiles.GetTempFolderPath(), Definitions.Directories.Names.Updater);
			var currentDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
			var sourceFolder = Path.Combine(currentDirectory, Definitions.Directories.Names.Updater);

			Directory.CreateDirectory(destFolder);

			foreach (var file in Directory.GetFiles(sourceFolder))
			{
				File.Copy(file, Path.Combine(destFolder, Path.GetFileName(file)), true);
			}

			// Returns the first .exe in the folder, which may also hold the downloaded MSI, or
			// null when there is none.
			return Directory.GetFiles(destFolder).FirstOrDefault(x => x.EndsWith(".exe"));
		}

		private string GetLocalUpdateDirectoryPath()
		{
			var dirPath = Path.Combine(TempFiles.GetTempFolderPath(), Definitions.Directories.Names.Updater);

			if (!Directory.Exists(dirPath))
			{
				Directory.CreateDirectory(dirPath);
			}

			return dirPath;
		}

		private string GetMsiPath()
		{
			return Path.Combine(GetLocalUpdateDirectoryPath(), _updateDataService.LatestUpdateFileName);
		}

		private string GetInstallationDirectory()
		{
			var installStatusService = new InstallStatusService();
			// Looks the launcher up by its upgrade code; the recorded install location is
			// preferred over the built-in default path.
			var productVersion = installStatusService.GetInstalledProductVersion(Definitions.Launcher.UpgradeCode);
			var defaultInstallationDirectory = "C:\\Northwind RPA\\Northwind RPA Launcher";

			if (productVersion != null)
			{
				var installationDirectory = productVersion.InstallLocation;
				LogExtension.ExtendedLogging("Found Launcher installation in " + installationDirectory);
				return installationDirectory;
			}

			LogExtension.ExtendedLogging("Found no Launcher installation. Updater will use default installation directory " + defaultInstallationDirectory);
			return defaultInstallationDirectory;
		}
	}
}
