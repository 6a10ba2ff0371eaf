/*
 * Gives product list entries in the launcher UI their shared base. The constructor copies a
 * product's installation status and launcher module into observable properties, deriving an
 * upper-case title, the description and the logo bitmap. The properties raise change notifications
 * through Caliburn.Micro's Set, so bound views update when derived classes assign them.
 * GetReleaseChannel looks up a release by version in the product's release list. Dispose releases
 * the logo bitmap before the base cleanup runs.
 */
using System;
using TORBEDOR.Launcher.Contract.Data;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using Caliburn.Micro;
using System.Drawing;
using TORBEDOR.License.Api.Data;
using System.Linq;
using TORBEDOR.Launcher.Contract.Interfaces;

namespace TORBEDOR.Launcher.UI.ViewModels.Base
{
    /// <summary>
    /// Derived classes pass the status and module in, then set IsEnabled and UpdateAvailable
    /// themselves; nothing in this class assigns those two.
    /// </summary>
    public abstract class ProductItemViewModel : LauncherViewModelBase
    {
        //---------------------------------------------------------------------
        // Private Fields
        //---------------------------------------------------------------------
        private string _productTitle;
        private string _productDescription;
        private bool _isEnabled;
        private bool _updateAvailable;
        private Bitmap _productLogo;
        /// <summary>
        /// Kept so derived classes can query the module after construction, for example for its
        /// upgrade code.
        /// </summary>
        protected ILauncherModule LauncherModule { get; set; }

        //---------------------------------------------------------------------
        // Constructors
        //---------------------------------------------------------------------

        protected ProductItemViewModel(ILauncherServiceLocator launcherServiceLocator, InstallationStatus installationStatus, ILauncherModule launcherModule) : base(launcherServiceLocator)
        {
            // installationStatus, its Product and launcherModule are dereferenced without checks,
            // so none of them may be null.
            InstallationStatus = installationStatus;
            LauncherModule = launcherModule;
            // Title drops the "TORBEDOR " prefix from the display name and is shown upper case.
            ProductTitle = InstallationStatus.Product.DisplayName.Replace("TORBEDOR ", string.Empty).ToUpper();
            ProductDescription = InstallationStatus.Product.Description;
            ProductSource = launcherModule.ProductImage;
        }

        //---------------------------------------------------------------------
        // Public Methods
        //---------------------------------------------------------------------

        public string GetReleaseChannel(Version itemVersion)
        {
            // Every link in the chain is null-checked, and versions are matched with Version
            // equality, so 2.1 and 2.1.0 do not match because their Build components differ (-1
            // against 0).
            var release = InstallationStatus?.Product?.Releases?.FirstOrDefault(x => x.Version == itemVersion);
            // Returns the channel's string form, or an empty string when no release has that
            // version.
            return release?.Channel.ToString() ?? string.Empty;
        }

        //---------------------------------------------------------------------
        // Public Properties
        //---------------------------------------------------------------------

        public InstallationStatus InstallationStatus { get; set; }

        /// <summary>
        /// A plain auto-property with no change notification, unlike the properties below.
        /// </summary>
        public bool IsProcessing { get; set; }

        public string ProductTitle
        {
            get
            {
                return _productTitle;
            }
            set
            {
                // Set stores the value and notifies the view only when it differs from the current
                // one.
                Set(ref _productTitle, value);
            }
        }

        public string ProductDescription
        {
            get
            {
                return _productDescription;
            }
            set
            {
                Set(ref _productDescription, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                Set(ref _isEnabled, value);
            }
        }

        public bool UpdateAvailable
        {
            get
            {
                return _updateAvailable;
            }
            set
            {
                Set(ref _updateAvailable, value);
            }
        }

        /// <summary>
        /// Exposes the logo under a different name from its backing field _productLogo.
        /// </summary>
        public Bitmap ProductSource
        {
            get
            {
                return _productLogo;
            }
            set
            {
                Set(ref _productLogo, value);
            }
        }

        //---------------------------------------------------------------------
        // Public Methods
        //---------------------------------------------------------------------

        public virtual void ClickedProductListItemTitle()
        {

        }

        public override void Dispose()
        {
            ProductSource?.Dispose();
            this._productLogo?.Dispose();
            base.Dispose();
        }
    }
}
