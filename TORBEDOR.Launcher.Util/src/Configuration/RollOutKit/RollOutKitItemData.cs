using System;
using System.Collections.Generic;

namespace TORBEDOR.Launcher.Util.Configuration.RollOutKit
{
    /// <summary>
    /// One product of a roll-out kit: its packages and licence.
    /// </summary>
    public class RollOutKitItemData
    {
        /// <summary>
        /// File names of the product's packages in the kit.
        /// </summary>
        public List<string> MsiPaths { get; set; }

        /// <summary>
        /// Name of the product (its folder in the kit).
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Id of the launcher module of the product.
        /// </summary>
        public Guid ProductId { get; set; }

        /// <summary>
        /// Licence key to activate the product with.
        /// </summary>
        public string LicenseKey { get; set; }

        /// <summary>
        /// Id of the licence.
        /// </summary>
        public Guid LicenseId { get; set; }

        /// <summary>
        /// Whether the product needs a licence.
        /// </summary>
        public bool LicenseRequired { get; set; }

        /// <summary>
        /// Version of the release in the kit.
        /// </summary>
        public string ReleaseVersion { get; set; }
    }
}
