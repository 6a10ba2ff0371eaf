// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Global

namespace TORBEDOR.Launcher.UI.Definitions
{
    public class ViewTitles
    {
        /// <summary>
        /// Upper-case view titles; this one keeps a leading space as part of its text.
        /// </summary>
        public const string ProductListView = " MY APPS & TOOLS";
        public const string ProductDetailsView = "DETAILS";
        public const string SettingsView = "SETTINGS";
        public const string ProxySettingsView = "PROXY SETTINGS";
        public const string Environment = "ENVIRONMENT";

    }
}
