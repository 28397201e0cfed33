/*
 * Sorts HTTP status codes into the numeric ranges the transport uses to tell a successful reply
 * from a server failure.
 */
using System.Net;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure;

/// <summary>Named HTTP status ranges used by the GoDaddy transport.</summary>
internal static class GoDaddyStatusRanges
{
    private const int FirstSuccess     = 200;
    private const int FirstRedirect    = 300;
    private const int FirstServerError = 500;

    public static bool IsSuccess(HttpStatusCode status)
    {
        var code = (int)status;

        // Only 2xx counts, so 204 succeeds but 304 does not.
        return code is >= FirstSuccess and < FirstRedirect;
    }

    /// <summary>
    /// There is no upper bound, so 503 and any nonstandard code above 599 also count.
    /// </summary>
    public static bool IsServerError(HttpStatusCode status) => (int)status >= FirstServerError;
}
