using System;
using System.Net;
using System.Runtime.CompilerServices;
using TORBEDOR.Launcher.Logic.Configuration;
using AM.Native.Helpers;
using TORBEDOR.Wpf.Common.UI.Security;

namespace TORBEDOR.Launcher.Logic.Helper
{
    /// <summary>
    /// Helper class for proxy settings
    /// </summary>
    public class ProxyHelper
    {
        /// <summary>
        /// The same instance encrypts in SaveCredentials and decrypts in
        /// GetProxyCredentialsFromSettings, so stored passwords stay readable.
        /// </summary>
        private readonly CryptoHelper _cryptoHelper;

        /// <summary>
        /// Constructor for proxy helper
        /// </summary>
        public ProxyHelper()
        {
            _cryptoHelper = new CryptoHelper();
        }

        /// <summary>
        /// Returns web proxy if proxy has been configured
        /// </summary>
        /// <returns></returns>
        public WebProxy GetWebProxyIfConfigured()
        {
            // Any failure, including an unparsable port, yields null, which callers read as no
            // proxy.
            try
            {
                var proxyConfiguration = new ProxyConfiguration();
                LogExtension.ExtendedLogging("Get proxy configuration from settings");
                if (proxyConfiguration.IsAutoDetect)
                {
                    //Note: the auto detect config is converted to an actual proxy config because the web requests created by the launcher app use the proxy set here as a default.
                    //      When no proxy is set, the default .Net web request proxy is used which supports WPAD but also searches for a System named file on child paths.
                    //      This way the goal of having only one web proxy used by the app is kept.
                    //      Another solution would have been to call InternetSetOption for each web request - see the Microsoft C application sample in the doc below for example.
                    //      https://learn.microsoft.com/en-us/windows/win32/wininet/managing-connections#warp
                    return this.GetSystemProxy(new Uri(Definitions.Urls.UpdateDirectory));
                }

                //Note: check this if; when port is null, then an empty string exception is thrown.
                var port = string.IsNullOrWhiteSpace(proxyConfiguration.Port) ? "0" : proxyConfiguration.Port;
                // A non-numeric port makes int.Parse throw, which ends in the catch below.
                var proxy = new WebProxy(proxyConfiguration.Address, int.Parse(port))
                {
                    UseDefaultCredentials = true,
                };
                // Explicit credentials replace default Windows credentials only when both user and
                // password are set.
                if (!string.IsNullOrEmpty(proxyConfiguration.User) &&
                    !string.IsNullOrEmpty(proxyConfiguration.Password))
                {
                    proxy.UseDefaultCredentials = false;
                    proxy.Credentials = GetProxyCredentialsFromSettings();
                }

                return proxy;
            }
            catch (Exception exception)
            {
                // Goes to the console only, not to the launcher log.
                Console.WriteLine(exception);
                return null;
            }
        }

        /// <summary>
        /// Reset proxy user
        /// </summary>
        public void ResetProxyUser()
        {
            LogExtension.ExtendedLogging("Reset proxy user");
            var proxyConfiguration = new ProxyConfiguration();
            // Sets both values to empty strings, so GetProxyCredentialsFromSettings then returns
            // null.
            proxyConfiguration.User = "";
            proxyConfiguration.Password = "";
        }

        /// <summary>
        /// Get proxy credentials from settings.
        /// </summary>
        /// <returns></returns>
        public ICredentials GetProxyCredentialsFromSettings()
        {
            LogExtension.ExtendedLogging("Get proxy credentials from settings");
            var proxyConfiguration = new ProxyConfiguration();
            if (!string.IsNullOrWhiteSpace(proxyConfiguration.User) && !string.IsNullOrWhiteSpace(proxyConfiguration.Password))
            {
                // The password is stored encrypted and is decrypted here; the user name is stored
                // as plain text.
                return new NetworkCredential(
                    proxyConfiguration.User,
                    _cryptoHelper.Decrypt(proxyConfiguration.Password));
            }

            LogExtension.ExtendedLogging("Proxy credentials were empty");
            return null;
        }

        /// <summary>
        /// Get system proxy, which includes Web Proxy Auto Discovery (WPAD), Proxy Auto Configuration (PAC) for automatic discovery and configuration of web proxy urls.
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <returns></returns>
        public WebProxy GetSystemProxy(Uri requestUrl)
        {
            LogExtension.ExtendedLogging("Get system proxy");
            var system = WebRequest.GetSystemWebProxy().GetProxy(requestUrl);
            // WebRequest.GetSystemWebProxy returns the request URI itself when the request would
            // go direct.
            if (system == requestUrl)
            {
                //No proxy was found since the uri of the request is the same as the returned string value.
                return null;
            }
            return new WebProxy(system);
        }

        /// <summary>
        /// Save proxy credentials
        /// </summary>
        /// <param name="user">Proxy user</param>
        /// <param name="password">Proxy password</param>
        public void SaveCredentials(string user, string password)
        {
            LogExtension.ExtendedLogging("Save proxy credentials");
            var proxyConfiguration = new ProxyConfiguration();
            proxyConfiguration.User = user;
            // Encrypted before it is stored, to match the Decrypt call when the credentials are
            // read.
            proxyConfiguration.Password = _cryptoHelper.Encrypt(password);
        }
    }
}
