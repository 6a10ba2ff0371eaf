/*
 * Builds a roll-out kit from downloaded archive files: each downloaded file is extracted into the
 * shared temp folder, under a directory chosen from its related download item, and each product
 * folder is described by a RollOutKitItemData. The base class sets the order: for each product
 * subfolder it calls MoveDownloadedFilesToRollOutKitTempAsync and then GetRollOutKitItemData; next
 * it calls Prepare, which configures the license API products into the extracted tree; last it
 * archives the folder under the name from GetArchiveName. Every item lookup here searches the
 * DownloadItems list set by Initialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Provider;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Configuration;
using RollOutKit = TORBEDOR.Launcher.Util.Configuration.RollOutKit;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.License.Api.Data;
using TORBEDOR.Logging;
using Product = TORBEDOR.License.Api.Data.Product;

namespace TORBEDOR.Launcher.Logic.Services
{
    public class RollOutKitServiceArchive : RollOutKitServiceBase
    {
        public RollOutKitServiceArchive(string installationPath)
            : base(installationPath)
        {
        }

        protected override void Prepare()
        {
            foreach (var item in DownloadItems)
            {
                // Items whose Product is not the license API Product type are left unconfigured.
                if (item.Product is not Product)
                {
                    continue;
                }

                ConfigureProduct(item);
            }
        }

        protected override string GetArchiveName()
        {
            return Definitions.Directories.Names.RollOutKitFileArchive;
        }

        protected override async Task<List<string>> MoveDownloadedFilesToRollOutKitTempAsync(string sourceSubDirectory)
        {
            // Only files directly in the folder are taken; subfolders are not searched.
            var filesToMove = Directory.GetFiles(sourceSubDirectory);
            var filePaths = new List<string>();

            return await Task.Run(async () =>
            {
                foreach (var sourceFilePath in filesToMove)
                {
                    try
                    {
                        var fileName = Path.GetFileName(sourceFilePath);
                        // A file is skipped when its name contains any ignore-list entry of any
                        // download item, not only an entry of its own item.
                        if (FileIsOnIgnoreList(fileName))
                        {
                            continue;
                        }

                        // Throws when no release of any item lists a download with exactly this
                        // name; the catch below logs the failure and moves on to the next file.
                        var item = GetRelatedItem(fileName);
                        var directoryName = GetInstallationDirectoryName(fileName, item, false);
                        
                        // A plugin (an item with a parent version) goes to "<module folder for the
                        // parent version>\Plugins" instead of the folder chosen on the line above.
                        var isPlugin = IsPlugin(item);
                        if (isPlugin)
                        {
                            directoryName = Path.Combine(GetModuleFolderName(item, true), Definitions.Directories.Names.Plugins);
                        }

                        var destinationFolder = Path.Combine(DownloadFolderTemp, directoryName);
                        // The folder is recorded before extraction, so it stays in the result even
                        // if extraction fails.
                        filePaths.Add(destinationFolder);

                        var compression = new FileCompressionUtil();
                        await compression.ExtractArchive(sourceFilePath, destinationFolder);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogWarning($"Extract archive for {sourceFilePath} failed.: {ex.Message}");
                    }
                }

                return filePaths;
            });
        }

        /// <summary>
        /// Gets the RollOutKitItemData for a LauncherModule of a product with all file paths inside this product directory.
        /// </summary>
        /// <param name="filePaths"></param>
        /// <param name="sourceDirectory"></param>
        protected override RollOutKit.RollOutKitItemData GetRollOutKitItemData(List<string> filePaths, string sourceDirectory)
        {
            // For a sourceDirectory of "...\RollOutKit\A\B", GetDirectoryName gives
            // "...\RollOutKit\A" and GetFileName then gives "A", so the name comes from the parent
            // of the given folder.
            var productDirectoryName = Path.GetFileName(Path.GetDirectoryName(sourceDirectory));
            // The match ignores case and uses Contains on the product name; First throws when no
            // item matches, and that exception surfaces through the base class's Create.
            var firstItem = DownloadItems.First(x =>
                x.Product.Name.ToLower().Contains(productDirectoryName.RemoveCompanyInitials().ToLower()));

            return new RollOutKit.RollOutKitItemData
            {
                MsiPaths = filePaths,
                ProductName = productDirectoryName,
                ProductId = firstItem.LauncherModule.Id,
                LicenseKey = firstItem.LicenseKey,
                LicenseId = firstItem.LicenseId,
                LicenseRequired = true
            };
        }

        private void ConfigureProduct(RollOutKitItem item)
        {
            try
            {
                // A configuration error is logged as a warning and does not stop the remaining
                // items.
                var moduleParameterProvider = new ModuleParameterProviderRollOutKitArchive(InstallationFolderPath, DownloadFolderTemp, item, Environment);
                item.LauncherModule.Configure(item.ReleaseVersion, moduleParameterProvider, ConfigurationModeEnum.Standard);
            }
            catch (Exception ex)
            {
                LogHelper.LogWarning("Configure product failed. " + ex.Message);
            }
        }

        private bool FileIsOnIgnoreList(string fileName)
        {
            // Items without an ignore list are passed over.
            return DownloadItems.Any(rollOutKitItem => rollOutKitItem.LauncherModule.RollOutKitArchiveIgnoreList != null && rollOutKitItem.LauncherModule.RollOutKitArchiveIgnoreList.Any(fileName.Contains));
        }

        private string GetModuleFolderName(RollOutKitItem item, bool isPlugin)
        {
            // A plugin's folder is named after its parent version, and any other module's folder
            // after its own release version.
            return item.LauncherModule.GetFolderName(isPlugin ? item.ParentVersion : item.ReleaseVersion);
        }

        private string GetInstallationDirectoryName(string productName, RollOutKitItem item, bool isPlugin)
        {
            // Any name containing "Activities" goes to a folder with that literal name, whatever
            // the item.
            return productName.Contains("Activities") ? "Activities" : GetModuleFolderName(item, isPlugin);
        }

        private bool IsPlugin(RollOutKitItem item)
        {
            return item != null && item.ParentVersion != null;
        }

        private RollOutKitItem GetRelatedItem(string name)
        {
            // The file name must match exactly, including case.
            return DownloadItems.First(item => item.Product.Releases.Any(release => release.DownloadUris.Any(file => file.Name.Equals(name))));
        }
    }
}
