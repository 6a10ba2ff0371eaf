/*
 * Drives roll-out kit creation in a fixed order that subclasses fill in. Initialize sets the
 * folders and the items. Create then copies each downloaded product folder into a temp folder
 * under the download folder, lets the subclass Prepare it and zips it into the download folder.
 * Cancel only sets a flag, which Create reads before preparing and after archiving: a kit
 * cancelled before preparing has its temp folder removed, and one cancelled later has its zip
 * deleted.
 */
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Util;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Util.Configuration;
using RollOutKit = TORBEDOR.Launcher.Util.Configuration.RollOutKit;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Launcher.Logic.Services
{
    public abstract class RollOutKitServiceBase : IRollOutKitService
    {
        #region Members
        /// <summary>
        /// The flag is never reset, so once Cancel is called every later Create on this instance
        /// returns false.
        /// </summary>
        private bool _cancelled;
        #endregion

        #region Private & Protected varables & properties
        protected string DownloadFolder { get; set; }
        protected string DownloadFolderTemp { get; set; }
        protected string InstallationFolderPath { get; set; }
        protected List<RollOutKitItem> DownloadItems { get; set; }
        protected List<RollOutKit.RollOutKitItemData> RollOutKitItemDataList { get; set; }
        protected EnvironmentData Environment { get; set; }
        #endregion

        #region Constructor

        protected RollOutKitServiceBase(string installationFolderPath)
        {
            InstallationFolderPath = installationFolderPath;
        }
        #endregion

        #region Implementations
        /// <summary>
        /// Must run before Create: every folder property and the item list used there and in
        /// subclasses is set here, and the item data list is replaced with an empty one.
        /// </summary>
        public void Initialize(string downloadFolder, List<RollOutKitItem> rollOutKitItems, EnvironmentData environment = null)
        {
            DownloadFolder = downloadFolder;
            DownloadFolderTemp = Path.Combine(DownloadFolder, Definitions.Directories.Names.Temp);
            Environment = environment;
            DownloadItems = rollOutKitItems;
            RollOutKitItemDataList = new List<RollOutKit.RollOutKitItemData>();
        }

        public async Task<bool> Create(ProgressStatus progressStatus = null)
        {
            // When the shared temp folder is missing, this returns without adding data, and Create
            // still goes on to prepare and archive the empty temp folder.
            await CopyDownloadDirectoryToRollOutKitTempDirectory(progressStatus);
            if (_cancelled)
            {
                Cleanup(DownloadFolderTemp);
                return false;
            }

            Prepare();
            var compression = new FileCompressionUtil();
            // When the file is deleted after cancellation, ".zip" is appended to the archive name
            // from the subclass.
            return await compression.CreatingArchive(DownloadFolderTemp, DownloadFolder, GetArchiveName())
                .ContinueWith(t =>
                {
                    // A kit cancelled while it was prepared or archived is incomplete: removed.
                    if (_cancelled)
                    {
                        // Cancellation is read only here and before preparing, so a Cancel during
                        // archiving still lets the archive be written and then deletes it.
                        File.Delete(Path.Combine(DownloadFolder, GetArchiveName() + ".zip"));
                    }
                    else if (t.Result)
                    {
                        // The temp tree is removed only on success; after a failed or cancelled
                        // archive it stays in place.
                        Cleanup(DownloadFolderTemp);
                        return true;
                    }

                    return false;
                });
        }

        public void Cancel()
        {
            _cancelled = true;
        }

        public void Cleanup(string targetPath)
        {
            try
            {
                // Errors while deleting are swallowed, so a locked file leaves the folder behind
                // without raising an exception.
                if (Directory.Exists(targetPath))
                {
                    Directory.Delete(targetPath, true);
                }
            }
            catch
            {
                // not critical
            }
        }
        #endregion

        #region Private & Protected methods

        protected abstract void Prepare();

        private async Task CopyDownloadDirectoryToRollOutKitTempDirectory(ProgressStatus progressStatus = null)
        {
            if (_cancelled)
            {
                return;
            }

            // Created before the source check, so the temp folder exists even when there is
            // nothing to copy.
            Directory.CreateDirectory(DownloadFolderTemp);
            if (!Directory.Exists(TempFiles.GetTempFolderPath()))
            {
                return;
            }

            // Product folders are expected two levels below the roll-out kit folder in the temp
            // location; each one yields one item data entry.
            var directories = Directory.GetDirectories(Path.Combine(TempFiles.GetTempFolderPath(), Definitions.Directories.Names.RollOutKit));
            foreach (var directory in directories)
            {
                var productSubDirectories = Directory.GetDirectories(directory);
                foreach (var productSubDirectory in productSubDirectories)
                {
                    // Reports the creating-kit status with a progress of 0 for each product
                    // folder.
                    progressStatus?.Invoke(Definitions.Status.CreatingKit, 0, true);

                    await MoveDownloadedFilesToRollOutKitTempAsync(productSubDirectory)
                        .ContinueWith(t1 =>
                        {
                            // Only the last segment of each returned path is kept; the
                            // continuation finishes before the await resumes, so entries are added
                            // in folder order.
                            RollOutKitItemDataList.Add(GetRollOutKitItemData(t1.Result.Select(Path.GetFileName).ToList(), productSubDirectory));
                        });
                }
            }
        }

        protected abstract Task<List<string>> MoveDownloadedFilesToRollOutKitTempAsync(string productSubDirectory);
        protected abstract RollOutKit.RollOutKitItemData GetRollOutKitItemData(List<string> filePaths, string productDirectoryPath);
        protected abstract string GetArchiveName();
        #endregion
    }
}
