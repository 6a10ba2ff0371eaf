/*
 * Represents one checkable plugin of a product in the selection list. It holds the plugin, its
 * name, a shortened description for display and the full description as the tooltip, and
 * IsSelected keeps the user's choice.
 */
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.License.Api.Data;

namespace TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard
{
    public class SelectablePluginViewModel : LauncherViewModelBase
    {
        private bool _isSelected;
        private string _name;
        private string _description;
        private string _toolTip;

        public SelectablePluginViewModel(ILauncherServiceLocator launcherServiceLocator, License.Api.Data.Plugin plugin) : base(launcherServiceLocator)
        {
            Plugin = plugin;
            Name = Plugin.Name;
            // The description is shortened using the limit 45, while the tooltip below keeps the
            // whole text.
            Description = Plugin.Description.CutStringAndAddPlaceholder(45);
            ToolTip = Plugin.Description;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => Set(ref _description, value);
        }

        public string ToolTip
        {
            get => _toolTip;
            set => Set(ref _toolTip, value);
        }

        public License.Api.Data.Plugin Plugin { get; set; }


    }
}
