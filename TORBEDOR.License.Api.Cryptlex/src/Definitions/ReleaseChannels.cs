using System.Collections.Generic;
using TORBEDOR.License.Api.Enums;

namespace TORBEDOR.License.Api.Cryptlex.Definitions
{
    /// <summary>
    /// The release channels of the licence server ("stable", "beta", "alpha") and the release
    /// states they stand for. A channel that is named like a release state maps to that state.
    /// </summary>
    internal static class ReleaseChannels
    {
        public static readonly IReadOnlyDictionary<string, ReleaseStateEnum> States =
            new Dictionary<string, ReleaseStateEnum>(System.StringComparer.OrdinalIgnoreCase)
            {
                { "stable", ReleaseStateEnum.Production },
                { "beta", ReleaseStateEnum.Beta },
                { "alpha", ReleaseStateEnum.Development }
            };
    }
}
