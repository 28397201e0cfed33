using System.Net;

using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;

using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure;

/// <summary>Plugin-owned transport to the GoDaddy API: bounds, credential, request id, timing.</summary>
/// <remarks>
/// The shared <see cref="PluginHttp"/> supplies the size bound, the same-host rule and the deadline. What stays
/// here is the GoDaddy credential shape -- <c>Authorization: sso-key key:secret</c> -- and the request id stamped
/// on every request so a viewer holding this plugin's logs can connect an operator's report to a GoDaddy-side
/// record.
/// </remarks>
internal sealed class GoDaddyHttp
{
    private const string AuthorizationScheme = "sso-key";
    private const string JsonMediaType       = "application/json";
    private const string RequestIdHeader     = "X-Request-Id";

    private readonly IPanelTransport  _transport;
    private readonly PluginHttp       _http;
    private readonly TimeSpan         _deadline;
    private readonly TimeProvider     _time;

    public GoDaddyHttp(IPanelTransport transport, TimeSpan deadline, TimeProvider time)
    {
        _transport = transport;
        _http      = new PluginHttp(time);
        _deadline  = deadline;
        _time      = time;
    }

    /// <summary>Sends one call and returns what the transport let us see.</summary>
    /// <exception cref="GoDaddyUnavailableException">The API was rate limiting, failing or could not be reached in time.</exception>
    /// <exception cref="GoDaddyUnexpectedReplyException">The answer was too long or came from another host.</exception>
    public async Task<GoDaddyHttpReply> SendAsync(
        Domain.GoDaddyConnection connection, GoDaddyCall call, CancellationToken ct)
    {
        // One id per call, 32 hex digits without hyphens, sent as the header and carried by every
        // exception this call throws.
        var requestId = Guid.NewGuid().ToString("N");
        // The send and the body read share one deadline, measured from here.
        var started   = _time.GetTimestamp();

        try
        {
            var client = _transport.CreateClient();
            using var request = Build(connection, call, requestId);
            // Disposing the response and the request on every exit, including the throws below,
            // releases the connection.
            using var response = await _http.SendAsync(client, request, Remaining(started), ct);

            // The host is checked before any status is read, so a reply from another host never
            // counts as throttling, failure or success.
            PluginHttp.EnsureFinalHost(response, connection.BaseUri);

            // Throttling and server errors are raised before the body is read, so their bodies are
            // never read.
            if (response.StatusCode == HttpStatusCode.TooManyRequests)
            {
                throw new GoDaddyUnavailableException(
                    call.Operation, GoDaddyUnavailableKind.RateLimited, (int)response.StatusCode, requestId);
            }

            if (GoDaddyStatusRanges.IsServerError(response.StatusCode))
            {
                throw new GoDaddyUnavailableException(
                    call.Operation, GoDaddyUnavailableKind.ServerError, (int)response.StatusCode, requestId);
            }

            // The read gets only what the send left: with a 30 s deadline and 28 s spent sending,
            // 2 s remain.
            var bytes = await _http.ReadBoundedAsync(
                response, GoDaddyLimits.MaxResponseBytes, Remaining(started), ct);

            // Decoded as UTF-8 whatever charset the reply declares.
            return new GoDaddyHttpReply(response.StatusCode, System.Text.Encoding.UTF8.GetString(bytes));
        }
        catch (PluginHttpException exception)
        {
            // Only PluginHttpException is translated; any other exception, cancellation included,
            // leaves unchanged.
            throw Translate(exception, call.Operation, requestId);
        }
    }

    private TimeSpan Remaining(long started)
    {
        var left = _deadline - _time.GetElapsedTime(started);
        // Past the deadline, one tick is passed rather than zero or a negative span, so the next
        // step times out at once.
        return left > TimeSpan.Zero ? left : TimeSpan.FromTicks(1);
    }

    /// <summary>
    /// Any fault not listed here, including ones added later, counts as Unreachable. Timeout and
    /// Unreachable carry no status code.
    /// </summary>
    private static Exception Translate(PluginHttpException exception, string operation, string requestId) =>
        exception.Fault switch
        {
            PluginHttpFault.ResponseTooLarge =>
                new GoDaddyUnexpectedReplyException(operation, "the answer is longer than the limit"),
            PluginHttpFault.ForeignHost =>
                new GoDaddyUnexpectedReplyException(operation, "the answer did not come from the API host"),
            PluginHttpFault.TimedOut => new GoDaddyUnavailableException(
                operation, GoDaddyUnavailableKind.Timeout, null, requestId),
            _ => new GoDaddyUnavailableException(
                operation, GoDaddyUnavailableKind.Unreachable, null, requestId),
        };

    private static HttpRequestMessage Build(Domain.GoDaddyConnection connection, GoDaddyCall call, string requestId)
    {
        var message = new HttpRequestMessage(call.Method, new Uri(connection.BaseUri, call.PathAndQuery));

        // Key and secret travel as one parameter joined by a colon: "sso-key K:S".
        message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
            AuthorizationScheme, $"{connection.Key}:{connection.Secret}");
        message.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(JsonMediaType));
        message.Headers.Add(RequestIdHeader, requestId);

        // With no body, no content and no content type are sent.
        if (call.JsonBody is not null)
        {
            message.Content = new StringContent(call.JsonBody, System.Text.Encoding.UTF8, JsonMediaType);
        }

        return message;
    }
}

/// <summary>The status line and the bounded body of one reply, as the transport delivered them.</summary>
internal sealed record GoDaddyHttpReply(HttpStatusCode Status, string Body)
{
    /// <summary>
    /// Only 2xx counts; 3xx and every 4xx, 404 included, are not success.
    /// </summary>
    public bool IsSuccess => GoDaddyStatusRanges.IsSuccess(Status);

    /// <summary>Prints the status code and the length of the body, never the body itself.</summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Status = ").Append((int)Status);
        // Length in characters, not bytes.
        builder.Append(", Body = ").Append(Body.Length).Append(" characters");
        return true;
    }
}
