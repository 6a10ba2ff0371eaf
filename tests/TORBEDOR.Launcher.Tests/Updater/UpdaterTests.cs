/*
 * Runs the Updater as a separate mono process against a fresh temp folder and checks what it
 * installs, starts and logs. The constructor lays out a root holding an install folder and a
 * package written as key=value text lines, and Dispose deletes the whole root. RunUpdater points
 * TEMP, the installer's state folder and PATH at this root for the child process, waits for it to
 * exit and returns the log it wrote. Each test then checks the install record in the state folder,
 * a trace left by a script posing as the launcher, and the log lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace TORBEDOR.Launcher.Tests.Updater
{
    /// <summary>
    /// Runs the Updater's Program.Main as its own process (its log file comes from its own app
    /// settings), with the msiexec stand-in on PATH and a temp folder as TEMP and install state.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// The install record is looked up as a file named after this code in the state folder, so
        /// the package and the lookup must use the same value.
        /// </summary>
        private const string ProductCode = "{6F1A3C52-0B7D-4E2B-9C1E-2A4D5B6C7D8E}";
        private readonly string _root;
        private readonly string _stateDir;
        private readonly string _installDir;
        private readonly string _msiPath;

        public UpdaterTests()
        {
            // The "N" form has no braces or dashes; xunit builds a new instance for each test
            // case, so every case gets its own root.
            _root = Path.Combine(Path.GetTempPath(), "UpdaterTests-" + Guid.NewGuid().ToString("N"));
            _stateDir = Path.Combine(_root, "state");
            _installDir = Path.Combine(_root, "install");
            _msiPath = Path.Combine(_root, "Launcher.msi");
            // Only the install folder is created here; the state folder is not, which is why the
            // failing-argument test accepts a state folder that does not exist.
            Directory.CreateDirectory(_installDir);
            // The package holds its name, product code, upgrade code and version as plain text
            // lines.
            File.WriteAllLines(_msiPath, new[]
            {
                "ProductName=Launcher",
                "ProductCode=" + ProductCode,
                "UpgradeCode={0B6E2F7A-1C3D-4E5F-8A9B-0C1D2E3F4A5B}",
                "ProductVersion=1.42.9"
            });
        }

        public void Dispose()
        {
            // The recursive delete also removes the state records, the log and the launcher
            // scripts.
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// An empty folder name puts the launcher in the install folder itself, while "Launcher"
        /// puts it one level below, so the Updater must find it in both places.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("Launcher")]
        public void ValidArguments_InstallTheMsi_StartTheLauncherWithTheUpdateFlag(string launcherFolder)
        {
            var launcherDir = Path.Combine(_installDir, launcherFolder);
            Directory.CreateDirectory(launcherDir);
            var trace = Path.Combine(launcherDir, "started.txt");
            var launcher = Path.Combine(launcherDir, "AM.Launcher.exe");
            // A shell script saved under the .exe name writes "started" and its arguments to
            // started.txt beside itself, which is how the test sees the launcher start and with
            // which flags.
            File.WriteAllText(launcher, "#!/bin/sh\necho \"started $@\" > \"$(dirname \"$0\")/started.txt\"\n");
            Process.Start("chmod", "+x \"" + launcher + "\"")?.WaitForExit();

            var log = RunUpdater(_msiPath, _installDir);

            var record = File.ReadAllText(Path.Combine(_stateDir, ProductCode + ".txt"));
            Assert.Contains("InstallLocation=" + _installDir, record);
            // The launcher may still be running after the Updater exits, so the trace is polled:
            // up to 50 tries 100 ms apart, about 5 seconds, before ReadAllText throws on a missing
            // file.
            for (var i = 0; i < 50 && !File.Exists(trace); i++)
            {
                Thread.Sleep(100);
            }

            // Trim drops the newline that echo adds, so the launcher got exactly one argument.
            Assert.Equal("started -UpdateInstalled", File.ReadAllText(trace).Trim());
            Assert.Contains("main app is closed", log);
            Assert.Contains($"Starting MSI Installer with Arguments: /i \"{_msiPath}\" INSTALLDIR=\"{_installDir}\" /qn", log);
            Assert.Contains("Start App", log);
            Assert.Contains($"Application exe found. ({launcher})", log);
        }

        /// <summary>
        /// Each case pairs a log fragment with arguments whose placeholders become this instance's
        /// paths: a blank second argument, an install folder that doesn't exist, and a package path
        /// containing a double quote.
        /// </summary>
        [Theory]
        [InlineData("Invalid count of arguments", new[] { "{msi}", " " })]
        [InlineData("doesn't exist.", new[] { "{msi}", "{missing}" })]
        [InlineData("Msi path is invalid.", new[] { "{root}/Launcher\".msi", "{dir}" })]
        public void WrongArguments_AreLogged_NothingIsInstalled(string reason, string[] args)
        {
            var log = RunUpdater(args.Select(x => x
                .Replace("{msi}", _msiPath)
                .Replace("{dir}", _installDir)
                .Replace("{missing}", Path.Combine(_root, "missing"))
                .Replace("{root}", _root)).ToArray());

            // The start line is logged before the arguments are checked, and the installation step
            // must never be reached.
            Assert.Contains("Start Update Installation", log);
            Assert.Contains(reason, log);
            Assert.DoesNotContain("Start Installation", log);
            // Passes when the state folder was never created or is still empty, meaning no install
            // record was written.
            Assert.False(Directory.Exists(_stateDir) && Directory.EnumerateFileSystemEntries(_stateDir).Any());
        }

        /// <summary>
        /// Starts the Updater under mono and returns its log file's text.
        /// </summary>
        private string RunUpdater(params string[] args)
        {
            // CodeBase, not Location: the test runner shadow-copies assemblies without their config.
            var updater = new Uri(typeof(TORBEDOR.Launcher.Updater.Program).Assembly.CodeBase).LocalPath;
            // Each argument is wrapped in double quotes, with inner quotes escaped as \", so paths
            // holding spaces or quotes arrive as single arguments; the quote in the third
            // wrong-argument case reaches the Updater intact.
            var startInfo = new ProcessStartInfo("mono")
            {
                Arguments = "\"" + updater + "\" " + string.Join(" ", args.Select(x => "\"" + x.Replace("\"", "\\\"") + "\"")),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["TEMP"] = _root;
            // The installer keeps its per-product records in the folder this variable names.
            startInfo.EnvironmentVariables["MSI_STUB_STATE_DIR"] = _stateDir;
            // Prepending the test folder makes the msiexec found there win over any other msiexec
            // on PATH.
            startInfo.EnvironmentVariables["PATH"] = MsiexecFolder() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            var logFile = Path.Combine(_root, "AM.Launcher.Updater.log");
            using (var process = Process.Start(startInfo))
            {
                // Standard error is read asynchronously while standard output is read to the end,
                // so neither pipe can fill and stall the child, as reading them one after the
                // other could.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                // The 60-second limit keeps a hung Updater from blocking the run; the failure
                // message carries its output.
                Assert.True(process.WaitForExit(60000), output);
                Assert.True(File.Exists(logFile), output + error.Result);
            }

            return File.ReadAllText(logFile);
        }

        /// <summary>
        /// The msiexec.exe stand-in (stubs/msi) lands beside the tests through TORBEDOR.Launcher.Util's import of it.
        /// </summary>
        private static string MsiexecFolder()
        {
            // CodeBase points at the build folder rather than a shadow copy, and that is the
            // folder put first on PATH.
            return Path.GetDirectoryName(new Uri(typeof(UpdaterTests).Assembly.CodeBase).LocalPath);
        }
    }
}
