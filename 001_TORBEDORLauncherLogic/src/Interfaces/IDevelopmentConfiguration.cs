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
        /// False when the configuration file has no development section.
        /// </summary>
        bool SectionExists { get; }
    }
}
