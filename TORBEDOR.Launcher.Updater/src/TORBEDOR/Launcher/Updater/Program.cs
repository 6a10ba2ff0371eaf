/*
 * Installs a downloaded MSI update and then restarts the launcher, using two command-line
 * arguments: the MSI path and the install directory. Main checks both arguments and then polls the
 * running processes until the launcher exits or the wait runs out. It then runs msiexec silently,
 * waits for it, and starts the launcher executable with the update flag. Progress is reported
 * through LogMessage, which writes to the console and to the logger that Main sets up first, so
 * that setup must come before any other call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace TORBEDOR.Launcher.Updater
{
    public class Program
    {
        /// <summary>
        /// Process.ProcessName carries no extension, so the name used for the running-process check
        /// differs from the file name searched for on disk.
        /// </summary>
        private const string LauncherProcessName = "AM.Launcher";
        private const string LauncherExecutableName = "AM.Launcher.exe";
        /// <summary>
        /// With 10 checks 3000 ms apart, the updater waits at most about 30 seconds for the
        /// launcher to close.
        /// </summary>
        private const int MaxCloseChecks = 10;
        private const int CloseCheckInterval = 3000;
        public const string CommandExecutable = "cmd.exe";

        ///<param name="args">
        /// Program arguments.
        /// args[0] is the downloaded msi Path
        /// args[1] is the installation Path
        ///</param>
        public static void Main(string[] args)
        {
            // Must run before the first LogMessage call, since each message is also passed to
            // LogHelper.
            TORBEDOR.Logging.LogHelper.Initialize(new TORBEDOR.Logging.Serilog.LoggerWrapper());

            LogMessage("Start Update Installation");

            // Exactly two non-blank arguments are required; otherwise every argument is logged and
            // Main returns without installing anything.
            if (args.Length != 2 || string.IsNullOrWhiteSpace(args[0]) || string.IsNullOrWhiteSpace(args[1]))
            {
                foreach (var arg in args)
                {
                    LogMessage(arg + Environment.NewLine);
                }

                LogMessage("Invalid count of arguments");
                return;
            }

            // These checks run outside the try below, so their ArgumentException is logged and
            // then leaves Main instead of reaching the catch.
            var msiPath = ValidateMsiPath(args[0]);
            var installDir = ValidateInstallDir(args[1]);

            LogMessage("Checking if main app is closed");
            WaitUntilProcessIsClosed();

            try
            {
                LogMessage("Start Installation");
                InstallUpdate(msiPath, installDir);

                LogMessage("Start App");
                StartApp(installDir);
            }
            catch (Exception e)
            {
                LogMessage("Installation failed. Exception: " + e.Message);
            }
        }

        private static string ValidateInstallDir(string installDir)
        {
            if (Directory.Exists(installDir))
            {
                return installDir;
            }

            LogMessage($"Install directory {installDir} doesn't exist.");
            throw new ArgumentException($"Install directory {installDir} doesn't exist.");
        }

        private static string ValidateMsiPath(string msiPath)
        {
            // A double quote is refused because InstallUpdate wraps the path in quotes; otherwise
            // any one of the three conditions is enough, so a path ending in "msi" passes even
            // when no such file exists.
            if (msiPath.IndexOf('"') < 0 &&
                (msiPath.Contains(
                    "Launcher") ||
                msiPath.EndsWith("msi") ||
                File.Exists(msiPath)))
            {
                return msiPath;
            }

            LogMessage("Msi path is invalid.");
            throw new ArgumentException("Msi path is invalid.");
        }

        private static void WaitUntilProcessIsClosed()
        {
            for (var i = 0; i < MaxCloseChecks; i++)
            {
                // If the launcher is still running after the tenth check, the loop simply ends and
                // installation goes ahead anyway.
                if (IsProcessClosed(LauncherProcessName))
                {
                    LogMessage("main app is closed");
                    break;
                }

                LogMessage("main app is still open, please close it.");
                Thread.Sleep(CloseCheckInterval);
            }
        }

        private static bool IsProcessClosed(string appProcessName)
        {
            var openedProcesses = Process.GetProcesses();

            // string.Equals here is ordinal and case-sensitive, so a process whose name differs
            // only by case counts as closed.
            return !openedProcesses.Any(x =>
                string.Equals(x.ProcessName, appProcessName));
        }

        private static void InstallUpdate(string msiLocation, string installDir)
        {
            LogMessage($"Starting MSI Installer msiLocation: '{msiLocation}'");
            LogMessage($"Starting MSI Installer installDir: '{installDir}'");

            const string installerCommand = "msiexec.exe";

            var startInfo = new ProcessStartInfo(installerCommand)
            {
                Arguments = "/i \"" + msiLocation + "\" INSTALLDIR=\"" + installDir + "\" /qn",
                WindowStyle = ProcessWindowStyle.Hidden
            };
            
            LogMessage("Starting MSI Installer with Arguments: " + startInfo.Arguments);
            var updateInstaller = Process.Start(startInfo);
            // Process.Start can return null, leaving nothing to wait for; otherwise waiting keeps
            // StartApp from running before msiexec ends, and the exit code is not checked.
            updateInstaller?.WaitForExit();
        }

        private static void StartApp(string installDir)
        {
            const string startUpArgument = StartUpArguments.UpdateInstalled;

            var launcherExePath = Path.Combine(installDir, LauncherExecutableName);
            // A launcher directly in the install folder, or else one found in a subfolder, starts
            // with the update flag.
            if (File.Exists(launcherExePath))
            {
                StartLauncher(launcherExePath, startUpArgument);
                return;
            }

            // Only immediate subdirectories are searched, and the first one holding the executable
            // wins; if none does, nothing is started and nothing more is logged.
            var subDirectories = Directory.GetDirectories(installDir);
            LogMessage(string.Format("Found {0} Subdirectories.",  subDirectories.Length));
            
            foreach (var subDirectory in subDirectories)
            {
                launcherExePath = Path.Combine(subDirectory, LauncherExecutableName);
                if (File.Exists(launcherExePath))
                {
                    StartLauncher(launcherExePath, startUpArgument);
                    return;
                }
            }
        }

        private static void StartLauncher(string absolutePathExecutable, string startUpArgument)
        {
            LogMessage($"Application exe found. ({absolutePathExecutable})");
            // The launcher is started without waiting, so the updater finishes as soon as Main
            // returns.
            Process.Start(new ProcessStartInfo(absolutePathExecutable, startUpArgument));
        }

        private static void LogMessage(string message)
        {
            // Log messages are sent to two places:
            // - displayed in console window
            // - written to log file.
            Console.WriteLine(message);
            TORBEDOR.Logging.LogHelper.LogInformation(message);
        }
    }
}
