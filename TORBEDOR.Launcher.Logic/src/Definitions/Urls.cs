namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// URL definitions
    /// </summary>
    public class Urls
    {
        /// <summary>
        /// Base URL of the download repo
        /// </summary>
        public const string RepoBaseUri = "https://downloads.example/";
        /// <summary>
        /// The path of the update directory
        /// </summary>
        public const string UpdateDirectory = RepoBaseUri + @"Public/Launcher/";
        /// <summary>
        /// The path of the Component product codes file.
        /// </summary>
        public const string ComponentProductCodes = RepoBaseUri + @"Public/Launcher/ProductCodes";
        /// <summary>
        /// x86 Visual C redist url
        /// </summary>
        public const string VcRedistX86 = RepoBaseUri + @"ExternalComponents/VC2010/vcredist_x86.exe";
        /// <summary>
        /// x64 Visual C redist url
        /// </summary>
        public const string VcRedistX64 = RepoBaseUri + @"ExternalComponents/VC2010/vcredist_x64.exe";
    }
}
