using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using TORBEDOR.Launcher.Logic.Configuration;
using TORBEDOR.Launcher.Logic.Interfaces;
using TORBEDOR.Launcher.Logic.Services;
using TORBEDOR.Launcher.Tests.Licensing;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.Tests.PluginsKitsUpdate;
using TORBEDOR.Launcher.Tests.WpfCommon;
using TORBEDOR.Launcher.UI.Base;
using TORBEDOR.Launcher.UI.ViewModels;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using TORBEDOR.Launcher.UI.ViewModels.ProductList;
using TORBEDOR.License.Api.Interfaces;
using TORBEDOR.Wpf.Common.UI.Base;
using TORBEDOR.Wpf.Common.UI.Validations;
using Xunit;

namespace TORBEDOR.Launcher.Tests.UI
{
    /// <summary>
    /// The launcher's shell as TrayViewModel builds it from the services TORBEDOR.Launcher.UI's App creates (TrayViewModel itself, a
    /// WPF tray, is not created): the licence service pointed at the LicenseServer stand-in, the update repository
    /// at the stand-in's Launcher/ folder, and the WPF parts replaced at the seams where they are handed in: the
    /// window manager shows no window, the dialog handler records, and Caliburn's UI thread is the calling thread.
    /// Fresh application data and Windows Installer state for each test.
    /// </summary>
    internal sealed class LauncherHarness : IDisposable
    {
        private readonly IPlatformProvider _previousPlatform = PlatformProvider.Current;

        public LauncherHarness()
        {
            PlatformProvider.Current = new CallingThreadPlatform();
            AppData = new AppDataScope();
            Workspace = new Workspace();
            Server = new LicenseServerFixture();
            // The launcher configuration file as the configuration creates it on the first start.
            Assert.False(new DevelopmentConfiguration().SectionExists);
            Workspace.EnableDevelopmentSection(AppData.ConfigurationDirectory).UseTestRepoForMainUpdates = true;
            // The Development settings of README's try, pointed at the stand-in's data (its Launcher/ folder).
            new DevelopmentConfiguration().TestRepoForMainUpdatesUrl = Server.Server.BaseUrl + "Launcher/";
            new DevelopmentConfiguration().ComponentProductCodesUrl = Server.Server.BaseUrl + "Launcher/ProductCodes/RPA_Components_ProductCodes.csv";
            new DevelopmentConfiguration().VcRedistX64Url = Server.Server.BaseUrl + "ExternalComponents/VC2010/vcredist_x64.exe";
            new DevelopmentConfiguration().VcRedistX86Url = Server.Server.BaseUrl + "ExternalComponents/VC2010/vcredist_x86.exe";
            new SettingsConfiguration().InstallationPath = Workspace.Combine("Programs");

            LicenseService = Server.CreateService();
            LauncherService = new LauncherService(LicenseService);
            Shell = new ShellViewModel(EventAggregator, LauncherService, new ValidationService(),
                Dialogs, WindowManager, LicenseService);
        }

        public AppDataScope AppData { get; }

        public Workspace Workspace { get; }

        public LicenseServerFixture Server { get; }

        public EventAggregator EventAggregator { get; } = new EventAggregator();

        public ILicenseService LicenseService { get; }

        public LauncherService LauncherService { get; }

        public RecordingDialogHandler Dialogs { get; } = new RecordingDialogHandler();

        public NoWindowManager WindowManager { get; } = new NoWindowManager();

        public ShellViewModel Shell { get; }

        /// <summary>
        /// Signs in from the login page the shell opened, as its Login button does, and waits for the page that
        /// follows (null when the login page stays).
        /// </summary>
        public ProductListViewModel SignIn(string password = LicenseServerFixture.Password)
        {
            var login = (LoginViewModel)Shell.ActiveItem;
            login.EmailAddress = LicenseServerFixture.Email;
            login.Password = password;
            login.Login();
            Wait.Until(() => Shell.ActiveItem is ProductListViewModel || Dialogs.Shown.Count > 0);
            return Shell.ActiveItem as ProductListViewModel;
        }

        /// <summary>
        /// The locator the shell built (its services are static; a new locator drops them, so they are registered
        /// again), as the pages hand it to the view models they create.
        /// </summary>
        public LauncherServiceLocator Locator()
        {
            var locator = new LauncherServiceLocator();
            locator.Register<IEventAggregator>(EventAggregator);
            locator.Register<IValidationService>(new ValidationService());
            locator.Register<IDialogHandler>(Dialogs);
            locator.Register<IWindowManager>(WindowManager);
            locator.Register<ILauncherService>(LauncherService);
            locator.Register(LicenseService);
            return locator;
        }

        /// <summary>
        /// Adds a plug-in of LoginService to the licence data (or, when it is listed, a release listed after its
        /// others), with one release whose zip holds the plug-in folder.
        /// </summary>
        public void AddPlugin(string displayName, string directory, string version)
        {
            var fileName = $"{directory}_{version}.zip";
            Directory.CreateDirectory(Path.Combine(Server.DataFolder, "files", directory, version));
            var zip = Workspace.WritePluginZip(Path.Combine(Server.DataFolder, "files", directory, version, fileName), directory, displayName, version);
            Server.EditData(data =>
            {
                var pluginId = (string)data["products"].FirstOrDefault(x => (string)x["name"] == directory)?["id"];
                if (pluginId == null)
                {
                    pluginId = Guid.NewGuid().ToString();
                    ((JArray)data["products"]).Add(JObject.FromObject(new
                    {
                        id = pluginId, name = directory, displayName, description = displayName + " for tests",
                        metadata = new[] { new { key = "ParentProduct", value = LicenseServerFixture.LoginServiceId.ToString() } }
                    }));
                }

                ((JArray)data["releases"]).Add(JObject.FromObject(new
                {
                    id = Guid.NewGuid().ToString(), productId = pluginId, channel = "stable", version,
                    files = new[] { new { id = Guid.NewGuid().ToString(), name = fileName, url = $"files/{directory}/{version}/{fileName}", size = new FileInfo(zip).Length, checksum = LicenseServerFixture.Checksum(zip) } }
                }));
            });
        }

        public void Dispose()
        {
            Shell.TopBarViewModel.Dispose();
            Server.Dispose();
            Workspace.Dispose();
            AppData.Dispose();
            PlatformProvider.Current = _previousPlatform;
        }

        /// <summary>
        /// Runs Caliburn's UI-thread work on the calling thread, in order, as the dispatcher does.
        /// </summary>
        private sealed class CallingThreadPlatform : DefaultPlatformProvider
        {
            public override Task OnUIThreadAsync(Func<Task> action)
            {
                return action();
            }
        }
    }

    /// <summary>
    /// The launcher's window manager without windows: it records the model it is asked to show.
    /// </summary>
    internal sealed class NoWindowManager : LauncherWindowManager
    {
        public object Shown { get; private set; }

        public override void ShowWindow(object rootModel)
        {
            Shown = rootModel;
        }
    }
}
