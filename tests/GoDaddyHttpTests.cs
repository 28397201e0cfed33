/*
 * Drives CheckAvailabilityAsync against a handler that answers badly in one chosen way, and checks
 * which exception reaches the host. GoDaddyUnavailableException carries a Kind for transient
 * trouble, while GoDaddyUnexpectedReplyException covers replies the plugin cannot trust. A
 * separate test makes sure the caller's own cancellation is not turned into either exception.
 */
using System.Net;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Xunit;
using static Renrelia.Hostpanel.Plugins.GoDaddy.Tests.PluginHarness;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Tests;

/// <summary>How the transport turns answers with no usable outcome into the two exceptions the host sees.</summary>
public sealed class GoDaddyHttpTests
{
    /// <summary>
    /// One availability check on the harness connection, shared by every row because it holds no
    /// state.
    /// </summary>
    private static readonly RegistrarAvailabilityContext Check = new(Connection, "example.com");

    [Theory]
    [InlineData("429", "GoDaddyUnavailableException: RateLimited")]
    [InlineData("503", "GoDaddyUnavailableException: ServerError")]
    [InlineData("late", "GoDaddyUnavailableException: Timeout")]
    [InlineData("unreachable", "GoDaddyUnavailableException: Unreachable")]
    [InlineData("too long", nameof(GoDaddyUnexpectedReplyException))]
    [InlineData("foreign host", nameof(GoDaddyUnexpectedReplyException))]
    [InlineData("not json", nameof(GoDaddyUnexpectedReplyException))]
    [InlineData("refusal not documented", nameof(GoDaddyUnexpectedReplyException))]
    public async Task AnswersWithNoUsableOutcomeThrowTheTwoGoDaddyExceptions(string answer, string expected)
    {
        // The 300 ms timeout is far shorter than the 10 s delay behind "late", so that row ends as
        // a Timeout and the others answer well within it.
        var plugin = Create(new AnsweringHandler((request, ct) => Answer(answer, request, ct)),
            TimeSpan.FromMilliseconds(300));

        var thrown = await Assert.ThrowsAnyAsync<Exception>(() => plugin.CheckAvailabilityAsync(Check, default));

        // The expected text carries the Kind for an unavailable exception and only the type name
        // otherwise.
        Assert.Equal(expected, thrown is GoDaddyUnavailableException unavailable
            ? $"{nameof(GoDaddyUnavailableException)}: {unavailable.Kind}"
            : thrown.GetType().Name);
    }

    [Fact]
    public async Task TheCallersOwnCancellationGoesThroughUnchanged()
    {
        // The caller's token fires at 100 ms, well before the 30 s timeout. The exception must
        // therefore come from the caller's cancellation, not be reported as a timeout.
        var plugin = Create(new AnsweringHandler((request, ct) => Answer("late", request, ct)), TimeSpan.FromSeconds(30));
        using var cancel = new CancellationTokenSource(TimeSpan.FromMilliseconds(100));

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => plugin.CheckAvailabilityAsync(Check, cancel.Token));
    }

    private static async Task<HttpResponseMessage> Answer(string answer, HttpRequestMessage request, CancellationToken ct)
    {
        // Tying RequestMessage to the real request keeps the plugin's host check passing, so each
        // row fails only for the reason it names. The body defaults to "{}".
        HttpResponseMessage Respond(HttpStatusCode status, HttpContent? content = null) =>
            new(status) { RequestMessage = request, Content = content ?? new StringContent("{}") };

        switch (answer)
        {
            case "late":
                // The delay honours the handler's token, so cancelling the call ends it instead of
                // leaving it waiting.
                await Task.Delay(TimeSpan.FromSeconds(10), ct);
                return Respond(HttpStatusCode.OK);
            case "unreachable":
                throw new HttpRequestException("Connection refused.");
            case "foreign host":
                // The body is a well-formed availability answer, so only the request message
                // pointing at another host makes it unexpected.
                return new(HttpStatusCode.OK)
                {
                    RequestMessage = new(HttpMethod.Get, "https://elsewhere.example/v1/domains/available"),
                    Content = new StringContent("""{"available":true,"definitive":true}"""),
                };
        }

        return answer switch
        {
            "429" => Respond(HttpStatusCode.TooManyRequests),
            "503" => Respond(HttpStatusCode.ServiceUnavailable),
            "too long" => Respond(HttpStatusCode.OK, new ByteArrayContent(new byte[GoDaddyLimits.MaxResponseBytes + 1])),
            "not json" => Respond(HttpStatusCode.OK, new StringContent("<html></html>")),
            _ => Respond(HttpStatusCode.Gone, new StringContent("""{"code":"GONE"}""")),
        };
    }
}
