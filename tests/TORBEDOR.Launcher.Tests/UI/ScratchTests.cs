using System;
using System.Security;
using System.Threading;
using TORBEDOR.Launcher.Tests.Licensing;
using TORBEDOR.Launcher.Tests.Logic;
using TORBEDOR.Launcher.UI.Events;
using TORBEDOR.Launcher.UI.ViewModels.Core;
using Xunit;
using Xunit.Abstractions;

namespace TORBEDOR.Launcher.Tests.UI
{
    [Collection(AppDataCollection.Name)]
    public class ScratchTests
    {
        private readonly ITestOutputHelper _out;
        public ScratchTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public void Scratch()
        {
            using (var launcher = new LauncherHarness())
            {
                var login = (LoginViewModel)launcher.Shell.ActiveItem;
                login.EmailAddress = LicenseServerFixture.Email;
                login.Password = LicenseServerFixture.Password;
                _out.WriteLine("errors: " + login.HasErrors);
                var s = new SecureString();
                foreach (var c in LicenseServerFixture.Password) s.AppendChar(c);
                try
                {
                    launcher.Shell.HandleAsync(new LoginEvent(LicenseServerFixture.Email, s), CancellationToken.None).GetAwaiter().GetResult();
                }
                catch (Exception e) { _out.WriteLine(e.ToString()); }
                _out.WriteLine("active: " + launcher.Shell.ActiveItem + " shown: " + string.Join(";", launcher.Dialogs.Shown));
            }
        }
    }
}
