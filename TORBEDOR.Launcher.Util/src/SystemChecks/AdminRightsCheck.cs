using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util.SystemChecks
{
    /// <summary>
    /// Checks for administrator rights and restarts the launcher with them.
    /// </summary>
    public class AdminRightsCheck
    {
        /// <summary>
        /// Tells whether the process runs with administrator rights.
        /// </summary>
        public bool IsAdministrator()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Tells whether the folder lies under a Program Files folder.
        /// </summary>
        public bool InstallDirectoryIsProgramFiles(string installDirectory)
        {
            if (string.IsNullOrWhiteSpace(installDirectory))
            {
                return false;
            }

            var path = Path.GetFullPath(installDirectory);
            return IsUnder(path, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                   || IsUnder(path, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
        }

        /// <summary>
        /// Starts the launcher again with administrator rights and ends this process; when the
        /// user refuses the elevation, this process goes on.
        /// </summary>
        public void RestartLauncherAsAdmin()
        {
            var executable = Assembly.GetEntryAssembly()?.Location ?? Process.GetCurrentProcess().MainModule?.FileName;
            try
            {
                Process.Start(new ProcessStartInfo(executable)
                {
                    UseShellExecute = true,
                    Verb = "runas",
                    WorkingDirectory = Path.GetDirectoryName(executable)
                });
            }
            catch (Win32Exception exception)
            {
                LogHelper.LogWarning($"Restart with administrator rights failed: {exception.Message}");
                return;
            }

            Environment.Exit(0);
        }

        private static bool IsUnder(string path, string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return false;
            }

            var root = folder.TrimEnd(Path.DirectorySeparatorChar);
            return path.Equals(root, StringComparison.OrdinalIgnoreCase)
                   || path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
