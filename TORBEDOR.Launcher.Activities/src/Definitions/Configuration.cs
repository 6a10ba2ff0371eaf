/*
 * Configuration key names; ConnectionStringName picks the connection string the 1.37 configuration
 * sets for the workflow robot.
 */
namespace TORBEDOR.Launcher.Activities.Definitions
{
    internal class Configuration
    {
        internal const string ActivityFolderPathKey = "ActivityfolderPath";
        internal const string LibrariesFolderPathKey = "LibariesFolderPath";
        internal const string ConnectionStringName = "Am.ConnectionString";
    }
}
