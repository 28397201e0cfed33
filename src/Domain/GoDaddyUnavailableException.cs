using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// Thrown where the SDK's void contract has nothing an operator could use to act on: that GoDaddy's
/// answer to a call that acts on a domain did not arrive, so no outcome exists for it at all.
/// </summary>
internal sealed class GoDaddyUnavailableException : Exception
{
    public GoDaddyUnavailableException(string operation, GoDaddyUnavailableKind kind, int? status, string requestId)
        : base(Describe(operation, status, requestId))
    {
        // Kind is kept out of the message text, so callers read it from the property.
        Kind = kind;
    }

    public GoDaddyUnavailableKind Kind { get; }

    /// <summary>
    /// A status means an HTTP answer came back without a usable outcome; none means nothing came
    /// back. The request id stays in both for tracing.
    /// </summary>
    private static string Describe(string operation, int? status, string requestId) => status is { } code
        ? $"GoDaddy answered {operation} with HTTP {code} and the result is not known (request {requestId})."
        : $"GoDaddy gave no answer to {operation} and the result is not known (request {requestId}).";
}
