/*
 * Tests CryptlexLicenseService against the local LicenseServer, one fresh server per test. Each
 * test may change the server's JSON data through EditData before it creates the service. It then
 * signs in with the fixture's Email and Password, which are in scope through the using static.
 * Results are checked either through the service's return values or through the server's recorded
 * Requests.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TORBEDOR.License.Api.Enums;
using TORBEDOR.License.Api.Exceptions;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Licensing;
using Xunit;
using static TORBEDOR.Launcher.Tests.Licensing.LicenseServerFixture;

namespace TORBEDOR.Launcher.Tests.Licensing
{
    /// <summary>
    /// The licence service (TORBEDOR.License.Api.Cryptlex) as the launcher uses it, against the LicenseServer stand-in.
    /// </summary>
    public sealed class LicenseServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of this class for each test, so every test gets its own
        /// server and temp data folder, and Dispose removes them.
        /// </summary>
        private readonly LicenseServerFixture _fixture = new LicenseServerFixture();

        public void Dispose()
        {
            _fixture.Dispose();
        }

        [Fact]
        public void Products_ComeWithTheirReleasesFilesAndPlugins()
        {
            var pluginId = Guid.NewGuid();
            // The plugin's ParentProduct metadata is the LoginService id, so it is listed under
            // that product's Plugins. That is why GetProducts still returns a single product.
            _fixture.EditData(data =>
            {
                ((JArray)data["products"]).Add(JObject.FromObject(new
                {
                    id = pluginId.ToString(), name = "audit", displayName = "Audit Plug-in", description = "Audit trail",
                    metadata = new[]
                    {
                        new { key = "ParentProduct", value = LoginServiceId.ToString() },
                        new { key = "Developer", value = "Example Vendor" },
                        new { key = "Sorting", value = "2" }
                    }
                }));
                ((JArray)data["releases"]).Add(JObject.FromObject(new { productId = pluginId.ToString(), channel = "beta", version = "2.1.0", files = new object[0] }));
            });
            ILicenseService service = _fixture.CreateService();
            service.Login(Email, Secure(Password));

            var product = Assert.Single(service.GetProducts());

            Assert.Equal(LoginServiceId, product.Id);
            Assert.Equal("Login Service", product.DistributionPackage);
            // The releases are sorted before comparison, so the order the server lists them in
            // does not matter.
            Assert.Equal(new[] { new Version(1, 37, 6, 1), new Version(1, 38, 0, 0) }, product.Releases.Select(x => x.Version).OrderBy(x => x));
            Assert.All(product.Releases, x => Assert.Equal(ReleaseStateEnum.Production, x.Channel));
            // Assert.Collection is order-sensitive, so the msi link must come before the zip link.
            Assert.Collection(product.Releases.Single(x => x.Version == new Version(1, 38, 0, 0)).DownloadUris,
                x => Assert.EndsWith("LoginService-1.38.0.0.msi", x.DownloadUrl().ToString()),
                x => Assert.EndsWith("LoginService-1.38.0.0.zip", x.DownloadUrl().ToString()));

            var plugin = Assert.Single(product.Plugins);
            Assert.Equal(pluginId, plugin.Id);
            Assert.Equal("Audit Plug-in", plugin.Name);
            Assert.Equal("Example Vendor", plugin.Developer);
            // The Sorting metadata is the string "2", which must reach the plugin as the integer
            // 2.
            Assert.Equal(2, plugin.Sorting);
            // The release version "2.1.0" has three parts. Version(2, 1, 0) differs from
            // Version(2, 1, 0, 0), so the parsed version must keep three parts.
            Assert.Equal(new Version(2, 1, 0), plugin.PluginVersion);
            Assert.Equal(ReleaseStateEnum.Beta, Assert.Single(plugin.Releases).Channel);
        }

        [Fact]
        public void Licences_ForAnAccountWithout_AreEmptyAndGiveNoKey()
        {
            ILicenseService service = _fixture.CreateService();
            service.Login(Email, Secure(Password));

            Assert.Empty(service.GetLicenses());
            // For a product without a licence, the key is an empty string, not null.
            Assert.Equal(string.Empty, service.GetLicenseKeyById(LoginServiceId));
        }

        [Fact]
        public void ActivationAndDeactivation_AreRefusedByTheLicenceManager()
        {
            ILicenseService service = _fixture.CreateService();
            service.Login(Email, Secure(Password));
            // Activation is given a proxy with credentials and deactivation gets null. The licence
            // manager must refuse both.
            var proxy = new WebProxy(_fixture.Server.BaseUrl) { Credentials = new NetworkCredential("user", "secret") };

            var activation = Assert.Throws<LicenseManagerException>(() => service.ActivateProduct("Login Service", LoginServiceId, "product data", proxy));
            var deactivation = Assert.Throws<LicenseManagerException>(() => service.DeactivateProduct(LoginServiceId, "product data", null));

            // This pins the exact ToString format: the type name, a dash, then the status code.
            Assert.Equal("LicenseManagerException - Fail", activation.ToString());
            Assert.Equal(LexActivator.StatusCode.Fail, deactivation.Code);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Requests_GoThroughTheProxy_OnlyWithItsCredentials(bool withCredentials)
        {
            // From now on the server requires these proxy credentials on proxied requests.
            _fixture.EditData(data => data["proxy"] = new JObject { ["userName"] = "proxy-user", ["password"] = "proxy-secret" });
            ILicenseService service = _fixture.CreateService();
            service.AddWebProxy(new LoopbackWebProxy(_fixture.Server.BaseUrl));

            if (withCredentials)
            {
                service.AddWebProxyCredentials(new NetworkCredential("proxy-user", "proxy-secret"));
                Assert.True(service.Login(Email, Secure(Password)));
                // The login request must have gone through the proxy to the v3 path and must have
                // carried a Proxy-Authorization header.
                Assert.Contains(_fixture.Server.Requests, x => x.Proxied && x.RawUrl.EndsWith("/v3/accounts/login") && x.ProxyAuthorization != null);
            }
            else
            {
                // Without credentials, Login returns false instead of throwing, and every recorded
                // request still went through the proxy.
                Assert.False(service.Login(Email, Secure(Password)));
                Assert.All(_fixture.Server.Requests, x => Assert.True(x.Proxied));
            }
        }

        [Fact]
        public void ExpiredToken_IsRefreshedBySigningInAgain()
        {
            ILicenseService service = _fixture.CreateService();
            service.Login(Email, Secure(Password));
            // After ExpireTokens, the next call must sign in again. The two logins counted below
            // are the first sign-in and that refresh.
            _fixture.Server.ExpireTokens();

            Assert.Equal(2, Assert.Single(service.GetProducts()).Releases.Count);
            Assert.Equal(2, _fixture.Server.Requests.Count(x => x.RawUrl.EndsWith("/accounts/login")));
        }

        [Fact]
        public async Task WrongAccessToken_EndsTheProductListWithoutSigningInAgainAndAgain()
        {
            // The server now expects a token that differs from the AccessToken the fixture gives
            // the service.
            _fixture.EditData(data => data["accessToken"] = "another-token");
            ILicenseService service = _fixture.CreateService();
            service.Login(Email, Secure(Password));

            var products = Task.Run(() => service.GetProducts());

            // If the 20-second delay finishes first, GetProducts kept signing in again, and
            // Assert.Same fails.
            Assert.Same(products, await Task.WhenAny(products, Task.Delay(TimeSpan.FromSeconds(20))));
            // The product list must then end with a LicenseException whose message contains
            // Unauthorized.
            Assert.Contains("Unauthorized", (await Assert.ThrowsAnyAsync<LicenseException>(() => products)).Message);
        }

        [Fact]
        public void Products_WithoutSignIn_AreRefused()
        {
            ILicenseService service = _fixture.CreateService();

            var exception = Assert.ThrowsAny<LicenseException>(() => service.GetProducts());

            // The message must match exactly.
            Assert.Equal("Login must be called before it can be refreshed", exception.Message);
        }

        [Fact]
        public void SignIn_WithoutAnAnswer_Throws()
        {
            var unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)unused.LocalEndpoint).Port}/";
            unused.Stop();

            // This is the static CreateService from the fixture, pointed at the released port with
            // a request timeout setting of 500 instead of the fixture's server.
            ILicenseService service = CreateService(url, 500);

            var exception = Assert.ThrowsAny<LicenseException>(() => service.Login(Email, Secure(Password)));
            Assert.Equal("Could not connect to our authentication server.", exception.Message);
        }

        /// <summary>
        /// A proxy that is used for 127.0.0.1 too (a plain WebProxy leaves loopback addresses out).
        /// </summary>
        private sealed class LoopbackWebProxy : WebProxy, IWebProxy
        {
            public LoopbackWebProxy(string address) : base(address)
            {
            }

            /// <summary>
            /// The new method hides WebProxy.IsBypassed. Because the class lists IWebProxy again,
            /// calls made through IWebProxy reach this method and get false, while calls through a
            /// WebProxy reference still reach the base method.
            /// </summary>
            public new bool IsBypassed(Uri host) => false;
        }

        /// <summary>
        /// Copies the text one character at a time into a SecureString and leaves it writable.
        /// </summary>
        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var character in text)
            {
                secure.AppendChar(character);
            }

            return secure;
        }
    }
}
