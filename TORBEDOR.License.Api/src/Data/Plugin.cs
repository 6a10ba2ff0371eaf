using System;
using System.Collections.ObjectModel;
using TORBEDOR.License.Api.Interfaces;

namespace TORBEDOR.License.Api.Data
{
    /// <summary>
    /// A plug-in of a product, or an installed component shown as one.
    /// </summary>
    public class Plugin : IProductObject
    {
        /// <summary>
        /// Gets or sets the id of the plug-in.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the plug-in.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name shown to the user.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the description of the plug-in.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the releases of the plug-in.
        /// </summary>
        public ObservableCollection<Release> Releases { get; set; } = new ObservableCollection<Release>();

        /// <summary>
        /// Gets or sets the version of the plug-in.
        /// </summary>
        public Version PluginVersion { get; set; }

        /// <summary>
        /// Gets or sets the developer of the plug-in.
        /// </summary>
        public string Developer { get; set; }

        /// <summary>
        /// Gets or sets the category of the plug-in.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the position of the plug-in in lists.
        /// </summary>
        public int Sorting { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is an installed component rather than a plug-in.
        /// </summary>
        public bool IsComponent { get; set; }

        /// <summary>
        /// Gets or sets the installation folder of a component.
        /// </summary>
        public string InstallLocation { get; set; }
    }
}
