/*
 * Wraps the launcher module's install, update, uninstall and download calls so that each one
 * reports progress as a single 0–255 value published on the UI thread. Each public method first
 * stores the expected file count and the caller's message. It then passes the module a
 * ProgressStatus delegate bound to PublishProgress, so the module's callbacks flow through
 * CalculateProgress into an InstallProgressEvent. The file count, message and file index are
 * instance fields shared by all four operations. An operation started while another is still
 * reporting overwrites the count and message the first one uses.
 */
using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Enums;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Contract.Interfaces;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.UI.Enums;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.Utils.Enums;
using Caliburn.Micro;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;

namespace TORBEDOR.Launcher.UI.Base
{
    public class InstallationProgressHandler
    {
        private readonly ProgressSender _sender;
        private readonly ILauncherModule _launcherModule;
        private readonly IEventAggregator _eventAggregator;
        private readonly IProductObject _productObject;
        /// <summary>
        /// Number of files the current operation covers; CalculateProgress divides by it.
        /// </summary>
        private int _fileCount;
        /// <summary>
        /// Advanced by PublishProgress each time the module reports a finished file.
        /// </summary>
        private int _currentFileIndex;
        /// <summary>
        /// Text sent with every progress event; the message the module passes to the callback is
        /// not forwarded.
        /// </summary>
        private string _currentMessage;

        public InstallationProgressHandler(IEventAggregator eventAggregator,
            ILauncherModule launcherModule, IProductObject productObject, ProgressSender sender)
        {
            _eventAggregator = eventAggregator;
            _productObject = productObject;
            _launcherModule = launcherModule;
            _currentMessage = string.Empty;
            _currentFileIndex = 0;
            _sender = sender;
        }

        public Task<InstallationStatus> InstallProductAsync(List<FileInfo> files, string installationPath, string currentMessage, CancellationToken cancellationToken)
        {
            // Stored before the module call, so the first callback already divides by the right
            // count.
            _fileCount = files.Count;
            _currentMessage = currentMessage;
            return _launcherModule.InstallProductAsync(_productObject, files, installationPath,
                new ProgressStatus(PublishProgress), cancellationToken);
        }

        public Task<InstallationStatus> UninstallProductAsync(Version version, string currentMessage, CancellationToken cancellationToken, IModuleParameterProvider moduleParameterProvider)
        {
            // Uninstall counts as one unit, so progress is the callback value plus 255 for each
            // finished marker.
            _fileCount = 1;
            _currentMessage = currentMessage;
            return _launcherModule.UninstallProductAsync(
                _productObject, version,
                new ProgressStatus(PublishProgress),
                cancellationToken, moduleParameterProvider);
        }

        public Task<InstallationStatus> UpdateProductAsync(List<FileInfo> files, string installationPath, string currentMessage, CancellationToken cancellationToken)
        {
            _fileCount = files.Count;
            _currentMessage = currentMessage;
            return _launcherModule.UpdateProductAsync(
                _productObject, files, installationPath, new ProgressStatus(PublishProgress),
                cancellationToken);
        }

        public Task<List<FileInfo>> DownloadFilesAsync(Version version, string currentMessage,
            ProductDownloadFileTypeEnum productDownloadFileType, string downloadSubDirectory, CancellationToken cancellationToken)
        {
            // The extension filter is the enum value's name with a leading dot; GetFileCount
            // matches it against the release's download entries.
            _fileCount = GetFileCount(version, _productObject, $".{productDownloadFileType}");
            _currentMessage = currentMessage;
            return _launcherModule.DownloadFiles(_productObject, version, new ProgressStatus(PublishProgress),
                productDownloadFileType, downloadSubDirectory, cancellationToken);
        }

        private void PublishProgress(string message, byte progress, bool isBusy)
        {
            // "Valid" and "FileFinished" mark a completed file: the per-file value is dropped and
            // the index moves on, so the bar lands on the next file boundary.
            if (message.Equals("Valid") || message.Equals("FileFinished"))
            {
                progress = 0;
                _currentFileIndex++;
            }
            var finalProgress = CalculateProgress(progress, _fileCount, _currentFileIndex);
            // Nothing is published when no aggregator was given; isBusy becomes the event's
            // ProgressBarMode.
            _eventAggregator?.PublishOnUIThreadAsync(new InstallProgressEvent(_currentMessage, finalProgress,
                _productObject,
                OperationStatusEnum.Progress, isBusy, _sender));
        }

        /// <summary>
        /// Each file owns 255 / fileCount of the range, and the current file's 0–255 value is
        /// divided by fileCount. Example: with 3 files the step is 85; at file index 1 with
        /// progress 150 the result is 85 * 1 + 50 = 135. Zero files returns 0, avoiding a division
        /// by zero.
        /// </summary>
        private byte CalculateProgress(byte currentProgress, int fileCount, int fileIndex)
        {
            if (fileCount == 0) return 0;
            var fileProgressStep = (byte)(255 / fileCount);
            var fileProgress = (byte)(currentProgress / fileCount);
            return (byte)(fileProgressStep * fileIndex + fileProgress);
        }

        /// <summary>
        /// Uses the given version, or the highest version in Releases when it is null. It takes the
        /// first release of that version, limited to the Production channel unless beta updates are
        /// enabled. Returns 0 when no release matches, otherwise the number of download entries
        /// whose lower-cased name contains fileType.
        /// </summary>
        private int GetFileCount(Version? selectedReleaseVersion, IProductObject productObject, string fileType)
        {
            Version version;
            // Settings are read anew on each call, so a changed beta option applies to the next
            // count.
            var settingsConfiguration = new SettingsConfiguration();
            if (selectedReleaseVersion != null)
            {
                version = selectedReleaseVersion;
            }
            else
            {
                var orderedReleases = productObject.Releases.OrderByDescending(x => x.Version);
                version = orderedReleases.FirstOrDefault()?.Version;
            }

            var latestReleases = productObject.Releases.Where(x => x.Version.Equals(version));

            if (!settingsConfiguration.BetaUpdateEnabled)
            {
                latestReleases = latestReleases.Where(x => x.Channel == ReleaseStateEnum.Production);
            }

            var release = latestReleases.FirstOrDefault();
            if (release == null)
            {
                return 0;
            }

            return release.DownloadUris.Count(y => y.Name.ToLower().Contains(fileType));
        }
    }
}
