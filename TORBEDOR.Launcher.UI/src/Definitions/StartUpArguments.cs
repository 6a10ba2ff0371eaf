/*
 * Command-line switch strings; the two use different casing.
 */
namespace TORBEDOR.Launcher.UI.Definitions;

public class StartUpArguments
{
    public const string AutoStart = "-autostart";
    public const string UpdateInstalled = "-UpdateInstalled";
}
