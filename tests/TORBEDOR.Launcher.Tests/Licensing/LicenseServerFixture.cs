using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Reflection;
using LicenseServer;
using Newtonsoft.Json.Linq;
using TORBEDOR.License.Api.Cryptlex.Services;

namespace TORBEDOR.Launcher.Tests.Licensing
{
    /// <summary>
    /// A LicenseServer stand-in on a free port of 127.0.0.1, serving a temp copy of the default
    /// data (stubs/LicenseServer/data), and the licence service created as the launcher creates
    /// it, pointed at the stand-in through its app settings.
    /// </summary>
    public sealed class LicenseServerFixture : IDisposable
    {
        public const string Email = "tester@example.test";
        public const string Password = "Test-Passw0rd!";
        public const string AccessToken = "launcher-test-token";
        public static readonly Guid LoginServiceId = new Guid("3421c0ae-6dce-42ba-b5c6-0167b2ad7f85");

        private static readonly object SettingsLock = new object();

        public LicenseServerFixture()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "LicenseServer-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseServerHost.DefaultDataFolderName), DataFolder);
            Server = new LicenseServerHost(DataFolder);
            Server.Start();
        }

        public LicenseServerHost Server { get; }

        public string DataFolder { get; }

        /// <summary>
        /// Changes the data file; the stand-in reads it on every request.
        /// </summary>
        public void EditData(Action<JObject> edit)
        {
            var dataFile = Path.Combine(DataFolder, LicenseServerHost.DefaultDataFileName);
            var data = JObject.Parse(File.ReadAllText(dataFile));
            edit(data);
            File.WriteAllText(dataFile, data.ToString());
        }

        /// <summary>
        /// Creates the service with the app settings it reads pointed at the given address (the
        /// stand-in by default). The settings are set and read under one lock, so services of
        /// parallel tests do not mix them up.
        /// </summary>
        public static CryptlexLicenseService CreateService(string baseUrl, int? requestTimeout = null)
        {
            lock (SettingsLock)
            {
                SetAppSetting("LicenseServer", baseUrl);
                SetAppSetting("LicenseBaseUrl", "v3");
                SetAppSetting("LicenseToken", AccessToken);
                SetAppSetting("RequestTimeout", requestTimeout?.ToString());

                return new CryptlexLicenseService();
            }
        }

        /// <summary>
        /// Sets an app setting of this process (null removes it). Mono builds AppSettings anew
        /// from the loaded configuration on every read, so the value goes there; .NET keeps one
        /// read-only collection, which is opened for it.
        /// </summary>
        public static void SetAppSetting(string key, string value)
        {
            var settings = ConfigurationManager.AppSettings;
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            if (system?.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(system) is Configuration configuration)
            {
                configuration.AppSettings.Settings.Remove(key);
                if (value != null)
                {
                    configuration.AppSettings.Settings.Add(key, value);
                }

                return;
            }

            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, false);
            settings[key] = value;
        }

        /// <summary>
        /// Lays the product's executable into a release package of LoginService where the product installs it (a
        /// managed program that runs until it is ended: the stand-in's exe), so that starting the product starts
        /// something real.
        /// </summary>
        public void AddProductExecutable(string release)
        {
            AddPackageFile(release, "Service/AM.LoginService.Host.exe", File.ReadAllBytes(typeof(LicenseServerHost).Assembly.Location));
        }

        /// <summary>
        /// Adds a file to a release package of LoginService and updates its checksum.
        /// </summary>
        public void AddPackageFile(string release, string name, byte[] content)
        {
            var package = Path.Combine(DataFolder, "files", "LoginService", release, $"LoginService-{release}.msi");
            File.WriteAllLines(package, File.ReadAllLines(package).Where(x => x.Length > 0)
                .Concat(new[] { $"File:{name}=" + Convert.ToBase64String(content) }).ToArray());
            var checksum = Checksum(package);
            EditData(data => data["releases"].Single(x => (string)x["version"] == release)["files"][0]["checksum"] = checksum);
        }

        /// <summary>
        /// The MD5 checksum of a file, as the licence data lists it.
        /// </summary>
        public static string Checksum(string file)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        public CryptlexLicenseService CreateService(int? requestTimeout = null)
        {
            return CreateService(Server.BaseUrl, requestTimeout);
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(DataFolder, true);
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }

            foreach (var folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
