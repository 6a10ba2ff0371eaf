using System.Collections.Generic;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Launcher.Util.Configuration.RollOutKit
{
    /// <summary>
    /// The configuration of a roll-out kit for its installer: the products, the installation folder
    /// and the database environment.
    /// </summary>
    public class RollOutKitData
    {
        /// <summary>
        /// Creates the data for the products of a kit.
        /// </summary>
        public RollOutKitData(List<RollOutKitItemData> rollOutKitItems)
        {
            RollOutKitItems = rollOutKitItems;
        }

        private RollOutKitData()
        {
        }

        /// <summary>
        /// The products of the kit.
        /// </summary>
        public List<RollOutKitItemData> RollOutKitItems { get; set; }

        /// <summary>
        /// Database environment the products are configured for.
        /// </summary>
        public EnvironmentData Environment { get; set; }

        /// <summary>
        /// Folder the products are installed into.
        /// </summary>
        public string InstallationPath { get; set; }
    }
}
