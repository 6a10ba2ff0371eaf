namespace TORBEDOR.Launcher.Logic.Definitions
{
    /// <summary>
    /// The numeric form and the enum-name form cover both ways a 407 can show up in an error
    /// message.
    /// </summary>
    public class Exceptions
    {
        /// <summary>
        /// Represent HTTP 407 Proxy Authentication Required
        /// </summary>
        public const string ProxyAuthenticationRequiredId = "407";
        /// <summary>
        /// Represent HTTP 407 Proxy Authentication Required
        /// </summary>
        public const string ProxyAuthenticationRequiredStatusCode = "ProxyAuthenticationRequired";
    }
}
