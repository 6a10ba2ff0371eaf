/*
 * Holds the flag the updater passes to the launcher after installing.
 */
namespace TORBEDOR.Launcher.Updater
{
    public class StartUpArguments
    {
        public const string UpdateInstalled = "-UpdateInstalled";
    }
}
