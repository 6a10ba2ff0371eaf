namespace TORBEDOR.Launcher.Util.Session
{
    /// <summary>
    /// State that lasts for one run of the launcher.
    /// </summary>
    public static class SessionManager
    {
        /// <summary>
        /// Whether the update dialog was shown in this run.
        /// </summary>
        public static bool UpdateDialogShown { get; set; }
    }
}
