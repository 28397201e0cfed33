/*
 * Builds a GoDaddyRegistrarPlugin for tests the way the host does, from in-memory settings, a null
 * logger and a transport over a single handler, and supplies a fixed connection, contact and order
 * builders that tests vary one field at a time. Settings, Connection and the default
 * GoDaddyApiHandler all use Key and Secret, so a plugin from Create() accepts its own requests
 * unless a test changes one of them.
 */
using GoDaddyApi;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application;
using Xunit;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Tests;

/// <summary>
/// Joins the plugin as the example host does: saved settings, a logger, and a transport whose clients all send
/// to one handler, by default the GoDaddy stand-in's account.
/// </summary>
internal static class PluginHarness
{
    public const string Key = "key1";

    public const string Secret = "secret1";

    /// <summary>
    /// Tests derive every connection variant from this one with with-expressions, so a change here
    /// shifts each expected outcome that depends on it.
    /// </summary>
    public static readonly RegistrarConnection Connection = new(Key, Secret, null, "192.0.2.10", false);

    public static readonly RegistrarContact Ada = new("Ada", "Lovelace", null, "ada@example.org", "+44.2071234567",
        "1 Analytical Row", null, "London", "London", "N1 1AA", "GB");

    public static readonly IReadOnlyDictionary<string, string> NoAttributes = new Dictionary<string, string>();

    /// <summary>
    /// Keys are the plugin's saved setting names; a null argument keeps the key with no value, so
    /// reading it gives null, which is how a test makes a missing secret.
    /// </summary>
    public static IConfiguration Settings(string? key = Key, string? secret = Secret, string? clientIp = "192.0.2.10",
        string? testMode = null) =>
        new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["api_username"] = key, ["api_key"] = secret, ["client_ip"] = clientIp, ["test_mode"] = testMode,
        }).Build();

    /// <summary>
    /// Null arguments fall back to the default settings and a new GoDaddyApiHandler, so plugins
    /// built without a handler never share one.
    /// </summary>
    public static GoDaddyRegistrarPlugin Create(HttpMessageHandler? handler = null, IConfiguration? settings = null) =>
        new(settings ?? Settings(), NullLogger<GoDaddyRegistrarPlugin>.Instance,
            new Transport(handler ?? new GoDaddyApiHandler(Key, Secret)));

    /// <summary>The plugin with its deadline and clock set, as only its internal constructor allows.</summary>
    public static GoDaddyRegistrarPlugin Create(HttpMessageHandler handler, TimeSpan deadline) =>
        new(Settings(), NullLogger<GoDaddyRegistrarPlugin>.Instance, new Transport(handler), deadline,
            TimeProvider.System);

    /// <summary>
    /// Both parts of the domain are set to the same name.
    /// </summary>
    public static RegistrarDomain DomainOf(string name = "example.com") => new(name, name);

    public static RegistrarDomainContext At(string name = "example.com") => new(Connection, DomainOf(name));

    /// <summary>
    /// Defaults give a one-year order with Ada as contact and two distinct nameservers, so a test
    /// changes one argument to reach one rule.
    /// </summary>
    public static RegistrarRegisterContext Order(string name = "example.com", RegistrarConnection? connection = null,
        int years = 1, RegistrarContact? contact = null, IReadOnlyList<string>? nameservers = null,
        RegistrarAgreement? agreement = null, IReadOnlyDictionary<string, string>? attributes = null) =>
        new(connection ?? Connection, name, years, contact ?? Ada, new RegistrarRoleContacts(),
            nameservers ?? ["ns1.example.net", "ns2.example.net"], false, true, agreement, attributes ?? NoAttributes);

    public static RegistrarDnsRecord Record(string host, string value, RegistrarDnsRecordType type = RegistrarDnsRecordType.A,
        int ttl = 600, int? priority = null) => new(null, type, host, value, ttl, priority);

    /// <summary>
    /// Two overloads because value-returning and plain operations return different result types;
    /// both assert only that the outcome is Done.
    /// </summary>
    public static async Task Succeeds<TValue>(Task<ValueResult<TValue, RegistrarRefusalReason>> call)
        => Assert.Equal(ResultOutcome.Done, (await call).Outcome);

    public static async Task Succeeds(Task<OperationResult<RegistrarRefusalReason>> call)
        => Assert.Equal(ResultOutcome.Done, (await call).Outcome);

    /// <summary>The panel's transport over one handler that outlives every client.</summary>
    private sealed class Transport(HttpMessageHandler handler) : IPanelTransport
    {
        /// <summary>
        /// disposeHandler false keeps the shared handler usable after each client is disposed, so
        /// its request count and any state it holds last across clients.
        /// </summary>
        public HttpClient CreateClient() => new(handler, disposeHandler: false);
    }
}

/// <summary>A handler of a test's own: answers every request with what the test gives, and counts the requests.</summary>
internal sealed class AnsweringHandler(Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> answer)
    : HttpMessageHandler
{
    public int Requests { get; private set; }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        // Counted before answering, so a request whose answer throws still counts.
        Requests++;
        return answer(request, ct);
    }
}
