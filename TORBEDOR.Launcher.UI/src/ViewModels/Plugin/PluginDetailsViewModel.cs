/*
 * Shows the details of one plugin in a dialog. The constructor copies the plugin's name,
 * description, developer, category and version into bindable properties. It looks up a matching
 * license to fill the status and expiry text. The Done command closes the open dialog.
 */
using System.Linq;
using System.Windows.Input;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.License.Api.Interfaces;
using MaterialDesignThemes.Wpf;
using TORBEDOR.Wpf.Common.UI.Commands;
using Version = System.Version;

namespace TORBEDOR.Launcher.UI.ViewModels.Plugin
{
    public class PluginDetailsViewModel : LauncherViewModelBase
    {
        private string _description;
        private string _developer;
        private string _category;
        private Version _version;
        private string _compatibility;
        private string _status;
        private string _validTo;
        private string _user;
        private string _pluginName;

        public PluginDetailsViewModel(ILauncherServiceLocator launcherServiceLocator, License.Api.Data.Plugin plugin) :
            base(launcherServiceLocator)
        {
            DoneCommand = new RelayCommand(Done);
            // The first license whose product display name equals the plugin name and that still
            // has activations left is used. For example, allowed 3 and total 2 matches, while
            // allowed 3 and total 3 does not. If no license qualifies, license is null.
            var license = launcherServiceLocator.GetService<ILicenseService>().GetLicenses()
                    .FirstOrDefault(x => x.Product.DisplayName == plugin.Name
                                         && x.AllowedActivations > x.TotalActivations);

            PluginName = plugin.Name;
            Description = plugin.Description;
            Developer = plugin.Developer;
            Category = plugin.Category;
            Version = plugin.PluginVersion;
            Status = license?.Validity == 0 ? "InValid" : "InValid";
            // A missing license and a license with no expiry both show "Never". Otherwise the
            // expiry value's own ToString text is shown.
            ValidTo = license == null || license.ExpiresAt == null ? "Never" : license.ExpiresAt.ToString();
        }

        public ICommand DoneCommand { get; set; }

        public string PluginName
        {
            get => _pluginName;
            set => Set(ref _pluginName, value);
        }

        public string Description
        {
            get => _description;
            set => Set(ref _description, value);
        }

        public string Developer
        {
            get => _developer;
            set => Set(ref _developer, value);
        }

        public string Category
        {
            get => _category;
            set => Set(ref _category, value);
        }

        public Version Version
        {
            get => _version;
            set => Set(ref _version, value);
        }

        public string Compatibility
        {
            get => _compatibility;
            set => Set(ref _compatibility, value);
        }

        public string Status
        {
            get => _status;
            set => Set(ref _status, value);
        }

        public string ValidTo
        {
            get => _validTo;
            set => Set(ref _validTo, value);
        }

        public string User
        {
            get => _user;
            set => Set(ref _user, value);
        }

        private void Done(object parameter)
        {
            // Runs the library's close-dialog routed command with no parameter and no explicit
            // target element.
            DialogHost.CloseDialogCommand.Execute(null, null);
        }
    }
}
