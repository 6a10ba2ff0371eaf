namespace TORBEDOR.Launcher.Logic.Interfaces
{
    /// <summary>
    /// Developer-only switches for update and product channels.
    /// </summary>
    public interface IDevelopmentConfiguration
    {
        bool UseDevChannelForProducts { get; set; }
        bool UseTestRepoForMainUpdates { get; set; }
        string TestRepoForMainUpdatesUrl { get; set; }
        /// <summary>
        /// URL of the component product codes file; empty for the fixed URL.
        /// </summary>
        string ComponentProductCodesUrl { get; set; }
        /// <summary>
        /// URL of the x64 VC++ redistributable; empty for the fixed URL.
        /// </summary>
        string VcRedistX64Url { get; set; }
        /// <summary>
        /// URL of the x86 VC++ redistributable; empty for the fixed URL.
        /// </summary>
        string VcRedistX86Url { get; set; }
        /// <summary>
        /// False when the configuration file has no development section.
        /// </summary>
        bool SectionExists { get; }
    }
}
