/*
 * Tests installing, finding and uninstalling packages through MsiUtil and InstallStatusService,
 * using packages that WritePackage writes as key=value text. Each test instance gets its own
 * upgrade code and temp root, and points MSI_STUB_STATE_DIR at a state folder under that root,
 * restoring the earlier value in Dispose. Within a test, calls depend on the state left by earlier
 * calls: an install is found again by upgrade code, and the uninstall uses the LocalPackage that
 * this lookup returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TORBEDOR.Launcher.Util;
using TORBEDOR.Launcher.Util.Services;
using Xunit;

namespace TORBEDOR.Launcher.Tests.Util
{
    /// <summary>
    /// MsiUtil and InstallStatusService on the Windows Installer stand-in (libmsi.so beside this
    /// assembly), with its state in a temp folder. The state variable is process-wide, so the class
    /// joins the AppDataCollection, whose tests never run at the same time.
    /// </summary>
    [Collection(TORBEDOR.Launcher.Tests.Logic.AppDataCollection.Name)]
    public class MsiTests : IDisposable
    {
        private readonly string _root;
        /// <summary>
        /// A fresh code per instance means products installed by other tests are never found under
        /// it.
        /// </summary>
        private readonly Guid _upgradeCode = Guid.NewGuid();
        /// <summary>
        /// Read before the constructor overwrites the variable, so Dispose can put it back; a null
        /// value removes it again.
        /// </summary>
        private readonly string _previousState = Environment.GetEnvironmentVariable("MSI_STUB_STATE_DIR");

        public MsiTests()
        {
            _root = Path.Combine(Path.GetTempPath(), "MsiTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_root);
            // Environment variables are process-wide, hence the collection noted on the class.
            Environment.SetEnvironmentVariable("MSI_STUB_STATE_DIR", Path.Combine(_root, "state"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MSI_STUB_STATE_DIR", _previousState);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void Install_ReportsProgress_UninstallRemovesTheProduct()
        {
            var package = WritePackage("Product 1.0", "1.0.0");
            var installDir = Path.Combine(_root, "Programs", "Product");
            var progress = new List<byte>();

            var msiUtil = new MsiUtil(package, true, progress.Add);
            Assert.Equal("Product 1.0", msiUtil.GetProperty("ProductName"));
            msiUtil.InstallMsi(installDir);

            // The package's File: line holds "tool" in base64, and installing writes it to
            // bin/tool.txt under the install folder.
            Assert.Equal("tool", File.ReadAllText(Path.Combine(installDir, "bin", "tool.txt")));
            Assert.True(progress.Count > 1);
            Assert.Equal(100, progress.Last());

            // The uninstall uses the LocalPackage recorded for the installed product, not the
            // package file written above.
            var installed = new InstallStatusService().GetInstalledProductVersion(_upgradeCode);
            new MsiUtil(installed.LocalPackage, false, null).UninstallMsi();

            Assert.False(Directory.Exists(installDir));
            Assert.False(new InstallStatusService().IsInstalled(_upgradeCode, out _));
        }

        [Fact]
        public void InstalledProduct_IsFoundByUpgradeCodeAndListed()
        {
            var installDir = Path.Combine(_root, "Product");
            new MsiUtil(WritePackage("Product 1.0", "1.0.0"), true, null).InstallMsi(installDir);
            // a newer release replaces the older one of its upgrade code
            new MsiUtil(WritePackage("Product 2.0", "2.0.0"), true, null).InstallMsi(installDir);
            var service = new InstallStatusService();

            // The out value is the installed product's code; comparing it with the cached
            // package's ProductCode shows that the cached package belongs to the installed
            // release.
            Assert.True(service.IsInstalled(_upgradeCode, out var productCode));
            var version = service.GetInstalledProductVersion(_upgradeCode);
            Assert.Equal("Product 2.0", version.Name);
            Assert.Equal("2.0.0", version.VersionString);
            Assert.Equal(installDir, version.InstallLocation);
            Assert.Equal(productCode, new MsiUtil(version.LocalPackage, false, null).GetProperty("ProductCode"));
            // Of the two upgrade codes, only the first is installed, so exactly one version comes
            // back.
            Assert.Single(service.GetInstalledProductVersions(new List<Guid> { _upgradeCode, Guid.NewGuid() }));
            // Only one product is listed, because 2.0 replaced 1.0 and the state folder belongs to
            // this test alone.
            Assert.Equal("Product 2.0", Assert.Single(service.GetCurrentUserInstalledProducts()).Name);
        }

        [Fact]
        public void MissingPackage_GivesNoProperty_InstallFails()
        {
            var messages = new List<string>();
            var msiUtil = new MsiUtil(Path.Combine(_root, "missing.msi"), true, null)
            {
                ErrorMessageDelegate = (message, highlighted) => messages.Add(message)
            };

            // A missing package yields an empty string for a property instead of throwing.
            Assert.Equal(string.Empty, msiUtil.GetProperty("ProductName"));
            // 1619 is the Windows Installer error for a package that could not be opened; the
            // error is also passed to ErrorMessageDelegate.
            Assert.Equal(1619, Assert.Throws<Win32Exception>(() => msiUtil.InstallMsi(Path.Combine(_root, "x"))).NativeErrorCode);
            Assert.NotEmpty(messages);
        }

        [Fact]
        public void ProductNotInstalled_IsNotFound_CannotBeUninstalled()
        {
            var service = new InstallStatusService();

            Assert.False(service.IsInstalled(_upgradeCode, out _));
            Assert.Null(service.GetInstalledProductVersion(_upgradeCode));
            Assert.Empty(service.GetCurrentUserInstalledProducts());
            var error = Assert.Throws<Win32Exception>(() => new MsiUtil(WritePackage("Product 1.0", "1.0.0"), false, null).UninstallMsi());
            // 1605 is the Windows Installer error for a product that is not installed.
            Assert.Equal(1605, error.NativeErrorCode);
        }

        private string WritePackage(string name, string version)
        {
            var path = Path.Combine(_root, name + ".msi");
            // Each package gets a new uppercase braced product code but shares this instance's
            // upgrade code.
            File.WriteAllLines(path, new[]
            {
                "ProductName=" + name,
                "ProductCode=" + Guid.NewGuid().ToString("B").ToUpperInvariant(),
                "UpgradeCode=" + _upgradeCode.ToString("B").ToUpperInvariant(),
                "ProductVersion=" + version,
                "File:bin/tool.txt=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("tool"))
            });
            return path;
        }
    }
}
