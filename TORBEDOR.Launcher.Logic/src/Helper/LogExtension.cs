using System.IO;
using System.Runtime.CompilerServices;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Logging;
using AM.Native.Helpers;

namespace TORBEDOR.Launcher.Logic.Helper
{
    /// <summary>
    /// Helper class to Edit and extend Logging
    /// </summary>
    public static class LogExtension
    {
        /// <summary>
        /// Edit the log directory
        /// </summary>
        /// <param name="path"></param>
        public static void EditLogDirectory(string path)
        {
            // Creates the folder only for a non-blank path that does not exist yet.
            if (!(Directory.Exists(path)) && !string.IsNullOrWhiteSpace(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            // Runs even when the path is blank.
            SystemInformationHelper.Instance.WriteToLog(TORBEDOR.Logging.Logging.LogLevel.Warn, true);
        }

        /// <summary>
        /// Extended Logging with File path, Member and Line in file
        /// </summary>
        /// <param name="message"></param>
        /// <param name="file"></param>
        /// <param name="member"></param>
        /// <param name="line"></param>
        public static void ExtendedLogging(this string message, [CallerFilePath] string file = "", [CallerMemberName] string member = "",
                                                         [CallerLineNumber] int line = 0)
        {
            // Reads the settings on every call, so turning logging on or off applies at once.
            // Caller file, member and line are filled in by the compiler.
            var settings = new SettingsConfiguration();
            if (!settings.LoggingEnabled)
            {
                return;
            }
            LogHelper.LogInformation(message, file, member, line);
        }
    }
}
