using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.License.Api.Data;
using TORBEDOR.License.Api.Interfaces;
using NotifyPropertyChangedBase;

namespace TORBEDOR.Launcher.Contract.Data
{
    /// <summary>
    /// The <see cref="InstallationStatus"/> class.
    /// </summary>
    public class InstallationStatus
    : NotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Gets or sets the installed version.
        /// </summary>
        /// <value>
        /// The installed version.
        /// </value>
        public Release InstalledVersion
        {
            // Null until set, because the constructor registers no default release.
            get => (Release)GetValue(nameof(InstalledVersion));
            set => SetValue(value, nameof(InstalledVersion));
        } // property InstalledVersion

        /// <summary>
        /// Gets or sets the product.
        /// </summary>
        /// <value>
        /// The product.
        /// </value>
        public IProductObject Product
        {
            // Null until set; callers must check before reading product details.
            get => (IProductObject)GetValue(nameof(Product));
            set => SetValue(value, nameof(Product));
        } // property Product

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public InstallationStatusEnum Status
        {
            // Unknown is the default, so a status object that was never filled in cannot be
            // mistaken for an installed product.
            get => (InstallationStatusEnum)GetValue(nameof(Status));
            set => SetValue(value, nameof(Status));
        } // property Status

        #endregion Properties

        #region Construction

        /// <summary> Default constructor. </summary>
        public InstallationStatus()
        {
            // Release and IProductObject are registered with a null default, so a fresh status
            // carries no version or product.
            RegisterProperty(
                nameof(InstalledVersion),
                typeof(Release), null);
            RegisterProperty(
                nameof(Product),
                typeof(IProductObject), null);
            // The default must be an InstallationStatusEnum value, because the getter unboxes
            // straight to that enum type.
            RegisterProperty(
                nameof(Status),
                typeof(InstallationStatusEnum),
                InstallationStatusEnum.Unknown);
        }

        // ctor
        #endregion Construction
    } // class InstallationStatus
} // namespace TORBEDOR.Launcher.Contract.Data
