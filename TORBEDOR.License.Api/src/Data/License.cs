using System;

namespace TORBEDOR.License.Api.Data
{
    /// <summary>
    /// A licence of the signed-in user.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Gets or sets the id of the licence.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the licensed product.
        /// </summary>
        public Product Product { get; set; }

        /// <summary>
        /// Gets or sets the validity of the licence.
        /// </summary>
        public int Validity { get; set; }

        /// <summary>
        /// Gets or sets the number of activations made.
        /// </summary>
        public int TotalActivations { get; set; }

        /// <summary>
        /// Gets or sets the number of activations allowed.
        /// </summary>
        public int AllowedActivations { get; set; }

        /// <summary>
        /// Gets or sets when the licence expires (null: never).
        /// </summary>
        public DateTime? ExpiresAt { get; set; }
    }
}
