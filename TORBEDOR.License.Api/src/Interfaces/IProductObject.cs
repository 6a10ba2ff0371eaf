using System;
using System.Collections.ObjectModel;
using TORBEDOR.License.Api.Data;

namespace TORBEDOR.License.Api.Interfaces
{
    /// <summary>
    /// A licensed item that can be downloaded and installed: a product or a plug-in.
    /// </summary>
    public interface IProductObject
    {
        /// <summary>
        /// Gets the id of the product.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the name shown to the user.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the description of the product.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the releases of the product.
        /// </summary>
        ObservableCollection<Release> Releases { get; }
    }
}
