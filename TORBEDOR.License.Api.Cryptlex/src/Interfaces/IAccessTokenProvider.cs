using System.Diagnostics.CodeAnalysis;

namespace TORBEDOR.License.Api.Cryptlex.Interfaces
{
    /// <summary>
    /// Defines the methods that are required for access token providers.
    /// </summary>
    /// <seealso cref="IAccessTokenProvider" />
    public interface IAccessTokenProvider
    {
        /// <summary>
        /// Gets an OAuth2 access token.
        /// </summary>
        /// <param name="personal"></param>
        /// <returns>A valid Access Token.</returns>
        string GetAccessToken(bool personal = true);
    }
}
