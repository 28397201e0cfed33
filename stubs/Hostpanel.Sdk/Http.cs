// Stands in for the hosting panel's SDK (Hostpanel.Sdk), which cannot be had here: only what the plugin calls.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>
/// The panel's shared HTTP rules for plugins: a deadline on the plugin's clock, a bound on the body, and the
/// rule that an answer must come from the host it was asked of.
/// </summary>
public sealed class PluginHttp
{
    private readonly TimeProvider _time;

    public PluginHttp(TimeProvider time) => _time = time;

    /// <summary>Sends the request and gives the response once its headers are in, within the timeout.</summary>
    /// <exception cref="PluginHttpException">The deadline passed, or no connection could be made.</exception>
    public async Task<HttpResponseMessage> SendAsync(
        HttpClient client, HttpRequestMessage request, TimeSpan timeout, CancellationToken ct)
    {
        using var timed = new CancellationTokenSource(timeout, _time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timed.Token);
        try
        {
            // Headers only, so the body is left for ReadBoundedAsync to read within its bound.
            return await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token);
        }
        catch (Exception exception) when (Fault(exception, ct) is { } fault)
        {
            throw new PluginHttpException(fault, exception);
        }
    }

    /// <summary>Refuses a response whose final request went to another scheme, host or port than the base.</summary>
    /// <exception cref="PluginHttpException">With ForeignHost.</exception>
    public static void EnsureFinalHost(HttpResponseMessage response, Uri baseUri)
    {
        // After a redirect the response carries the last request, so its address is where the answer came from.
        Uri? final = response.RequestMessage?.RequestUri;
        if (final is null || Uri.Compare(final, baseUri, UriComponents.SchemeAndServer, UriFormat.UriEscaped,
                StringComparison.OrdinalIgnoreCase) != 0)
        {
            throw new PluginHttpException(PluginHttpFault.ForeignHost);
        }
    }

    /// <summary>Reads the whole body, at most <paramref name="maxBytes"/> bytes, within the timeout.</summary>
    /// <exception cref="PluginHttpException">The body is longer than the bound, or the deadline passed.</exception>
    public async Task<byte[]> ReadBoundedAsync(
        HttpResponseMessage response, int maxBytes, TimeSpan timeout, CancellationToken ct)
    {
        // A declared length past the bound is refused before a byte is read.
        if (response.Content.Headers.ContentLength > maxBytes)
        {
            throw new PluginHttpException(PluginHttpFault.ResponseTooLarge);
        }

        using var timed = new CancellationTokenSource(timeout, _time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timed.Token);
        try
        {
            await using var stream = await response.Content.ReadAsStreamAsync(linked.Token);
            using var body = new MemoryStream();
            var chunk = new byte[16 * 1024];
            int read;
            while ((read = await stream.ReadAsync(chunk, linked.Token)) > 0)
            {
                // The count is checked as the bytes come, so an undeclared long body stops at the bound.
                if (body.Length + read > maxBytes)
                {
                    throw new PluginHttpException(PluginHttpFault.ResponseTooLarge);
                }

                body.Write(chunk, 0, read);
            }

            return body.ToArray();
        }
        catch (Exception exception) when (Fault(exception, ct) is { } fault)
        {
            throw new PluginHttpException(fault, exception);
        }
    }

    /// <summary>
    /// A cancellation the caller did not ask for is the deadline; a failed connection is unreachable. The
    /// caller's own cancellation, and anything else, goes through unchanged.
    /// </summary>
    private static PluginHttpFault? Fault(Exception exception, CancellationToken ct) => exception switch
    {
        OperationCanceledException when !ct.IsCancellationRequested => PluginHttpFault.TimedOut,
        HttpRequestException or IOException => PluginHttpFault.Unreachable,
        _ => null,
    };
}

/// <summary>A plugin's HTTP exchange that gave no usable answer, and why.</summary>
public sealed class PluginHttpException : Exception
{
    public PluginHttpException(PluginHttpFault fault, Exception? inner = null)
        : base($"The HTTP exchange failed: {fault}.", inner) => Fault = fault;

    public PluginHttpFault Fault { get; }
}
