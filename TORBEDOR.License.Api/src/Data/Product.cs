using System;
using System.Collections.ObjectModel;
using TORBEDOR.License.Api.Interfaces;

namespace TORBEDOR.License.Api.Data
{
    /// <summary>
    /// A licensed product with its releases and plug-ins.
    /// </summary>
    public class Product : IProductObject
    {
        /// <summary>
        /// Gets or sets the id of the product.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name shown to the user.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the description of the product.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the distribution package that a launcher module serves.
        /// </summary>
        public string DistributionPackage { get; set; }

        /// <summary>
        /// Gets or sets the releases of the product.
        /// </summary>
        public ObservableCollection<Release> Releases { get; set; } = new ObservableCollection<Release>();

        /// <summary>
        /// Gets or sets the plug-ins of the product.
        /// </summary>
        public ObservableCollection<Plugin> Plugins { get; set; } = new ObservableCollection<Plugin>();
    }
}
