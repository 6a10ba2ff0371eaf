// Stand-in for the licence vendor's web API: only the endpoints that the licence web API client
// (TORBEDOR.License.Api.Cryptlex) calls, answered from a JSON data file, plus the files of its data folder (product
// downloads, LatestVersion.xml). Listens on 127.0.0.1 only. It holds no licence for any account:
// the licence endpoint answers a signed-in account with an empty list, as the vendor's API answers
// an account that holds none, so the program's own no-licence paths run and nothing passes them.

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LicenseServer
{
    /// <summary>
    /// The stand-in server. Endpoints (below /{apiVersion}, "v3" unless the data names another):
    /// POST accounts/login, GET me/licenses (signed-in token; always an empty list: no account
    /// holds a licence), GET me/releases (signed-in token), GET products and GET
    /// products/{id}/product.dat (the data's accessToken). Any other GET serves the file of the
    /// data folder at that path. A request sent through it as a proxy (absolute request URL)
    /// needs the proxy credentials of the data, when it names some.
    /// </summary>
    public sealed class LicenseServerHost : IDisposable
    {
        /// <summary>
        /// Name of the data file in the data folder when no other file is given.
        /// </summary>
        public const string DefaultDataFileName = "licenseserver.json";

        /// <summary>
        /// Name of the folder beside the program that holds the default data (copied there by the build).
        /// </summary>
        public const string DefaultDataFolderName = "LicenseServerData";

        private readonly string _dataFolder;
        private readonly string _dataFile;
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, DateTime> _tokens = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentQueue<RecordedRequest> _requests = new ConcurrentQueue<RecordedRequest>();
        private Thread _thread;

        /// <summary>
        /// Creates the server for a data folder; the data file is read on every request, so it can
        /// be changed while the server runs.
        /// </summary>
        /// <param name="dataFolder">Folder whose files are served; holds the data file by default.</param>
        /// <param name="port">Port on 127.0.0.1; 0 takes a free one.</param>
        /// <param name="dataFile">Data file; default <see cref="DefaultDataFileName"/> in the data folder.</param>
        public LicenseServerHost(string dataFolder, int port = 0, string dataFile = null)
        {
            _dataFolder = Path.GetFullPath(dataFolder);
            _dataFile = Path.GetFullPath(dataFile ?? Path.Combine(_dataFolder, DefaultDataFileName));
            Port = port == 0 ? GetFreePort() : port;
            _listener.Prefixes.Add(BaseUrl);
        }

        /// <summary>
        /// The port the server listens on.
        /// </summary>
        public int Port { get; }

        /// <summary>
        /// The address of the server, e.g. http://127.0.0.1:5000/ (app setting LicenseServer).
        /// </summary>
        public string BaseUrl => $"http://127.0.0.1:{Port}/";

        /// <summary>
        /// The requests received so far.
        /// </summary>
        public IReadOnlyList<RecordedRequest> Requests => _requests.ToList();

        /// <summary>
        /// Makes every issued sign-in token invalid, as when tokens expire.
        /// </summary>
        public void ExpireTokens()
        {
            _tokens.Clear();
        }

        /// <summary>
        /// Starts listening.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "LicenseServer" };
            _thread.Start();
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }

            _listener.Close();
        }

        private static int GetFreePort()
        {
            var tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            var port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            return port;
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var rawUrl = request.RawUrl ?? string.Empty;
                var proxied = rawUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase);
                var proxyAuthorization = request.Headers["Proxy-Authorization"];
                _requests.Enqueue(new RecordedRequest(request.HttpMethod, rawUrl, proxied, proxyAuthorization, request.Headers["Authorization"]));

                var data = LoadData();
                if (proxied && !IsProxyAuthorized(data, proxyAuthorization))
                {
                    response.AddHeader("Proxy-Authenticate", "Basic realm=\"LicenseServer\"");
                    WriteJson(response, 407, new JObject { ["message"] = "Proxy authentication required." });
                    return;
                }

                Route(data, request, response);
            }
            catch (Exception exception)
            {
                try
                {
                    WriteJson(response, 500, new JObject { ["message"] = exception.Message });
                }
                catch (Exception)
                {
                    // The client is gone.
                }
            }
        }

        private void Route(JObject data, HttpListenerRequest request, HttpListenerResponse response)
        {
            var apiPrefix = "/" + ((string)data["apiVersion"] ?? "v3") + "/";
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath);

            if (!path.StartsWith(apiPrefix, StringComparison.Ordinal))
            {
                ServeFile(request, response, path);
                return;
            }

            var resource = path.Substring(apiPrefix.Length).TrimEnd('/');
            var segments = resource.Split('/');

            if (request.HttpMethod == "POST" && resource == "accounts/login")
            {
                Login(data, request, response);
            }
            else if (request.HttpMethod == "GET" && (resource == "me/licenses" || resource == "me/releases"))
            {
                if (!IsSignedIn(request))
                {
                    WriteJson(response, 401, new JObject { ["message"] = "Invalid or expired token." });
                    return;
                }

                // No account holds a licence: the licence list is always empty.
                WritePage(request, response, resource == "me/licenses"
                    ? new List<JObject>()
                    : ToArray(data["releases"]).Select(x => WithAbsoluteUrls(request, (JObject)x)).ToList());
            }
            else if (request.HttpMethod == "GET" && resource == "products")
            {
                if (!HasAccessToken(data, request))
                {
                    WriteJson(response, 401, new JObject { ["message"] = "Invalid access token." });
                    return;
                }

                WritePage(request, response, ToArray(data["products"]).Select(x => WithoutProductData((JObject)x)).ToList());
            }
            else if (request.HttpMethod == "GET" && segments.Length == 3 && segments[0] == "products" && segments[2] == "product.dat")
            {
                if (!HasAccessToken(data, request))
                {
                    WriteJson(response, 401, new JObject { ["message"] = "Invalid access token." });
                    return;
                }

                var product = ToArray(data["products"]).FirstOrDefault(x => string.Equals((string)x["id"], segments[1], StringComparison.OrdinalIgnoreCase));
                var productData = (string)product?["productData"];
                if (productData == null)
                {
                    WriteJson(response, 404, new JObject { ["message"] = "No product data." });
                    return;
                }

                Write(response, 200, "application/octet-stream", Encoding.UTF8.GetBytes(productData));
            }
            else
            {
                WriteJson(response, 404, new JObject { ["message"] = "Not found." });
            }
        }

        /// <summary>
        /// Accepts the account of the data (e-mail without regard to case, password exactly, and
        /// the company id when the data names one) and issues a new token.
        /// </summary>
        private void Login(JObject data, HttpListenerRequest request, HttpListenerResponse response)
        {
            JObject body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd()) ?? new JObject();
            }

            var account = data["account"] as JObject ?? new JObject();
            var companyId = (string)account["companyId"];
            var accepted = !string.IsNullOrEmpty((string)account["email"])
                           && string.Equals((string)body["email"], (string)account["email"], StringComparison.OrdinalIgnoreCase)
                           && (string)body["pwd"] == (string)account["password"]
                           && (string.IsNullOrEmpty(companyId) || (string)body["companyId"] == companyId);

            if (!accepted)
            {
                WriteJson(response, 400, new JObject { ["message"] = "Invalid email or password." });
                return;
            }

            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = DateTime.UtcNow;
            WriteJson(response, 200, new JObject { ["accessToken"] = token });
        }

        private bool IsSignedIn(HttpListenerRequest request)
        {
            var token = GetBearerToken(request);
            return token != null && _tokens.ContainsKey(token);
        }

        /// <summary>
        /// The product list and product data need the data's access token when it names one.
        /// </summary>
        private static bool HasAccessToken(JObject data, HttpListenerRequest request)
        {
            var accessToken = (string)data["accessToken"];
            return string.IsNullOrEmpty(accessToken) || GetBearerToken(request) == accessToken;
        }

        private static string GetBearerToken(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"];
            const string bearer = "Bearer ";
            return authorization != null && authorization.StartsWith(bearer, StringComparison.OrdinalIgnoreCase)
                ? authorization.Substring(bearer.Length).Trim()
                : null;
        }

        private static bool IsProxyAuthorized(JObject data, string proxyAuthorization)
        {
            var proxy = data["proxy"] as JObject;
            if (string.IsNullOrEmpty((string)proxy?["userName"]))
            {
                return true;
            }

            var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{proxy["userName"]}:{proxy["password"]}"));
            return proxyAuthorization == expected;
        }

        /// <summary>
        /// Pages as the vendor does: query page (from 1) and limit, the total in Pagination-Count.
        /// </summary>
        private static void WritePage(HttpListenerRequest request, HttpListenerResponse response, List<JObject> items)
        {
            var page = int.TryParse(request.QueryString["page"], out var p) && p > 0 ? p : 1;
            var limit = int.TryParse(request.QueryString["limit"], out var l) && l > 0 ? l : 10;

            response.AddHeader("Pagination-Count", items.Count.ToString());
            WriteJson(response, 200, new JArray(items.Skip((page - 1) * limit).Take(limit)));
        }

        /// <summary>
        /// File addresses relative to the data folder become addresses on this server.
        /// </summary>
        private JObject WithAbsoluteUrls(HttpListenerRequest request, JObject release)
        {
            var copy = (JObject)release.DeepClone();
            foreach (var file in ToArray(copy["files"]).OfType<JObject>())
            {
                var url = (string)file["url"];
                if (url != null && !Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    file["url"] = new Uri(new Uri(BaseUrl), string.Join("/", url.TrimStart('/').Split('/').Select(Uri.EscapeDataString))).AbsoluteUri;
                }
            }

            return copy;
        }

        private static JObject WithoutProductData(JObject product)
        {
            var copy = (JObject)product.DeepClone();
            copy.Remove("productData");
            return copy;
        }

        private void ServeFile(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            var fullPath = Path.GetFullPath(Path.Combine(_dataFolder, path.TrimStart('/')));
            if (request.HttpMethod != "GET" || !fullPath.StartsWith(_dataFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal)
                || fullPath == _dataFile || !File.Exists(fullPath))
            {
                WriteJson(response, 404, new JObject { ["message"] = "Not found." });
                return;
            }

            var contentType = fullPath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? "text/xml" : "application/octet-stream";
            Write(response, 200, contentType, File.ReadAllBytes(fullPath));
        }

        private JObject LoadData()
        {
            return JObject.Parse(File.ReadAllText(_dataFile));
        }

        private static IEnumerable<JToken> ToArray(JToken token)
        {
            return token as JArray ?? new JArray();
        }

        private static void WriteJson(HttpListenerResponse response, int status, JToken body)
        {
            Write(response, status, "application/json", Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }
    }

    /// <summary>
    /// A request as the server received it.
    /// </summary>
    public sealed class RecordedRequest
    {
        public RecordedRequest(string method, string rawUrl, bool proxied, string proxyAuthorization, string authorization)
        {
            Method = method;
            RawUrl = rawUrl;
            Proxied = proxied;
            ProxyAuthorization = proxyAuthorization;
            Authorization = authorization;
        }

        public string Method { get; }

        public string RawUrl { get; }

        /// <summary>
        /// True when the request came through the server as a proxy (absolute request URL).
        /// </summary>
        public bool Proxied { get; }

        public string ProxyAuthorization { get; }

        public string Authorization { get; }
    }
}
