/*
 * Fixed web addresses the launcher opens for release notes, password reset, trial sign-up,
 * account, customer portal, third-party licenses and launcher download.
 */
namespace TORBEDOR.Launcher.UI.Definitions
{
    public class Urls
    {
        /// <summary>
        /// Verbatim strings; the @ prefix changes nothing here because they contain no escapes.
        /// </summary>
        public const string ReleaseNotesHyperlink =
            @"https://support.rpa-vendor.example/hc/en-us/sections/360000367717-Release-History";

        public const string ForgotPasswordUrl = @"https://portal.rpa-vendor.example/#/forgotpassword";
        public const string SignUpForTrialUrl = @"https://trial.rpa-vendor.example/free-trial";
        public const string AccountUrl = @"https://portal.rpa-vendor.example/#/profile";
        public const string CustomerPortal = @"https://portal.rpa-vendor.example/";
        public const string ThirdPartyLicenseUrl = @"https://docs.rpa-vendor.example/RPA/en_US/TPL/RPA_TPL.htm";
        public const string LauncherDownloadLink = @"http://www.rpa-vendor.example/launcher";
    }
}
