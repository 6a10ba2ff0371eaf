/*
 * Runs each ValidationService rule on good and bad input and checks that a false result comes with
 * at least one message and a true one with none. It also shows how the environment details form
 * turns a failed server check into an error entry that disables saving, and how fixing the value
 * clears it.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using TORBEDOR.Wpf.Common.UI.Configuration;
using TORBEDOR.Wpf.Common.UI.Validations;
using TORBEDOR.Wpf.Common.UI.ViewModels.Controls.EnvironmentControls;
using Xunit;

namespace TORBEDOR.Launcher.Tests.WpfCommon
{
    /// <summary>
    /// The rules the login, proxy and environment forms call, and how a form records their messages.
    /// </summary>
    public class ValidationTests
    {
        /// <summary>
        /// The rule name selects the service method below. Spaces, underscores, dots and hyphens
        /// pass the special-character check but a semicolon fails; a backslash instance name and a
        /// comma port pass the server check but an embedded space fails.
        /// </summary>
        [Theory]
        [InlineData("Email", "user@example.test", true)]
        [InlineData("Email", "user@", false)]
        [InlineData("Email", "", false)]
        [InlineData("Password", "secret", true)]
        [InlineData("Password", "", false)]
        [InlineData("Port", "1433", true)]
        [InlineData("Port", "14a3", false)]
        [InlineData("Text", "Prod DB_1.2-a", true)]
        [InlineData("Text", "Prod;DROP", false)]
        [InlineData("Server", "db01.example.test\\SQLEXPRESS,1433", true)]
        [InlineData("Server", "db 01", false)]
        public void Rule_GivesResultAndMessages(string rule, string input, bool valid)
        {
            var service = new ValidationService();
            ICollection<string> messages;
            var result =
                rule == "Email" ? service.ValidateEmailAddress(input, out messages)
                : rule == "Password" ? service.ValidatePassword(input, out messages)
                : rule == "Port" ? service.ValidatePort(input, out messages)
                : rule == "Text" ? service.ValidateStringForSpecialCharacters(input, out messages)
                : service.ValidateServer(input, out messages);

            Assert.Equal(valid, result);
            // The message list must be empty exactly when the input is valid.
            Assert.Equal(valid, messages.Count == 0);
        }

        [Fact]
        public void EnvironmentForm_InvalidServer_RecordsErrorAndBlocksSave()
        {
            using (var dir = new TempDir())
            {
                var details = new EnvironmentDetailsControlViewModel(new EventAggregator(), new ValidationService(),
                    new RecordingDialogHandler(), null, new EnvironmentConfiguration(dir.Path), new TestPage(null))
                {
                    EnvironmentName = "Prod", EnvironmentDescription = "Production", EnvironmentDatabase = "Main",
                    EnvironmentServer = "db 01"
                };

                // Every other field is filled, so the server alone blocks saving.
                Assert.False(details.SaveIsEnabled);
                Assert.True(details.HasErrors);
                // The error is filed under the property name EnvironmentServer, where
                // INotifyDataErrorInfo bindings look for it.
                Assert.NotEmpty(details.GetErrors("EnvironmentServer").Cast<string>());

                // A valid value clears the error and enables saving again.
                details.EnvironmentServer = "db01";
                Assert.True(details.SaveIsEnabled);
                Assert.False(details.HasErrors);
            }
        }
    }
}
