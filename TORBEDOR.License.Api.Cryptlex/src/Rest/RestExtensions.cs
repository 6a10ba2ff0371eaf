/*
 * Builds RestSharp requests that accept JSON and send a JSON content type. When a token provider
 * is given and returns a non-blank token, the request also carries a bearer Authorization header;
 * the personalToken flag chooses which token the provider returns.
 */
using TORBEDOR.License.Api.Cryptlex.Definitions;
using TORBEDOR.License.Api.Cryptlex.Interfaces;
using RestSharp;

namespace TORBEDOR.License.Api.Cryptlex.Rest
{
    internal static class RestExtensions
    {
        internal static RestRequest CreateJsonRequest(this RestClient client, Method method = Method.GET, IAccessTokenProvider accessTokenProvider = null, bool personalToken = true)
        {
            var request = new RestRequest();

            request.AddHeader("Accept", "application/json, text/plain, */*");
            request.AddHeader("Content-Type", "application/json");
            request.Method = method;
            
            if (accessTokenProvider != null)
            {
                var accessToken = accessTokenProvider.GetAccessToken(personalToken);
                // A null or blank token, such as an unset global token or a personal token before
                // Login, leaves the request with no Authorization header.
                if (!string.IsNullOrWhiteSpace(accessToken))
                {
                    request.AddHeader("Authorization", "Bearer " + accessToken);
                }
            }

            return request;
        }
    }
}
