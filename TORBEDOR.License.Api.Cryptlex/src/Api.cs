/*
 * Wraps a REST licence server for one signed-in user, reading its settings once in the constructor
 * and sending every request through one shared RestClient. Login posts the credentials, keeps the
 * returned personal token, and also keeps the email and password so RefreshLogin can sign in again
 * later. GetLicenses and GetReleases read paged lists with the personal token, and GetProducts
 * reads them with the global token; ReadFullList re-signs in and repeats a page on a 401. Requests
 * run through ExecuteAsync, but the caller blocks on a wait handle, so each method returns only
 * after its response. The class passes itself to CreateJsonRequest as the token provider, so each
 * request carries whichever token is current when it is built.
 */
#region 

using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using TORBEDOR.License.Api.Cryptlex.Data;
using TORBEDOR.License.Api.Cryptlex.Definitions;
using TORBEDOR.License.Api.Cryptlex.Exceptions;
using TORBEDOR.License.Api.Cryptlex.Interfaces;
using TORBEDOR.License.Api.Cryptlex.Rest;
using TORBEDOR.Logging;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Extensions;

#endregion

namespace TORBEDOR.License.Api.Cryptlex
{
    public class Api : IAccessTokenProvider
    {
        #region Fields
        /// <summary>
        /// Holds the proxy set by ConfigureProxy, so that proxy and its credentials apply to every
        /// later request.
        /// </summary>
        private readonly RestClient _client;
        /// <summary>
        /// The path segment that GetResource puts between the server root and each resource.
        /// </summary>
        private readonly string _baseUrl;
        private readonly string _amCompanyId;
        /// <summary>
        /// Comes from the LicenseToken setting and has no fallback, so it may be null;
        /// CreateJsonRequest then adds no Authorization header.
        /// </summary>
        private readonly string _globalToken;
        /// <summary>
        /// Set only by a successful Login and cleared by Logout; IsLoggedIn tests only this field.
        /// </summary>
        private string _personalToken;

        /// <summary>
        /// Kept together with _password after a successful Login so RefreshLogin can repeat it;
        /// Logout blanks both, and RefreshLogin then refuses to run.
        /// </summary>
        private string _emailAddress;
        private SecureString _password;
        /// <summary>
        /// The request timeout in milliseconds (app setting RequestTimeout, 10000 when missing). It
        /// is applied to the client and again to each request.
        /// </summary>
        private int _timeout = 10000;
        #endregion

        public Api()
        {
            // A missing setting yields null and falls back to a constant below; ?? replaces only
            // null, so a present but empty setting is kept.
            var licenseServerSetting = ConfigurationManager.AppSettings[AppSettingsIdentifiers.LicenseServer];
            _baseUrl = ConfigurationManager.AppSettings[AppSettingsIdentifiers.LicenseBaseUrl];
            _amCompanyId = ConfigurationManager.AppSettings[AppSettingsIdentifiers.LicenseCompanyId];
            _globalToken = ConfigurationManager.AppSettings[AppSettingsIdentifiers.LicenseToken];
            // A missing or non-numeric RequestTimeout leaves the 10000 ms default.
            if (int.TryParse(ConfigurationManager.AppSettings[AppSettingsIdentifiers.RequestTimeout], out var timeout))
            {
                _timeout = timeout;
            }

            var licenseServer = licenseServerSetting ?? ApiUrls.ApiUrl;
            _baseUrl = _baseUrl ?? ApiUrls.Version;
            _amCompanyId = _amCompanyId ?? ApiUrls.CompanyId;

            _client = new RestClient(licenseServer)
            {
                Timeout = _timeout,
                ReadWriteTimeout = _timeout
            };
        }

        #region Login / Logout
        /// <summary>
        /// Gets the actual access token of this session
        /// </summary>
        /// <param name="personal"></param>
        /// <returns></returns>
        public string GetAccessToken(bool personal = true)
        {
            if (personal == false)
            {
                return _globalToken;
            }

            return _personalToken;
        }

        /// <summary>
        /// Checks if login credentials are still valid and updates the personal token
        /// </summary>
        /// <param name="emailAddr"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public virtual bool Login(string emailAddr, SecureString pwd)
        {
            try
            {
                // No token provider is passed, so the login request has no Authorization header.
                var request = _client.CreateJsonRequest(method: Method.POST);
                request.Resource = GetResource(Resources.Login);

                // NetworkCredential turns the SecureString into a plain string, because the JSON
                // body needs the password as text.
                request.AddJsonBody(
                    new {companyId = _amCompanyId, email = emailAddr, pwd = new NetworkCredential(string.Empty, pwd).Password});

                if (_client.Proxy != null)
                {
                    LogHelper.LogInformation("# # # # # # #");
                    LogHelper.LogInformation("# # PROXY # #");
                    LogHelper.LogInformation("# # # # # # #");

                    LogHelper.LogInformation($"_client.Proxy.GetProxy(_client.BaseUrl: {_client.Proxy?.GetProxy(_client.BaseUrl)}");
                    LogHelper.LogInformation($"_client.Proxy.Credentials: {_client.Proxy?.Credentials}");
                }

                request.Timeout = _timeout;
                request.ReadWriteTimeout = _timeout;

                IRestResponse response = null;
                var handle = new EventWaitHandle(false, EventResetMode.AutoReset);
                _client.ExecuteAsync(request, r =>
                {
                    response = r;
                    handle.Set();
                });
                // WaitOne has no time limit of its own; it returns only once the callback has
                // stored the response and set the handle.
                handle.WaitOne();

                // A proxy authentication failure shows up in the error message and is raised
                // before the status checks.
                if (!string.IsNullOrWhiteSpace(response.ErrorMessage) && response.ErrorMessage.Contains("407"))
                {
                    throw new CryptlexApiException(response.ErrorMessage);
                }

                CheckTimeout(response);

                // Any other status, such as 401, returns false and leaves the stored token and
                // credentials unchanged.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var loginResponse = JsonConvert.DeserializeObject<Login>(response.Content);

                    _personalToken = loginResponse.AccessToken;
                    _emailAddress = emailAddr;
                    _password = pwd;

                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                // The exception is written to the console and rethrown unchanged.
                Console.WriteLine(e);
                throw;
            }

        }

        /// <summary>
        /// Returns if the connection is valid
        /// </summary>
        /// <returns></returns>
        public virtual bool IsLoggedIn()
        {
            return !string.IsNullOrWhiteSpace(_personalToken);
        }

        /// <summary>
        /// Removes the personal token and logs out
        /// </summary>
        /// <returns></returns>
        public virtual bool Logout()
        {
            // Only local state is cleared; no request is sent to the server.
            _personalToken = string.Empty;
            _emailAddress = string.Empty;
            _password = new SecureString();
            return true;
        }
        #endregion

        #region Data Retrieval
        public virtual IEnumerable<Data.License> GetLicenses()
        {
            try
            {
                return ReadFullList<Data.License>(Resources.Licenses);
            }
            catch (CryptlexApiException e)
            {
                LogHelper.LogError(e.Message);
                // Only the message is carried into the new exception; it has no inner exception.
                throw new CryptlexApiException(e.Message);
            }
        }

        public virtual IEnumerable<Release> GetReleases()
        {
            try
            {
                return ReadFullList<Release>(Resources.Releases);
            }
            catch (CryptlexApiException e)
            {
                LogHelper.LogError(e.Message);
                throw new CryptlexApiException(e.Message);
            }
        }

        public virtual IEnumerable<Product> GetProducts()
        {
            try
            {
                // Products are read with the global token, so this works before Login.
                return ReadFullList<Product>(Resources.Products, false);
            }
            catch (CryptlexApiException e)
            {
                LogHelper.LogError(e.Message);
                throw new CryptlexApiException(e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Adds given web proxy for the rest client
        /// </summary>
        /// <param name="proxy"></param>
        public void ConfigureProxy(WebProxy proxy)
        {
            if (proxy != null)
            {
                // The proxy authenticates with the process's default credentials until
                // AddWebProxyCredentials replaces them.
                proxy.UseDefaultCredentials = true;
            }

            _client.Proxy = proxy;
        }

        /// <summary>
        /// Adds the given Credentials to the Webproxy of the rest client
        /// </summary>
        /// <param name="credentials"></param>
        public void AddWebProxyCredentials(ICredentials credentials)
        {
            // Needs an earlier ConfigureProxy call with a non-null proxy, because Proxy is
            // dereferenced here.
            _client.Proxy.Credentials = credentials;
        }

        public virtual string GetProductData(Guid productId, string path)
        {
            // The download uses the global token rather than the personal one.
            var request = _client.CreateJsonRequest(Method.GET, this, false);
            request.Resource = GetResource(string.Format(Resources.ProductData, productId));

            if (!Directory.Exists(path))
            {
                // Creates the parent folder of path so SaveAs can write the file there.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            
            _client.DownloadData(request).SaveAs(path);

            string dataFileContent;

            // The saved file is read back as UTF-8; if no file exists at path, an empty string is
            // returned.
            if (System.IO.File.Exists(path))
            {
                using (var fileContentReader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read),
                    Encoding.UTF8))
                {
                    dataFileContent = fileContentReader.ReadToEnd();
                }
            }
            else
            {
                return string.Empty;
            }

            return dataFileContent;
        }

        /// <summary>
        /// Protected internal so that EnsureLoggedInInterceptor can call it on the proxied
        /// instance.
        /// </summary>
        protected internal void RefreshLogin()
        {
            // Precondition: a successful Login must have stored the credentials, and they must not
            // have been cleared by Logout.
            if (string.IsNullOrWhiteSpace(_emailAddress) || _password == null || _password.Length <= 0)
            {
                LogHelper.LogError("Login must be called before it can be refresheds");
                throw new CryptlexApiException("Login must be called before it can be refreshed");
            }

            // A false result from Login is raised as an exception, and exceptions thrown by Login
            // pass through.
            if (Login(_emailAddress, _password) == false)
            {
                LogHelper.LogError("Refreshing Login failed");
                throw new CryptlexApiException("Refreshing Login failed");

            }
        }

        #region Helper Methods
        /// <summary>
        /// Example: a Pagination-Count of 250 with a page size of 100 gives 3 pages. Pages 1 to 3
        /// are requested, and the loop stops after page 3. A missing or non-numeric header counts
        /// as 0 and ends the loop after page 1.
        /// </summary>
        private IEnumerable<T> ReadFullList<T>(string resource, bool usePersonalToken = true)
        {
            var page = 1;
            var pageSize = Settings.DefaultPageSize;
            var morePagesToRead = true;
            var items = new List<T>();
            var numberOfPages = 0;

            while (morePagesToRead)
            {
                IRestResponse response = null;
                // The request is rebuilt on each pass, so a token renewed by RefreshLogin is used
                // on the retry.
                var request = _client.CreateJsonRequest(Method.GET, this, usePersonalToken);
                request.Resource = GetResource(resource);
                request.AddParameter(Parameters.Page, page);
                request.AddParameter(Parameters.Limit, pageSize);

                request.Timeout = _timeout;
                request.ReadWriteTimeout = _timeout;

                var handle = new EventWaitHandle(false, EventResetMode.AutoReset);
                _client.ExecuteAsync(request, r =>
                {
                    response = r;
                    handle.Set();
                });
                handle.WaitOne();

                // On a 401 the page counter is left unchanged, so the same page is requested again
                // with the fresh token. A new sign-in renews only the personal token, so a 401 with
                // the global token is an error like any other status.
                if (CheckAuthorization(response) == false && usePersonalToken)
                {
                    RefreshLogin();
                }
                else
                {
                    CheckTimeout(response);
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.OK:
                        {
                            // The page count is taken only from the first successful response.
                            if (numberOfPages <= 0)
                            {
                                int.TryParse(
                                    response.Headers.FirstOrDefault(x => x.Name == HttpHeaders.PaginationCount)?
                                        .Value.ToString(), out var resultAmount);

                                // This is integer ceiling division: (250 + 99) / 100 = 3, and (200
                                // + 99) / 100 = 2.
                                numberOfPages = (resultAmount + pageSize - 1) / pageSize;
                            }

                            var pageResult = JsonConvert.DeserializeObject<T[]>(response.Content);
                            items.AddRange(pageResult);

                            if (numberOfPages <= page)
                            {
                                morePagesToRead = false;
                            }

                            break;
                        }

                        case HttpStatusCode.ProxyAuthenticationRequired:
                            LogHelper.LogError(Enum.GetName(typeof(HttpStatusCode), response.StatusCode));
                            throw new CryptlexApiException(
                                Enum.GetName(typeof(HttpStatusCode), response.StatusCode));

                        default:
                            LogHelper.LogError(Enum.GetName(typeof(HttpStatusCode), response.StatusCode));
                            // This also covers a 401 sent with the global token.
                            throw new CryptlexApiException(response.ErrorMessage + " Response StatusCode: " +
                                                           Enum.GetName(typeof(HttpStatusCode), response.StatusCode));
                    }

                    // Reached only after a 200 OK, because every other case throws.
                    page++;
                }

            }

            return items;
        }

        private bool CheckAuthorization(IRestResponse response)
        {
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                LogHelper.LogError("Token expired");
                return false;
            }

            return true;
        }

        private void CheckTimeout(IRestResponse response)
        {
            // A status of 0 means no HTTP response arrived, for example after a timeout or a
            // failed connection.
            if (response.StatusCode == 0)
            {
                LogHelper.LogError("Could not connect to our authentication server.");
                throw new CryptlexApiException("Could not connect to our authentication server.");
            }
        }

        private string GetResource(string resource)
        {
            // With the default segment, "/me/licenses" becomes "/v3/me/licenses".
            return "/" + _baseUrl + resource;
        }
        #endregion
    }
}
