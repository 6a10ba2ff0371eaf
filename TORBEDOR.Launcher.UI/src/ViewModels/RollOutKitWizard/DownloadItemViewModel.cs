/*
 * Drives one entry of a rollout-kit download list, built either from a rollout kit item or from a
 * plugin of that item's module. Setup subscribes the instance to the event aggregator and creates
 * a cancellation source that DownloadItem and CancelDownload share. DownloadItem starts the
 * transfer through an InstallationProgressHandler tagged with the rollout-kit sender. The
 * handler's progress events come back through HandleAsync, which keeps only those for this item's
 * product and that sender, and copies their message and value into the bound progress properties.
 */
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Logic.Base.Data;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.Enums;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.License.Api.Cryptlex.Data;
using TORBEDOR.Launcher.Util.Extensions;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard
{
    public class DownloadItemViewModel : LauncherViewModelBase, IHandle<Event>
    {
        #region Fields

        private string _productTitle;
        private Guid _productId;
        private byte _progressValue;
        private bool _isIndeterminate;
        private string _progressMessage;
        private string _productVersion;
        private Bitmap _productLogo;
        /// <summary>
        /// Created once during setup and never replaced, so after CancelDownload any later
        /// DownloadItem call on this instance gets an already cancelled token.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        #endregion

        #region Ctor

        /// <summary>
        /// ProductId comes from the launcher module while LicenseId comes from the product.
        /// Progress matching in HandleAsync uses RollOutKitItem.Product.Id, not ProductId.
        /// </summary>
        public DownloadItemViewModel(ILauncherServiceLocator launcherServiceLocator,
            RollOutKitItem rollOutKitItem) : base(launcherServiceLocator)
        {
            // Runs first so the subscription and the "Waiting"/0 progress state exist before any
            // item data is copied in.
            InitializeDownloadItemViewModel();
            RollOutKitItem = rollOutKitItem;
            ProductTitle = rollOutKitItem.Product.Name.RemoveCompanyInitials().ToUpper();
            ProductId = rollOutKitItem.LauncherModule.Id;
            ProductVersion = rollOutKitItem.ReleaseVersion?.ToString();
            ProductSource = rollOutKitItem.LauncherModule.ProductImage;
            LicenseId = rollOutKitItem.Product.Id;
        }

        /// <summary>
        /// Plugin entry: the caller's item supplies only the module and its image. A fresh
        /// RollOutKitItem is built so that downloads and progress filtering key on the plugin
        /// rather than the parent product.
        /// </summary>
        public DownloadItemViewModel(ILauncherServiceLocator launcherServiceLocator,
            License.Api.Data.Plugin plugin, RollOutKitItem rollOutKitItem) : base(launcherServiceLocator)
        {
            InitializeDownloadItemViewModel();
            ProductTitle = plugin.Name.RemoveCompanyInitials().ToUpper();
            ProductId = plugin.Id;
            ProductVersion = plugin.PluginVersion?.ToString();
            ProductSource = rollOutKitItem.LauncherModule.ProductImage;
            // Picks the first license whose product display name equals the plugin name by
            // case-sensitive ordinal comparison. With no match LicenseId stays Guid.Empty; a match
            // whose Id is not in Guid format makes the Guid constructor throw.
            var license = LauncherServiceLocator.GetService<ILicenseService>().GetLicenses()
                .FirstOrDefault(x => x.Product.DisplayName.Equals(plugin.Name));
            if (license != null)
            {
                LicenseId = new Guid(license.Id);
            }
            // Must follow the license lookup because it copies LicenseId. ParentVersion keeps the
            // parent's release version while ReleaseVersion becomes the plugin's version.
            RollOutKitItem = new RollOutKitItem
            {
                LauncherModule = rollOutKitItem.LauncherModule,
                LicenseId = LicenseId,
                Product = plugin,
                ParentVersion = rollOutKitItem.ReleaseVersion,
                ReleaseVersion = plugin.PluginVersion
            };
        }

        private void InitializeDownloadItemViewModel()
        {
            EventAggregator.Subscribe(this);
            ProgressMessage = "Waiting";
            ProgressValue = 0;
            IsIndeterminate = false;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        #endregion

        #region Properties

        public RollOutKitItem RollOutKitItem { get; set; }

        public IProductObject ParentProduct { get; set; }

        public string ProductTitle
        {
            get => _productTitle;
            set => Set(ref _productTitle, value);
        }

        public Guid ProductId
        {
            get => _productId;
            set => Set(ref _productId, value);
        }

        public byte ProgressValue
        {
            get => _progressValue;
            set => Set(ref _progressValue, value);
        }

        public bool IsIndeterminate
        {
            get => _isIndeterminate;
            set => Set(ref _isIndeterminate, value);
        }

        public string ProgressMessage
        {
            get => _progressMessage;
            set => Set(ref _progressMessage, value);
        }

        public string ProductVersion
        {
            get => _productVersion;
            set => Set(ref _productVersion, value);
        }

        public Bitmap ProductSource
        {
            get => _productLogo;
            set => Set(ref _productLogo, value);
        }

        /// <summary>
        /// Reads and writes the key stored on RollOutKitItem, so the key travels with the item
        /// passed on to the download.
        /// </summary>
        public string LicenseKey
        {
            get => RollOutKitItem.LicenseKey;
            set => RollOutKitItem.LicenseKey = value;
        }

        public Guid LicenseId { get; set; }

        #endregion
        
        #region Methods

        /// <summary>
        /// A new handler is built on every call, passing the module, product and release version of
        /// RollOutKitItem. The returned task yields the downloaded files and observes the shared
        /// cancellation token.
        /// </summary>
        public Task<List<System.IO.FileInfo>> DownloadItem(ProductDownloadFileTypeEnum productDownloadFileType)
        {
            var installationProgressHandler =
                new InstallationProgressHandler(EventAggregator, RollOutKitItem.LauncherModule, RollOutKitItem.Product, ProgressSender.RolloutKitCreation);
            return installationProgressHandler.DownloadFilesAsync(RollOutKitItem.ReleaseVersion, "Download", productDownloadFileType, "RollOutKit", _cancellationTokenSource.Token);
        }

        public void CancelDownload()
        {
            _cancellationTokenSource.Cancel();
        }
        

        #endregion


        /// <summary>
        /// Progress for every download is published on the shared aggregator, so each entry
        /// receives every event and must filter them itself.
        /// </summary>
        public Task HandleAsync(Event message, CancellationToken cancellationToken)
        {
            // Any message that is not an InstallProgressEvent is ignored.
            if (!(message is InstallProgressEvent installProgress)) return Task.CompletedTask;
            
            // Both checks are needed: the product id picks this entry, and the sender check drops
            // progress for the same product coming from ordinary installs.
            if (installProgress.Product.Id.Equals(RollOutKitItem.Product.Id)
                && installProgress.Sender == ProgressSender.RolloutKitCreation)
            {
                ShowProgress(installProgress.Message, installProgress.Progress);
            }
            return Task.CompletedTask;
        }

        private void ShowProgress(string message, byte progress)
        {
            ProgressMessage = message;
            ProgressValue = progress;
        }
    }
}
