namespace TORBEDOR.License.Api.Cryptlex.Data
{
    /// <summary>
    /// A key and value pair that is attached to a product.
    /// </summary>
    public class MetaData
    {
        /// <summary>
        /// "true" if metadata is visible to clients
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Meta data key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Meta data value
        /// </summary>
        public string Value { get; set; }
    }
}
