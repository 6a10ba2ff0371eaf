using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using TORBEDOR.Launcher.Contract.Enums;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Tests.PluginsKitsUpdate;
using TORBEDOR.Launcher.Tests.WpfCommon;
using TORBEDOR.Launcher.UI.ViewModels.RollOutKitWizard;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;
using Xunit;

namespace TORBEDOR.Launcher.Tests.UI
{
    /// <summary>
    /// The roll-out kit wizard as the top bar opens it, stepped as its stepper steps it.
    /// </summary>
    [Collection(AppDataCollection.Name)]
    public class RollOutKitUiTests
    {
        [Fact]
        public void Wizard_OpensOnItsFirstStep_GoesOnOnlyWithAProductChecked_BuildsTheKitWithEveryItemsLicenceKey()
        {
            var userProfile = System.Environment.GetEnvironmentVariable("USERPROFILE");
            try
            {
                using (var launcher = new LauncherHarness())
                {
                    // The kit folders lie under the Windows user profile, here the test's workspace.
                    System.Environment.SetEnvironmentVariable("USERPROFILE", launcher.Workspace.Root);
                    new EnvironmentConfiguration().SaveEnvironment(new EnvironmentData { Name = "Test", Server = "sql.test", Port = 1433, Database = "LoginDb", Default = true }, null);
                    launcher.AddPlugin("Audit Plug-in", "AuditPlugin", "1.2.0");
                    launcher.SignIn();
                    // The top bar creates the wizard with the shell's locator.
                    var wizard = new RollOutKitWizardViewModel(launcher.Locator());
                    var steps = wizard.Steps.ToList();

                    // The stepper's two-way binding takes the wizard's active step when the view opens.
                    Assert.Same(steps[0], wizard.ActiveStep);
                    var selection = (SoftwareSelectionViewModel)steps[0].Content;
                    Assert.Equal("Login Service", Assert.Single(selection.SoftwareSelectionItemViewModels).InstallationStatus.Product.Name);
                    Assert.Equal(new[] { ProductDownloadFileTypeEnum.msi, ProductDownloadFileTypeEnum.zip },
                        ((ParametersViewModel)steps[1].Content).ProductDownloadFileTypes);

                    // The stepper's Continue asks the continue command first: nothing checked, no going on.
                    Assert.False(wizard.ContinueCommand.CanExecute(null));
                    Assert.PropertyChanged(selection, nameof(selection.CanCreate), () => selection.SelectAll.Execute(null));
                    selection.SoftwareSelectionItemViewModels.Single().SelectablePluginViewModels.Single().IsSelected = true;
                    Assert.True(wizard.ContinueCommand.CanExecute(null));
                    wizard.ContinueCommand.Execute(null);
                    wizard.ActiveStep = steps[1];
                    var kitFolder = launcher.Workspace.Combine("Kit");
                    ((ParametersViewModel)steps[1].Content).RollOutKitDestinationFolderPath = kitFolder;
                    // The download and the kit run in the wizard's async void; its last step closes the dialog or shows
                    // the finish through WPF (DialogHost), which can't load here, so that fault is left to a pool thread.
                    var testContext = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(new PoolContext());
                    wizard.ContinueCommand.Execute(null);
                    SynchronizationContext.SetSynchronizationContext(testContext);
                    wizard.ActiveStep = steps[2];

                    // The stand-in's account holds no licence: the product and its plug-in each carry an empty key.
                    var kit = Path.Combine(kitFolder, "RollOutKitInstaller.zip");
                    Assert.True(Wait.Until(() => File.Exists(kit) && !Directory.Exists(Path.Combine(kitFolder, "temp")), 60000));
                    Assert.True(((DownloadViewModel)steps[2].Content).DownloadSuccess);
                    var configuration = XDocument.Load(Path.Combine(Workspace.Extract(kit), "RollOutKitConfiguration.xml"));
                    var items = configuration.Descendants("RollOutKitItemData").ToList();
                    Assert.Equal(2, items.Count);
                    Assert.All(items, x => Assert.Equal(string.Empty, (string)x.Element("LicenseKey")));
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("USERPROFILE", userProfile);
            }
        }

        [Fact]
        public void Wizard_ListsAProductWithoutReleasesInItsChannels_WithNoVersion()
        {
            using (var launcher = new LauncherHarness())
            {
                // Beta updates are off, so beta releases are left out of the product's list.
                launcher.Server.EditData(data => { foreach (var release in data["releases"]) release["channel"] = "beta"; });
                launcher.SignIn();

                // The wizard's first step, as its step creates it.
                var selection = new SoftwareSelectionViewModel(launcher.Locator());

                var item = Assert.Single(selection.SoftwareSelectionItemViewModels);
                Assert.Equal(new[] { "Latest Version" }, item.ReleaseVersions);
                Assert.Null(item.GetSelectedVersion());
            }
        }

        [Fact]
        public void Wizard_DownloadRefusedByTheProxy_EndsWithTheProxyInstruction()
        {
            var userProfile = System.Environment.GetEnvironmentVariable("USERPROFILE");
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // A proxy that asks every request for its credentials.
            Task.Run(() =>
            {
                while (true)
                {
                    using (var client = proxy.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        while (!string.IsNullOrEmpty(reader.ReadLine()))
                        {
                        }

                        var answer = Encoding.ASCII.GetBytes("HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"proxy\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(answer, 0, answer.Length);
                    }
                }
            });
            try
            {
                using (var launcher = new LauncherHarness())
                {
                    System.Environment.SetEnvironmentVariable("USERPROFILE", launcher.Workspace.Root);
                    new EnvironmentConfiguration().SaveEnvironment(new EnvironmentData { Name = "Test", Server = "sql.test", Port = 1433, Database = "LoginDb", Default = true }, null);
                    new ProxyConfiguration { IsAutoDetect = false, Address = "127.0.0.1", Port = ((IPEndPoint)proxy.LocalEndpoint).Port.ToString() };
                    // Loopback is never proxied, so the package lies on a host that only the proxy answers for.
                    launcher.Server.EditData(data => data["releases"].Single(x => (string)x["version"] == "1.38.0.0")["files"][0]["url"] = "http://products.invalid/LoginService-1.38.0.0.msi");
                    launcher.SignIn();
                    var wizard = new RollOutKitWizardViewModel(launcher.Locator());
                    var steps = wizard.Steps.ToList();
                    ((SoftwareSelectionViewModel)steps[0].Content).SelectAll.Execute(null);
                    wizard.ContinueCommand.Execute(null);
                    wizard.ActiveStep = steps[1];
                    ((ParametersViewModel)steps[1].Content).RollOutKitDestinationFolderPath = launcher.Workspace.Combine("Kit");
                    // The wizard's async void logs once more after the finish, maybe after this test's settings are gone.
                    var testContext = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(new PoolContext());
                    wizard.ContinueCommand.Execute(null);
                    SynchronizationContext.SetSynchronizationContext(testContext);
                    wizard.ActiveStep = steps[2];

                    var download = (DownloadViewModel)steps[2].Content;
                    Assert.True(Wait.Until(() => download.FinishHeader == "DOWNLOAD FAILED", 60000));
                    Assert.StartsWith("Sorry, we could not download your products due to your proxy settings.", download.StepInstructions);
                }
            }
            finally
            {
                proxy.Stop();
                System.Environment.SetEnvironmentVariable("USERPROFILE", userProfile);
            }
        }

        /// <summary>
        /// Runs what is posted on a pool thread and drops its faults.
        /// </summary>
        private sealed class PoolContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state)
            {
                ThreadPool.QueueUserWorkItem(x =>
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
    }
}
