/*
 * Exercises the launcher's utility jobs one at a time, each test working under its own temp root
 * that the constructor creates and Dispose deletes. The tests cover temp release folders, zip
 * archives, the roll-out kit XML, starting and stopping processes, the admin check, the registry
 * lookup of installed products, the network check, and the string helpers for names and versions.
 * Processes are shell scripts or a renamed copy of /bin/sleep. Registry keys go under the current
 * user's uninstall key with a random tag and are removed in finally. The network check runs in a
 * separate AppDomain with its own config file, and NetworkCheckWatcher passes its status changes
 * back across that domain through a blocking queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Configuration.RollOutKit;
using TORBEDOR.Launcher.Util.Extensions;
using TORBEDOR.Launcher.Util.Registry;
using TORBEDOR.Launcher.Util.SystemChecks;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using Xunit;

namespace TORBEDOR.Launcher.Tests.Util
{
    /// <summary>
    /// The file, process, registry and network jobs of TORBEDOR.Launcher.Util, each in a temp folder.
    /// </summary>
    public class UtilJobsTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "UtilJobsTests-" + Guid.NewGuid().ToString("N"));

        public UtilJobsTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void TempFiles_GiveReleaseFolders_DeleteFilesAndFolders()
        {
            // A random subfolder name keeps this test's folders apart from anything else in the
            // shared temp folder.
            var subDirectory = "UtilJobsTests-" + Guid.NewGuid().ToString("N");
            // The release folder is created by this call, since the test writes into it right
            // away.
            var releaseFolder = TempFiles.GetTempReleaseFolder(subDirectory, "Product", "Product_1.0");
            var tempRoot = Path.Combine(TempFiles.GetTempFolderPath(), subDirectory);
            Assert.Equal(Path.Combine(tempRoot, "Product", "Product_1.0"), releaseFolder);
            File.WriteAllText(Path.Combine(releaseFolder, "a.msi"), "a");

            // DeleteTempFiles removes the files but keeps the folder tree.
            TempFiles.DeleteTempFiles(tempRoot);
            Assert.True(Directory.Exists(releaseFolder));
            Assert.Empty(Directory.GetFiles(releaseFolder));

            // Without the flag, the root is emptied but kept; with true, the root itself is
            // removed.
            TempFiles.DeleteTempDirectory(tempRoot);
            Assert.Empty(Directory.GetFileSystemEntries(tempRoot));

            TempFiles.DeleteTempDirectory(tempRoot, true);
            Assert.False(Directory.Exists(tempRoot));
        }

        [Fact]
        public void Archive_IsCreatedAndExtracted()
        {
            var source = Path.Combine(_root, "source");
            Directory.CreateDirectory(Path.Combine(source, "Plugins"));
            File.WriteAllText(Path.Combine(source, "Plugins", "plugin.dll"), "plugin");
            var compression = new FileCompressionUtil();

            // The archive name gets .zip appended inside the kit folder; Result blocks until the
            // task finishes.
            Assert.True(compression.CreatingArchive(source, Path.Combine(_root, "kit"), "RollOutKitArchive").Result);
            // Wait blocks until extraction ends; the Plugins subfolder must survive the round
            // trip.
            compression.ExtractArchive(Path.Combine(_root, "kit", "RollOutKitArchive.zip"), Path.Combine(_root, "target")).Wait();

            Assert.Equal("plugin", File.ReadAllText(Path.Combine(_root, "target", "Plugins", "plugin.dll")));
        }

        [Fact]
        public void RollOutKitConfiguration_IsSavedAsXml()
        {
            var item = new RollOutKitItemData
            {
                MsiPaths = new List<string> { "Product_1.2.msi" },
                ProductName = "TORBEDOR Product",
                ProductId = Guid.NewGuid(),
                LicenseRequired = true,
                ReleaseVersion = "1.2"
            };
            var data = new RollOutKitData(new List<RollOutKitItemData> { item })
            {
                InstallationPath = "Programs",
                Environment = new EnvironmentData { Name = "Test", Server = "db", Port = 1433 }
            };

            new RollOutKitConfiguration(_root).SaveRollOutKitData(data);

            var xml = XDocument.Load(Path.Combine(_root, "RollOutKitConfiguration.xml"));
            Assert.Equal("Programs", xml.Root.Element("InstallationPath")?.Value);
            Assert.Equal("db", xml.Root.Element("Environment")?.Element("Server")?.Value);
            // A Guid's ToString gives the dashed "D" form, which is what the XML must hold.
            Assert.Equal(item.ProductId.ToString(), xml.Descendants("ProductId").Single().Value);
            // MsiPaths is written as one element with a child element for each path.
            Assert.Equal("Product_1.2.msi", xml.Descendants("MsiPaths").Single().Elements().Single().Value);
        }

        [Fact]
        public void Process_IsStartedOnlyWhenTheFileExists()
        {
            var script = Path.Combine(_root, "product");
            // touch creates "started" in the working directory, and the check below looks in
            // _root, so the process must run with _root as its working directory.
            File.WriteAllText(script, "#!/bin/sh\ntouch started\n");
            Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            var processUtil = new ProcessUtil();

            // A file that doesn't exist gives null, and nothing is started.
            Assert.Null(processUtil.StartProcessIfFileExists(_root, "missing.exe"));
            processUtil.StartProcessIfFileExists(_root, "product").WaitForExit();

            Assert.True(File.Exists(Path.Combine(_root, "started")));
        }

        [Fact]
        public void RunningProcess_IsDetectedAndStopped()
        {
            // The random six-character suffix keeps any other process from sharing the name.
            var name = "utilsleep" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var executable = Path.Combine(_root, name);
            // Copying sleep under the unique name gives the running process that name.
            File.Copy("/bin/sleep", executable);
            Process.Start("chmod", $"+x \"{executable}\"").WaitForExit();
            var process = Process.Start(executable, "30");
            var processUtil = new ProcessUtil();
            // The short pause lets the new process appear in the process list before it is looked
            // up.
            Thread.Sleep(200);

            // The lookup is given the name with .exe added, while the running file has no
            // extension.
            Assert.True(processUtil.IsProcessRunning(name + ".exe"));
            processUtil.StopProcess(name + ".exe");

            // HasExited is checked straight away, so StopProcess must return only after the
            // process has ended.
            Assert.True(process.HasExited);
            Assert.False(processUtil.IsProcessRunning(name + ".exe"));
        }

        [Fact]
        public void Administrator_IsTheSuperUser()
        {
            // Expected to be true only when running as root.
            Assert.Equal(Environment.UserName == "root", new AdminRightsCheck().IsAdministrator());
        }

        [Theory]
        [InlineData("10.0.40219", true)]
        [InlineData("10.0.40220", false)]
        public void MicrosoftProduct_IsFoundByNamePatternAndVersion(string requiredVersion, bool expected)
        {
            var tag = Guid.NewGuid().ToString("N");
            var keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + tag;
            using (var key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                // The tag makes both the key and its display name unique; the double space after
                // 2010 is matched by the pattern's .*.
                key.SetValue("DisplayName", $"Microsoft Visual C++ 2010  x64 Redistributable - 10.0.40219 {tag}");
                key.SetValue("DisplayVersion", "10.0.40219");
            }

            try
            {
                // The pattern ends with the tag, so only this key can match.
                var registryKey = new MicrosoftProductRegistryKey($"(Microsoft Visual).*(2010).*(x64).(Redistributable).*{tag}");
                // With 10.0.40219 installed, a required 10.0.40219 is met but 10.0.40220 is not,
                // so the installed version must be at least the required one.
                Assert.Equal(expected, registryKey.IsProductVersionInstalled(Version.Parse(requiredVersion)));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyPath);
            }
        }

        [Fact]
        public void NetworkCheck_ReportsTheStateAndItsChange()
        {
            // A free port is found by binding to port 0 and then releasing it, because an
            // HttpListener prefix needs a concrete port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            // Answers every request with an empty response until Close makes GetContext throw,
            // which ends the loop.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    while (true)
                    {
                        server.GetContext().Response.Close();
                    }
                }
                catch (Exception)
                {
                    // server closed
                }
            });

            // the app settings that point the check at this machine come from a config file of its own domain
            var configFile = Path.Combine(_root, "network.config");
            File.WriteAllText(configFile, "<configuration><appSettings>" +
                                          $"<add key=\"NetworkCheckAddress\" value=\"http://127.0.0.1:{port}/\" />" +
                                          "<add key=\"NetworkCheckInterval\" value=\"100\" /></appSettings></configuration>");
            // The new domain keeps the same base directory, so it can load the test assemblies,
            // and reads its app settings from the config file: the check address and a 100 ms
            // interval.
            var domain = AppDomain.CreateDomain("NetworkCheck", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configFile
            });

            try
            {
                // The watcher is built inside the new domain; as a MarshalByRefObject it comes
                // back as a proxy, so its calls run against that domain's NetworkCheck.Instance.
                var watcher = (NetworkCheckWatcher)domain.CreateInstanceAndUnwrap(typeof(NetworkCheckWatcher).Assembly.FullName, typeof(NetworkCheckWatcher).FullName);
                watcher.Start();
                // While the server answers, the first reported change is true.
                Assert.True(watcher.NextState());
                Assert.True(watcher.ConnectionIsValid);

                server.Close();
                // Once the server is closed, the next reported change must be false.
                Assert.False(watcher.NextState());
                Assert.False(watcher.ConnectionIsValid);
            }
            finally
            {
                server.Close();
                // Unloading the domain drops its NetworkCheck instance along with it.
                AppDomain.Unload(domain);
            }
        }

        [Theory]
        [InlineData("TORBEDOR Activities 1.2", "Activities")]
        [InlineData("Meldanix RPA Login Service", "Meldanix RPA Login Service")]
        [InlineData("AM Studio v2", "Studio")]
        public void Names_LoseCompanyInitialsAndVersion(string name, string expected)
        {
            // Initials are removed first and the version second; a name without either comes back
            // unchanged.
            Assert.Equal(expected, name.RemoveCompanyInitials().RemoveVersion());
        }

        [Theory]
        [InlineData("Meldanix RPA Activities 1.2.3.4.msi", "1.2.3.4")]
        [InlineData("TORBEDOR.Activities_2.10.msi", "2.10")]
        [InlineData("Activities.msi", "")]
        public void Version_IsReadFromFileName(string fileName, string expected)
        {
            // A file name with no version gives an empty string, not null.
            Assert.Equal(expected, fileName.GetVersionFromFile());
        }
    }

    /// <summary>
    /// Runs <see cref="NetworkCheck"/> in the domain it is created in and hands its reports out.
    /// </summary>
    public class NetworkCheckWatcher : MarshalByRefObject
    {
        /// <summary>
        /// Reports raised on the check's own thread are queued here, so the test thread can wait
        /// for them one at a time.
        /// </summary>
        private readonly BlockingCollection<bool> _states = new BlockingCollection<bool>();

        public bool ConnectionIsValid => NetworkCheck.Instance.ConnectionIsValid;

        public void Start()
        {
            // Add is subscribed directly, so each status change is queued in the order it is
            // raised.
            NetworkCheck.Instance.ConnectionStatusChanged += _states.Add;
            NetworkCheck.Instance.Start();
        }

        public bool? NextState()
        {
            // Waits up to 10 seconds for the next change; null means none arrived, which fails the
            // caller's Assert.True or Assert.False.
            return _states.TryTake(out var state, 10000) ? state : (bool?)null;
        }
    }
}
