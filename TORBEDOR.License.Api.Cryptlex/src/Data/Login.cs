namespace TORBEDOR.License.Api.Cryptlex.Data
{
    /// <summary>
    /// Data Struture as defined and described in the Cryptlex API Reference
    /// </summary>
    public class Login
    {
        /// <summary>
        /// Bearer token
        /// </summary>
        public string AccessToken { get; set; }
    }
}
