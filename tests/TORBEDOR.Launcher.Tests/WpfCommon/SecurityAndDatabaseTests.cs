/*
 * Checks that CryptoHelper text round trips, and tests the environment details connection check
 * against local TCP ports. One port was opened and closed again so nothing listens on it; the
 * other is kept open by a TcpListener to show where the check connects. Results are read from a
 * Collector of snackbar events and from the listener's pending-connection flag.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Caliburn.Micro;
using TORBEDOR.Wpf.Common.UI.Configuration;
using TORBEDOR.Wpf.Common.UI.Events;
using TORBEDOR.Wpf.Common.UI.Security;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls;
using Xunit;

namespace TORBEDOR.Launcher.Tests.WpfCommon
{
    public class SecurityAndDatabaseTests
    {
        [Fact]
        public void CryptoHelper_DecryptGivesBackEncrypted_AndRejectsForeignText()
        {
            var cryptoHelper = new CryptoHelper();

            // The space and the non-ASCII letter check that the text survives the trip both ways.
            var cipher = cryptoHelper.Encrypt("p@ss wörd");

            Assert.NotEqual("p@ss wörd", cipher);
            // A second instance decrypts the text, so decryption does not depend on the instance
            // that encrypted it.
            Assert.Equal("p@ss wörd", new CryptoHelper().Decrypt(cipher));
            // Text that was never encrypted gives an empty string rather than an exception.
            Assert.Equal(string.Empty, cryptoHelper.Decrypt("not a cipher"));
        }

        [Fact]
        public void EnvironmentTest_RefusedConnection_ReportsFailure()
        {
            // Port 0 lets the system pick a free port, and stopping the listener right away leaves
            // that port with nothing listening.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using (var dir = new TempDir())
            {
                var eventAggregator = new EventAggregator();
                var snackbars = new Collector<SnackbarEvent>(eventAggregator);
                // The "host,port" form carries the port inside the server string itself.
                var details = new EnvironmentDetailsControlViewModel(eventAggregator, new ValidationService(),
                    new RecordingDialogHandler(), null, new EnvironmentConfiguration(dir.Path), new TestPage(null))
                {
                    EnvironmentServer = "127.0.0.1," + closedPort, EnvironmentDatabase = "Main",
                    WindowsAuthenticationActive = false, EnvironmentUser = "sa", Password = "secret",
                    MilliSecondsToAppear = 0
                };

                details.Test();

                // Waits up to 30 seconds because the failed attempt itself may take a while before
                // the snackbar is published.
                Assert.True(Wait.Until(() => snackbars.Messages.Any(), 30000));
                Assert.Equal("Connection could not be established", snackbars.Messages.Single().Message);
                // The test button must become visible again once the attempt ends.
                Assert.True(Wait.Until(() => details.TestButtonControlViewModel.VisibilityTestButton));
            }
        }

        [Fact]
        public void EnvironmentTest_ConnectsToTheConfiguredPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var dir = new TempDir())
                {
                    var details = new EnvironmentDetailsControlViewModel(new EventAggregator(), new ValidationService(),
                        new RecordingDialogHandler(), null, new EnvironmentConfiguration(dir.Path), new TestPage(null))
                    {
                        EnvironmentServer = "127.0.0.1", EnvironmentPort = ((IPEndPoint)listener.LocalEndpoint).Port,
                        EnvironmentDatabase = "Main", WindowsAuthenticationActive = false, EnvironmentUser = "sa",
                        Password = "secret", MilliSecondsToAppear = 0
                    };

                    details.Test();

                    // Pending turns true once a connection attempt reaches this listener, which
                    // shows that EnvironmentPort was used.
                    Assert.True(Wait.Until(listener.Pending));
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
