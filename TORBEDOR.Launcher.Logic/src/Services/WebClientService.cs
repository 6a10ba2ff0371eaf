/*
 * Creates WebClient instances that use the proxy from the proxy settings when one is configured,
 * with the stored proxy credentials or otherwise the current user's default credentials.
 */
using System.Net;
using TORBEDOR.Launcher.Logic.Helper;

namespace TORBEDOR.Launcher.Logic.Services
{
    public class WebClientService
    {
        /// <summary>
        /// Gets the web client.
        /// </summary>
        public WebClient GetWebClient()
        {
            return new WebClient
            {
                Proxy = GetProxy()
            };
        }

        public WebProxy GetProxy()
        {
            var proxyHelper = new ProxyHelper();
            var proxy = proxyHelper.GetWebProxyIfConfigured();
            if (proxy == null)
            {
                // GetWebClient assigns this null as it is, so the client then connects directly
                // without any proxy.
                return null;
            }

            proxy.UseDefaultCredentials = false;
            proxy.Credentials = proxyHelper.GetProxyCredentialsFromSettings();

            // Without stored credentials, the current Windows user's credentials are sent to the
            // proxy.
            if (proxy.Credentials == null)
            {
                proxy.UseDefaultCredentials = true;
            }

            return proxy;

        }
    }
}
