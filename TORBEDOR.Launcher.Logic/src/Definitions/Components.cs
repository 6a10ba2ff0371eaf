namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Known rpa componenet production codes and their constants.
    /// </summary>
    public class Components
    {
        /// <summary>
        /// Production codes for the product components
        /// </summary>
        /// <seealso cref="Launcher" />
        public class ProductCodes
        {
            /// <summary>
            /// The production code of the mechanically created activities msi.
            /// </summary>
            public const string Activities = "2d5b0eed-a36c-43b9-8ce7-d180358168d4";
        }
    }
}
