/*
 * Exercises UpdateService, UpdateDataService and VisualCPlusPlusRedistributablePackageService
 * against an update repository served over HTTP by a LicenseServerHost started on a workspace
 * folder. Repository writes LatestVersion.xml, an update package and two redistributable files
 * before it starts the server. UseRepository then points the launcher's Development section at
 * that server, so the services fetch their version data from it. The update test installs a
 * launcher package, downloads the newer one and starts a compiled program that calls
 * RestartAndInstall, then checks the arguments the updater receives. The registry test writes and
 * removes its own uninstall entries under the current user.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using LicenseServer;
using Microsoft.CSharp;
using Microsoft.Win32;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Util;
using Xunit;
using LauncherDefinition = TORBEDOR.Launcher.Logic.Definitions.Launcher;

namespace TORBEDOR.Launcher.Tests.PluginsKitsUpdate
{
    /// <summary>
    /// The launcher's self-update and the VC++ redistributable, as TORBEDOR.Launcher.UI's LoginViewModel, UpdaterDialogViewModel and
    /// ProductInteractionViewModel run them, with the update repository (LatestVersion.xml, the update package, the
    /// redistributables) served by the LicenseServer stand-in and named in the Development section.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class LauncherUpdateTests
    {
        /// <summary>
        /// The package name that LatestVersion.xml lists as the latest update file; the same file
        /// is written into the repository, and the download is compared with it.
        /// </summary>
        private const string UpdateFileName = "AM.Launcher_99.0.0.0.msi";

        [Fact]
        public async Task NewerVersion_IsReportedDownloadedAndHandedToTheUpdater()
        {
            using (var appData = new AppDataScope())
            using (var workspace = new Workspace())
            using (var server = Repository(workspace, "99.0.0.0"))
            {
                // The Development section is set before any update service is created, so the
                // services see the test repository address.
                UseRepository(appData, server.BaseUrl);
                var installDir = workspace.Combine("Programs", "Launcher");
                // An installed launcher package at 1.0.0 under the launcher's upgrade code gives
                // the update something to replace, and its folder is the install directory the
                // updater must receive.
                new MsiUtil(workspace.WritePackage("launcher.msi", "Launcher", "1.0.0", LauncherDefinition.UpgradeCode), true, null).InstallMsi(installDir);
                var arguments = workspace.Combine("updater-arguments.txt");
                try
                {
                    var updateService = new UpdateService(new UpdateDataService());
                    Assert.True(updateService.IsUpdateAvailable(null));
                    var progress = new List<byte>();
                    // The callback records every progress value; the last one must be 100 once the
                    // download completes.
                    var file = await updateService.DownloadUpdate((message, value, busy) => progress.Add(value));
                    // DownloadUpdate leaves the static IsUpdating flag set, which is why the
                    // finally block clears it for later tests.
                    Assert.True(UpdateService.IsUpdating);
                    Assert.Equal(File.ReadAllText(workspace.Combine("repo", "Launcher", UpdateFileName)), File.ReadAllText(file.FullName));
                    Assert.Equal(100, progress.Last());

                    RestartAndInstallFromLauncherProgram(workspace.Combine("Launcher"), arguments);
                    // RestartAndInstall runs in another process and the script writes its file
                    // later, so this polls up to 100 times, 100 ms apart, about 10 seconds in all.
                    for (var i = 0; i < 100 && !File.Exists(arguments); i++)
                    {
                        Thread.Sleep(100);
                    }

                    // The updater must get the downloaded package first and the existing install
                    // folder second, one per line as the script prints them.
                    Assert.Equal(new[] { file.FullName, installDir }, File.ReadAllLines(arguments));
                }
                finally
                {
                    UpdateService.IsUpdating = false;
                    // Removes the Updater folder under the launcher's temp folder so later tests
                    // start without it.
                    TempFiles.DeleteTempDirectory(Path.Combine(TempFiles.GetTempFolderPath(), "Updater"), true);
                }
            }
        }

        [Fact]
        public void SameVersion_NoUpdateIsReported()
        {
            using (var appData = new AppDataScope())
            using (var workspace = new Workspace())
            using (var server = Repository(workspace, FileVersionInfo.GetVersionInfo(typeof(UpdateService).Assembly.Location).FileVersion))
            {
                UseRepository(appData, server.BaseUrl);

                var updateDataService = new UpdateDataService();
                // IsInitialized shows the version data was read, so the false below comes from the
                // equal versions and not from an unreachable repository.
                Assert.True(updateDataService.IsInitialized);
                Assert.False(new UpdateService(updateDataService).IsUpdateAvailable(null));
            }
        }

        [Fact]
        public void VcRedistributable_MissingInRegistry_IsReportedAndDownloaded()
        {
            using (var appData = new AppDataScope())
            using (var workspace = new Workspace())
            using (var server = Repository(workspace, "99.0.0.0"))
            {
                UseRepository(appData, server.BaseUrl);
                // Both redistributable URLs point at the repository's files, so the downloads come
                // from the local server.
                new DevelopmentConfiguration().VcRedistX64Url = server.BaseUrl + "ExternalComponents/VC2010/vcredist_x64.exe";
                new DevelopmentConfiguration().VcRedistX86Url = server.BaseUrl + "ExternalComponents/VC2010/vcredist_x86.exe";
                // The names under which the service saves the downloads in the temp folder; they
                // differ from the names served.
                var downloads = new[] { "vc_redist.x64.exe", "vc_redist.x86.exe" }.Select(x => Path.Combine(Path.GetTempPath(), x)).ToArray();
                try
                {
                    // Deleted first so that a file left over from an earlier run cannot pass the
                    // content checks.
                    Array.ForEach(downloads, File.Delete);
                    var updateDataService = new UpdateDataService();
                    var service = new VisualCPlusPlusRedistributablePackageService(updateDataService, updateDataService.RequiredVcRedistributablePackageVersion);

                    // The required version, 10.0.40219 from LatestVersion.xml, must not be found
                    // among the current user's uninstall entries.
                    Assert.False(service.IsVcRedistInstalled());
                    service.DownloadAndInstallVcRedistributablePackage();

                    // Each file's text shows which served file it came from, so the x64 and x86
                    // URLs must have ended up under the matching names.
                    Assert.Equal("x64 redistributable", File.ReadAllText(downloads[0]));
                    Assert.Equal("x86 redistributable", File.ReadAllText(downloads[1]));
                }
                finally
                {
                    Array.ForEach(downloads, File.Delete);
                }
            }
        }

        [Fact]
        public void VcRedistributable_InRegistry_IsReportedInstalled()
        {
            // A path under the current user's Uninstall key; the architecture is appended so each
            // gets its own entry and the finally block can remove both.
            const string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\launcher-tests-vcredist-";
            var architectures = new[] { "x64", "x86" };
            try
            {
                foreach (var architecture in architectures)
                {
                    using (var entry = Registry.CurrentUser.CreateSubKey(uninstallKey + architecture))
                    {
                        entry.SetValue("DisplayName", $"Microsoft Visual C++ 2010  {architecture} Redistributable - 10.0.40219");
                        entry.SetValue("DisplayVersion", "10.0.40219");
                    }
                }

                // The required 10.0.40219 equals the entries' version, so it counts as installed,
                // while 11.0 is above them, so it does not; NoRepository supplies no data, so only
                // the given version and the registry decide.
                Assert.True(new VisualCPlusPlusRedistributablePackageService(new NoRepository(), new Version(10, 0, 40219)).IsVcRedistInstalled());
                Assert.False(new VisualCPlusPlusRedistributablePackageService(new NoRepository(), new Version(11, 0)).IsVcRedistInstalled());
            }
            finally
            {
                // With false, DeleteSubKeyTree does not throw for a key that was never created,
                // for example when setup stopped part way.
                Array.ForEach(architectures, x => Registry.CurrentUser.DeleteSubKeyTree(uninstallKey + x, false));
            }
        }

        /// <summary>
        /// Points the launcher's update repository at the server, as a developer does in the settings.
        /// </summary>
        private static void UseRepository(AppDataScope appData, string serverUrl)
        {
            // Adds the Development section and turns on the test repository; the URL is then set
            // through a new instance, which reads the section just written.
            Workspace.EnableDevelopmentSection(appData.ConfigurationDirectory).UseTestRepoForMainUpdates = true;
            new DevelopmentConfiguration().TestRepoForMainUpdatesUrl = serverUrl + "Launcher/";
        }

        /// <summary>
        /// The update repository as the LicenseServer stand-in serves it from its data folder.
        /// </summary>
        private static LicenseServerHost Repository(Workspace workspace, string latestVersion)
        {
            // Layout: repo/Launcher holds the version file and the package,
            // repo/ExternalComponents/VC2010 the redistributables, and repo itself is the server's
            // data folder.
            var repository = workspace.Combine("repo", "Launcher");
            Directory.CreateDirectory(repository);
            new XDocument(new XElement("LatestVersionInfo", new XElement("UpdateData",
                new XElement("LatestVersion", latestVersion),
                new XElement("LatestUpdateFileName", UpdateFileName),
                new XElement("RequiredVcRedistributablePackageVersion", "10.0.40219")))).Save(Path.Combine(repository, "LatestVersion.xml"));
            workspace.WritePackage(Path.Combine("repo", "Launcher", UpdateFileName), "Launcher", latestVersion, LauncherDefinition.UpgradeCode);
            Directory.CreateDirectory(workspace.Combine("repo", "ExternalComponents", "VC2010"));
            File.WriteAllText(workspace.Combine("repo", "ExternalComponents", "VC2010", "vcredist_x64.exe"), "x64 redistributable");
            File.WriteAllText(workspace.Combine("repo", "ExternalComponents", "VC2010", "vcredist_x86.exe"), "x86 redistributable");
            File.WriteAllText(workspace.Combine("repo", LicenseServerHost.DefaultDataFileName), "{}");
            var server = new LicenseServerHost(workspace.Combine("repo"));
            // Started before it is returned; the caller's using block disposes it when the test
            // ends.
            server.Start();
            return server;
        }

        /// <summary>
        /// Runs RestartAndInstall, as the updater dialog does after the download, in a program standing in for
        /// AM.Launcher.exe (compiled here: RestartAndInstall takes the Updater from the folder of the entry program,
        /// which the test host has not). Beside it, a stand-in Updater writes the arguments it is started with.
        /// </summary>
        private static void RestartAndInstallFromLauncherProgram(string launcherFolder, string argumentsFile)
        {
            var updater = Path.Combine(launcherFolder, "Updater", "AM.Launcher.Updater.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(updater));
            // The script at the updater's path writes each argument it receives on its own line
            // into the arguments file; chmod then makes it executable.
            File.WriteAllText(updater, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > \"{argumentsFile}\"\n");
            File.WriteAllText(updater + ".config", "<configuration />");
            Process.Start("chmod", "+x \"" + updater + "\"")?.WaitForExit();

            var bin = Path.GetDirectoryName(typeof(UpdateService).Assembly.Location);
            var launcher = Path.Combine(launcherFolder, "AM.Launcher.exe");
            // Compiled as AM.Launcher.exe into the launcher folder against UpdateService's
            // assembly, so the entry program's folder is the one that holds Updater.
            var parameters = new CompilerParameters(new[] { "System.dll", typeof(UpdateService).Assembly.Location }, launcher) { GenerateExecutable = true };
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "public static class Program { public static void Main() { new TORBEDOR.Launcher.Logic.Services.UpdateService().RestartAndInstall(); } }");
            Assert.Empty(compiled.Errors);

            var startInfo = new ProcessStartInfo(launcher) { UseShellExecute = false, RedirectStandardError = true };
            // MONO_PATH lets the compiled program load the launcher's assemblies from the test's
            // bin folder, since they are not copied beside it.
            startInfo.EnvironmentVariables["MONO_PATH"] = bin;
            using (var process = Process.Start(startInfo))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot block
                // the child, and the text becomes the message if the exit code is not zero.
                var error = process.StandardError.ReadToEnd();
                // Allows the program up to 60 seconds to finish.
                Assert.True(process.WaitForExit(60000));
                Assert.True(process.ExitCode == 0, error);
            }
        }

        /// <summary>
        /// An update data service with no data: not initialized, with null addresses and versions,
        /// for checks where only the version passed to the service matters.
        /// </summary>
        private sealed class NoRepository : IUpdateDataService
        {
            public bool IsInitialized => false;
            public Uri RepositoryUrl => new Uri("http://127.0.0.1/");
            public Uri LatestVersionXmlFileAddress => null;
            public Uri LatestUpdateFileAddress => null;
            public string LatestUpdateFileName => null;
            public Version LatestVersion => null;
            public Version RequiredVcRedistributablePackageVersion => null;
        }
    }
}
