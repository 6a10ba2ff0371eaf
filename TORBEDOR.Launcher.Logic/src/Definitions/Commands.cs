namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// Exposes commands to use commandline.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// The silent installation command for commandline that installs quietly.
        /// </summary>
        public const string SilentInstallCommand = "cmd /c {0} /user:Administrator /q /norestart";
    }
}
