using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TORBEDOR.Logging;

namespace TORBEDOR.Launcher.Util
{
    /// <summary>
    /// Starts, finds and stops processes by their executable file name.
    /// </summary>
    public class ProcessUtil
    {
        /// <summary>
        /// Starts the executable found in the folder or one of its subfolders (where the product installs it).
        /// </summary>
        /// <returns>The started process, or null when the file does not exist.</returns>
        public Process StartProcessIfFileExists(string directory, string executableFileName)
        {
            var path = Directory.Exists(directory)
                ? Directory.EnumerateFiles(directory, executableFileName ?? string.Empty, SearchOption.AllDirectories).FirstOrDefault()
                : null;
            if (path == null)
            {
                LogHelper.LogError($"Executable {executableFileName} not found in {directory}.");
                return null;
            }

            return Process.Start(new ProcessStartInfo(path) { WorkingDirectory = Path.GetDirectoryName(path) });
        }

        /// <summary>
        /// Tells whether a process of the executable (e.g. "App.exe") is running.
        /// </summary>
        public bool IsProcessRunning(string executableFileName)
        {
            return GetProcesses(executableFileName).Length > 0;
        }

        /// <summary>
        /// Stops all processes of the executable and waits until they have exited.
        /// </summary>
        public void StopProcess(string executableFileName)
        {
            foreach (var process in GetProcesses(executableFileName))
            {
                try
                {
                    process.Kill();
                    process.WaitForExit();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError($"Stopping {executableFileName} failed: {exception.Message}");
                }
            }
        }

        private static Process[] GetProcesses(string executableFileName)
        {
            var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(executableFileName));
            if (Type.GetType("Mono.Runtime") == null)
            {
                return processes;
            }

            // Under Mono a managed program runs as "mono": its file is an argument of the command line.
            return processes.Concat(Process.GetProcesses().Where(x => IsHostedBy(x, executableFileName))).ToArray();
        }

        private static bool IsHostedBy(Process process, string executableFileName)
        {
            try
            {
                return File.ReadAllText($"/proc/{process.Id}/cmdline").Split('\0').Skip(1)
                    .Any(x => string.Equals(Path.GetFileName(x), executableFileName, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
