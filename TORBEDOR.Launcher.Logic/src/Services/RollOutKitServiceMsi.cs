/*
 * Builds an MSI-based roll-out kit on top of RollOutKitServiceBase, whose DownloadItems,
 * RollOutKitItemDataList and folder paths it uses. Each downloaded product folder's files are
 * copied into a per-package folder under the temp kit directory; for plugins they are extracted
 * there and the archives are removed. A RollOutKitItemData entry then records those paths with the
 * item's license details. Prepare copies each product's launcher module assembly into the temp
 * Modules folder and writes the kit configuration into the temp directory. It then places the
 * installer executable, its config and the crypt library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Base;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Configuration.RollOutKit;
using TORBEDOR.Launcher.Util.Extensions;

namespace TORBEDOR.Launcher.Logic.Services
{
	/// <summary>
	/// This class defines a service which rolls out products using MSI.
	/// </summary>
	public class RollOutKitServiceMsi : RollOutKitServiceBase
	{
		/// <summary>
		/// Object for rolling out using MSI.
		/// </summary>
		/// <param name="installationPath">Path to the installation directory.</param>
		public RollOutKitServiceMsi(string installationPath) : base(installationPath)
		{
		}
		
		/// <summary>
		/// Copy the installer exe to the roll out kit folder.
		/// </summary>
		protected override void Prepare()
		{
			// Module libraries and installer files are taken from the running assembly's folder,
			// under its Modules and installer subfolders.
			var directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			
			foreach (var item in this.DownloadItems)
			{
				// Only items whose product is a License.Api.Data.Product get a module copied;
				// plugin items are skipped here.
				if (item.Product is License.Api.Data.Product)
				{
					CopyModulesToTempDirectory(directoryName, item.LauncherModule);
                    
					// A null ComponentProductCodes counts as no components; the Activities library
					// is copied only when the module lists the Activities product code.
					if (item.LauncherModule.ComponentProductCodes != null 
					    && item.LauncherModule.ComponentProductCodes.Contains(new Guid(Definitions.Components.ProductCodes.Activities)))
					{
						CopyLibrary(directoryName, "TORBEDOR.Launcher.Activities.dll");
					}
				}
			}
			
			// Combines the base class's item list with the environment and the target installation
			// folder into the data that gets saved.
			var rollOutKitData = new RollOutKitData(RollOutKitItemDataList)
				{
					Environment = this.Environment,
					InstallationPath = this.InstallationFolderPath
				};

			var configRollOutKit = new RollOutKitConfiguration(this.DownloadFolderTemp);

			configRollOutKit.SaveRollOutKitData(rollOutKitData);

			CopyInstallerToRollOutKitDirectory(directoryName);
		}

		private void CopyLibrary(string archiveDirectory, string fileName)
		{
			var path = Path.Combine(GetTempModuleDirectory(), fileName);
			var sourcePath = Path.Combine(archiveDirectory, Definitions.Directories.Names.Modules, fileName);

			// Overwrites an existing file, but unlike CopyFileIfExists it throws when the source
			// file is missing.
			File.Copy(sourcePath, path, true);
		}
		
		private void CopyModulesToTempDirectory(string archiveDirectory, ILauncherModule launcher)
		{
			var path = Path.Combine(this.DownloadFolderTemp, Definitions.Directories.Names.Modules);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			
			CopyLibrary(archiveDirectory, launcher.AssemblyName);
		}
		
		/// <summary>
		/// Copies the installer, its configuration and the crypt library to the roll out kit directory.
		/// </summary>
		/// <param name="sourceDirectoryName">The raw download directory.</param>
		private void CopyInstallerToRollOutKitDirectory(string sourceDirectoryName)
		{
			// The installer exe and its config go into DownloadFolder, while the crypt library
			// goes into the Modules folder under DownloadFolderTemp; a missing source is skipped
			// without error.
			CopyFileIfExists(Path.Combine(sourceDirectoryName, Definitions.Directories.Names.RollOutKitInstaller, "TORBEDOR.Launcher.RollOutKitInstaller.exe"),
			                 Path.Combine(this.DownloadFolder, "TORBEDOR.Launcher.RollOutKitInstaller.exe"));
			CopyFileIfExists(Path.Combine(sourceDirectoryName, Definitions.Directories.Names.RollOutKitInstaller, "TORBEDOR.Launcher.RollOutKitInstaller.exe.config"),
			                 Path.Combine(this.DownloadFolder, "TORBEDOR.Launcher.RollOutKitInstaller.exe.config"));
			CopyFileIfExists(Path.Combine(sourceDirectoryName, Definitions.Directories.Names.Modules, "TORBEDOR.Core.Crypt.dll"),
			                 Path.Combine(this.DownloadFolderTemp, Definitions.Directories.Names.Modules, "TORBEDOR.Core.Crypt.dll"));
		}
		
		private void CopyFileIfExists(string sourceFileName, string destFileName)
		{
			if (File.Exists(sourceFileName))
			{
				File.Copy(sourceFileName, destFileName, true);
			}
		}
		
		/// <summary>
		/// Moving the MSI file to its respective folder.
		/// </summary>
		/// <param name="sourceSubDirectory">Path where MSI file is downloaded.</param>
		protected override async Task<List<string>> MoveDownloadedFilesToRollOutKitTempAsync(string sourceSubDirectory)
		{
			// The parent folder identifies the product, e.g. a source ...\Studio\1.0 gives
			// ...\Studio, which is matched against product names.
			var directoryName = Path.GetDirectoryName(sourceSubDirectory);
			var targetPath = CreateProductFolder(directoryName);

			// Only top-level files are copied; subfolders of the download are not.
			var files = Directory.GetFiles(sourceSubDirectory);

			var fileNames = new List<string>();
			return await Task.Run(async () =>
			                      {
				                      foreach (var file in files)
				                      {
					                      var fileName = Path.GetFileName(file);
					                      var filePath = Path.Combine(targetPath, fileName);

					                      fileNames.Add(filePath);
					                      File.Copy(file, filePath, true);
				                      }

				                      // Picks the first item whose lower-cased product name occurs
				                      // in the folder path; if none matches, ?. yields null and
				                      // the plugin branch is skipped.
				                      if (this.DownloadItems.FirstOrDefault(x => directoryName.ToLower().Contains(x.Product.Name.ToLower()))?.Product is License.Api.Data.Plugin)
				                      {
					                      foreach (var path in fileNames)
					                      {
						                      await ExtractPlugins(path);
					                      }
				                      }

				                      return fileNames;
			                      });
		}
		
		protected override RollOutKitItemData GetRollOutKitItemData(List<string> filePaths, string sourceDirectory)
		{
			var name = Path.GetFileName(Path.GetDirectoryName(sourceDirectory));
			// First throws InvalidOperationException when no product name contains the folder name
			// after RemoveCompanyInitials; ToLower on both sides makes the match case-insensitive.
			var item = this.DownloadItems.First(x => x.Product.Name.ToLower().Contains(name.RemoveCompanyInitials().ToLower()));

			// LicenseRequired is set true for every item built here.
			return new RollOutKitItemData
				{
					MsiPaths = filePaths,
					ProductName = name,
					ProductId = item.LauncherModule.Id,
					LicenseKey = item.LicenseKey,
					LicenseId = item.LicenseId,
					LicenseRequired = true,
					ReleaseVersion = item.ReleaseVersion.ToString()
				};
		}

		protected override string GetArchiveName()
		{
			return Definitions.Directories.Names.RollOutKitFileInstaller;
		}
		
		private async Task ExtractPlugins(string path)
		{
			var fileCompressionUtil = new FileCompressionUtil();
			// The archive is deleted after extraction, so only its contents remain in the kit.
			await fileCompressionUtil.ExtractArchive(path, Path.Combine(this.DownloadFolderTemp, Path.GetDirectoryName(path)));

			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		private string CreateProductFolder(string directoryName)
		{
			// Find returns null when no product name occurs in the path, and the next line then
			// throws NullReferenceException.
			var item = this.DownloadItems.Find(x => directoryName.ToLower().Contains(x.Product.Name.ToLower()));
			// E.g. DistributionPackage "Studio" gives <temp>\TORBEDOR Studio, and a plugin adds
			// the Plugins subfolder beneath it.
			var path = Path.Combine(this.DownloadFolderTemp, "TORBEDOR " + item.LauncherModule.DistributionPackage);

			if (item.Product is License.Api.Data.Plugin)
			{
				path = Path.Combine(path, Definitions.Directories.Names.Plugins);
			}
			
			// CreateDirectory does nothing when the folder exists, so several downloads of one
			// package share a folder.
			Directory.CreateDirectory(path);
			
			return path;
		}

		private string GetTempModuleDirectory()
		{
			var modulesDirectory = Path.Combine(this.DownloadFolderTemp, Definitions.Directories.Names.Modules);

			if (!Directory.Exists(modulesDirectory))
			{
				Directory.CreateDirectory(modulesDirectory);
			}

			return modulesDirectory;
		}
	}
}
