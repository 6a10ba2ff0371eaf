// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

namespace TORBEDOR.Launcher.UI.Definitions;

/// <summary>
/// Texts for the Rollout-Kit wizard: step headers, step instructions, a validation message and
/// button captions.
/// </summary>
internal class RollOutKit
{
    internal class Header
    {
        public const string SoftwareSelection = "Version Selection";
        public const string Parameters = "Parameters";
        public const string Download = "Download";
        public const string Finish = "WE ARE READY";
        public const string RolloutKit = "Rollout-Kit";
        public const string DownloadFailed = "DOWNLOAD FAILED";
    }

    internal class Instructions
    {
        /// <summary>
        /// This text and Parameters end with the vertical-tab character U+000B, which is part of
        /// the string.
        /// </summary>
        public const string SoftwareSelection =
            "Select the products to include in your Rollout-Kit. Its also possible to include older product versions. \u000B";

        public const string Parameters =
            "For which environment should we create your Rollout-Kit? Please also define the default installation folder for your products. \u000B";

        public const string Finish = "The Rollout-Kit is ready for you. Press finish to complete the wizard.";
        public const string Failed = "The Rollout-Kit download failed, press close and retry the download.";

        /// <summary>
        /// Shown when products could not be downloaded because of proxy settings.
        /// </summary>
        public const string ProxyAuthenticationRequired =
            "Sorry, we could not download your products due to your proxy settings. Restart the application and enter your proxy settings  during the login.";
    }

    internal class ErrorMessage
    {
        /// <summary>
        /// Shown when no product has been selected.
        /// </summary>
        public const string NoProductSelected = "You must select at least one product";
    }

    /// <summary>
    /// Upper-case button captions.
    /// </summary>
    internal class Content
    {
        public const string Finish = "FINISH";
        public const string Close = "CLOSE";
    }
}
