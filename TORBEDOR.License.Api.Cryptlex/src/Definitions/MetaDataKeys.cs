namespace TORBEDOR.License.Api.Cryptlex.Definitions
{
    /// <summary>
    /// Keys of the product meta data that carry what the launcher needs beyond the product itself.
    /// A product whose ParentProduct holds the id of another product is a plug-in of that product.
    /// </summary>
    internal static class MetaDataKeys
    {
        public const string DistributionPackage = "DistributionPackage";
        public const string ParentProduct = "ParentProduct";
        public const string Developer = "Developer";
        public const string Category = "Category";
        public const string Sorting = "Sorting";
        public const string HelpUri = "HelpUri";
    }
}
