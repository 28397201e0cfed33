/*
 * Checks how the registrar plugin sorts its answers: each test builds the plugin through
 * PluginHarness.Create over a chosen message handler, calls one or more operations, and compares
 * the outcome or refusal reason. Tests that must prove a refusal happens before any network
 * traffic use the shared _silent handler, then assert its request count is still zero. The others
 * run against GoDaddyApiHandler seeded with the harness key and secret, so domains and records
 * created by one call are seen by later calls on the same plugin.
 */
using System.Net;
using GoDaddyApi;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application;
using Xunit;
using static Renrelia.Hostpanel.Plugins.GoDaddy.Tests.PluginHarness;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Tests;

/// <summary>The branches the operations take before and after GoDaddy answers.</summary>
public sealed class OperationRuleTests
{
    /// <summary>
    /// Throws on every request, so a test that reaches the network fails, and its Requests count
    /// stays at zero only when every refusal came from checks made before sending; xUnit makes a
    /// new class instance per test, so the count starts fresh each time.
    /// </summary>
    private readonly AnsweringHandler _silent = new((_, _) => throw new InvalidOperationException("No request is expected."));

    /// <summary>
    /// Turns a theory's server label into a handler: one built with a different key and secret
    /// pair, one that throws HttpRequestException as a refused connection would, and for any other
    /// label the handler with the harness's own key and secret.
    /// </summary>
    private static HttpMessageHandler Server(string which) => which switch
    {
        "other account" => new GoDaddyApiHandler("other", "pair"),
        "unreachable" => new AnsweringHandler((_, _) => throw new HttpRequestException("Connection refused.")),
        _ => new GoDaddyApiHandler(Key, Secret),
    };

    /// <summary>
    /// The key goes into AccountName, so the first two rows keep the right key and vary only the
    /// server, while the third keeps the matching server and sends a key the plugin is expected to
    /// treat as unusable settings.
    /// </summary>
    [Theory]
    [InlineData("other account", Key, PanelConnectionOutcome.AccessDenied)]
    [InlineData("unreachable", Key, PanelConnectionOutcome.CouldNotConnect)]
    [InlineData("stand-in", "bad key", PanelConnectionOutcome.InvalidSettings)]
    public async Task ConnectionTestTellsDeniedUnreachableAndUnusableSettingsApart(
        string server, string key, PanelConnectionOutcome expected)
    {
        var context = new RegistrarTestConnectionContext(Connection with { AccountName = key });

        var result = await Create(Server(server)).TestConnectionAsync(context, default);

        Assert.Equal(expected, result.Outcome);
    }

    /// <summary>
    /// Status is built from saved configuration: a null secret reports NotConfigured, test_mode
    /// "true" with an IP address gives TestEnvironment, and the same mode with a host name as
    /// client_ip gives ConsentAddressMissing instead, so the address rule outranks the test-mode
    /// warning.
    /// </summary>
    [Theory]
    [InlineData("stand-in", null, "192.0.2.10", null, PluginHealth.Error, GoDaddyStatusReports.NotConfigured)]
    [InlineData("stand-in", Secret, "192.0.2.10", "true", PluginHealth.Warning, GoDaddyStatusReports.TestEnvironment)]
    [InlineData("stand-in", Secret, "panel.example.com", "true", PluginHealth.Warning, GoDaddyStatusReports.ConsentAddressMissing)]
    [InlineData("other account", Secret, "192.0.2.10", null, PluginHealth.Error, GoDaddyStatusReports.AccessDenied)]
    [InlineData("unreachable", Secret, "192.0.2.10", null, PluginHealth.Error, GoDaddyStatusReports.Unreachable)]
    public async Task StatusReportsEachOutcomeOfTheSavedSettings(
        string server, string? secret, string clientIp, string? testMode, PluginHealth health, string message)
    {
        var plugin = Create(Server(server), Settings(secret: secret, clientIp: clientIp, testMode: testMode));

        Assert.Equal(new PluginStatusReport(health, message), await plugin.GetStatusAsync(default));
    }

    /// <summary>
    /// Each order differs from a valid one in one way and is expected to be refused with its own
    /// reason; the zero request count at the end shows none of these checks needed the server.
    /// </summary>
    [Fact]
    public async Task RegisterAndTransferRefuseBadOrdersBeforeAnyRequest()
    {
        var plugin = Create(_silent);
        var noAddress = Connection with { ClientIp = null };
        // Paired with the name "bad" this agreement is expected to give ProviderRejected rather
        // than InvalidDomainName, so the agreement check runs before the name check.
        var badAgreement = new RegistrarAgreement(DateTimeOffset.UtcNow, "10.1");
        // The third argument is a single space and the transfer is expected to refuse with
        // MissingEppCode, so a blank value counts as missing.
        var transfer = new RegistrarTransferContext(Connection, "moved.com", " ", 1, Ada, new RegistrarRoleContacts(),
            false, null, NoAttributes);

        async Task<RegistrarRefusalReason?> Reason(RegistrarRegisterContext order) =>
            (await plugin.RegisterAsync(order, default)).Reason;

        // A cleared ApiKey is refused as AccessDenied, and an extended attribute the plugin does
        // not take, x-lang here, as UnsupportedExtendedAttribute.
        Assert.Equal(RegistrarRefusalReason.AccessDenied, await Reason(Order(connection: Connection with { ApiKey = null })));
        Assert.Equal(RegistrarRefusalReason.UnsupportedExtendedAttribute,
            await Reason(Order(attributes: new Dictionary<string, string> { ["x-lang"] = "en" })));
        Assert.Equal(RegistrarRefusalReason.ProviderRejected, await Reason(Order("bad", agreement: badAgreement)));
        // With ClientIp cleared and no agreement given there is no address to send, which is
        // expected to be ProviderRejected.
        Assert.Equal(RegistrarRefusalReason.ProviderRejected, await Reason(Order(connection: noAddress)));
        Assert.Equal(RegistrarRefusalReason.InvalidDomainName, await Reason(Order("bad")));
        // Eleven years is expected to give ProviderProblem rather than a name or contact reason.
        Assert.Equal(RegistrarRefusalReason.ProviderProblem, await Reason(Order(years: 11)));
        Assert.Equal(RegistrarRefusalReason.IncompleteContacts, await Reason(Order(contact: Ada with { Email = " " })));
        // The two nameservers differ only in case, so they count as repeats and are refused as
        // InvalidNameserver.
        Assert.Equal(RegistrarRefusalReason.InvalidNameserver, await Reason(Order(nameservers: ["ns1.a.com", "NS1.a.com"])));
        Assert.Equal(RegistrarRefusalReason.MissingEppCode, (await plugin.TransferAsync(transfer, default)).Reason);
        Assert.Equal(0, _silent.Requests);
    }

    [Fact]
    public async Task RegisterTakesTheBuyersOwnAgreementWhereNoAddressIsSaved()
    {
        // With no saved ClientIp the address in the buyer's agreement is used, so an order refused
        // without an agreement now completes.
        var order = Order(connection: Connection with { ClientIp = null },
            agreement: new RegistrarAgreement(DateTimeOffset.UtcNow, "2001:db8::7"));

        Assert.Equal(ResultOutcome.Done, (await Create().RegisterAsync(order, default)).Outcome);
    }

    [Fact]
    public async Task DomainReadsRefuseAnUnusableConnectionAndFindNoUnknownDomain()
    {
        var plugin = Create();

        // A null AccountName is refused as AccessDenied before the name "bad" is looked at; with a
        // usable connection, names never registered come back NotFound rather than refused.
        var denied = await plugin.GetEppCodeAsync(new(Connection with { AccountName = null }, DomainOf("bad")), default);
        Assert.Equal((ResultOutcome.Refused, RegistrarRefusalReason.AccessDenied), (denied.Outcome, denied.Reason));
        Assert.Equal(ResultOutcome.NotFound, (await plugin.GetEppCodeAsync(At("bad"), default)).Outcome);
        Assert.Equal(ResultOutcome.NotFound, (await plugin.SetRegistrarLockAsync(new(Connection, DomainOf("unknown.com"), true), default)).Outcome);
        Assert.Equal(ResultOutcome.NotFound, (await plugin.RenewAsync(new(Connection, DomainOf("unknown.com"), 1, null), default)).Outcome);
    }

    [Fact]
    public async Task SettingsAndDnsWritesRefuseWhatCannotBeWrittenBeforeAnyRequest()
    {
        // Each call is refused from its arguments alone: an empty nameserver list, an MX add and
        // an SRV delete that are expected to be NothingToDo, and a renewal of zero years.
        var plugin = Create(_silent);
        var srv = Record("_sip._tcp", "0 5 5060 sip.example.com", RegistrarDnsRecordType.Srv);

        Assert.Equal(RegistrarRefusalReason.NameserversNotSet,
            (await plugin.SetNameserversAsync(new(Connection, DomainOf(), []), default)).Reason);
        Assert.Equal(RegistrarRefusalReason.NothingToDo,
            (await plugin.AddDnsRecordAsync(new(Connection, DomainOf(), Record("@", "mx.a.com", RegistrarDnsRecordType.Mx)), default)).Reason);
        Assert.Equal(RegistrarRefusalReason.NothingToDo,
            (await plugin.DeleteDnsRecordAsync(new(Connection, DomainOf(), srv), default)).Reason);
        Assert.Equal(RegistrarRefusalReason.ProviderProblem,
            (await plugin.RenewAsync(new(Connection, DomainOf(), 0, null), default)).Reason);
        Assert.Equal(0, _silent.Requests);
    }

    [Fact]
    public async Task UpdateOfAGoneRecordIsAlreadyDoneWhenTheUpdateIsHeldAndElseNotFound()
    {
        var plugin = Create();
        await Succeeds(plugin.RegisterAsync(Order(), default));
        await Succeeds(plugin.AddDnsRecordAsync(new(Connection, DomainOf(), Record("web", "192.0.2.2")), default));
        // The first record was never added and the second equals the one just stored, so the retry
        // reports AlreadyDone; changing Updated to a value not stored turns the same retry into
        // NotFound.
        var retry = new RegistrarDnsRecordUpdateContext(Connection, DomainOf(), Record("www", "192.0.2.1"),
            Record("web", "192.0.2.2"));

        Assert.Equal(ResultOutcome.AlreadyDone, (await plugin.UpdateDnsRecordAsync(retry, default)).Outcome);
        Assert.Equal(ResultOutcome.NotFound,
            (await plugin.UpdateDnsRecordAsync(retry with { Updated = Record("web", "192.0.2.3") }, default)).Outcome);
    }

    [Fact]
    public async Task ListingPagesByTheLastNameOfAFullPageAndRefusesACursorThatIsNoName()
    {
        var plugin = Create();
        // 101 domains make exactly one spill past a full first page of 100, and the zero-padded
        // names keep text order equal to number order.
        foreach (int n in Enumerable.Range(0, 101))
        {
            await Succeeds(plugin.RegisterAsync(Order($"d{n:000}.com"), default));
        }

        // The first page's NextCursor is its last name, and passing it back yields only the names
        // after it; a cursor that is not a domain name is refused as CouldNotBeEncoded.
        var first = (await plugin.ListDomainsAsync(new(Connection, null), default)).Value!;
        var second = (await plugin.ListDomainsAsync(new(Connection, first.NextCursor), default)).Value!;

        Assert.Equal((100, "d099.com"), (first.Domains.Count, first.NextCursor));
        Assert.Equal(["d100.com"], second.Domains.Select(row => row.Domain.Name));
        Assert.Null(second.NextCursor);
        Assert.Equal(RegistrarRefusalReason.CouldNotBeEncoded,
            (await plugin.ListDomainsAsync(new(Connection, "not a name"), default)).Reason);
    }

    [Fact]
    public async Task SuggestionsDropRepeatedAndUnusableNamesBeforeTheLimitAndSkipABlankQuery()
    {
        // The reply holds a case-only repeat and an unusable name ahead of b.com and c.com; with a
        // limit of 2 the result is a.com and b.com, so filtering happens before the limit.
        var handler = new AnsweringHandler((request, _) => Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
        {
            RequestMessage = request,
            Content = new StringContent("""[{"domain":"a.com"},{"domain":"A.com"},{"domain":"bad"},{"domain":"b.com"},{"domain":"c.com"}]"""),
        }));
        var plugin = Create(handler);

        var named = await plugin.GetSuggestionsAsync(new(Connection, "a", [], 2), default);
        // A blank query is expected to return an empty Done result without sending, leaving the
        // handler's count at the one request from the named query.
        var blank = await plugin.GetSuggestionsAsync(new(Connection, " ", [], 2), default);

        Assert.Equal(["a.com", "b.com"], named.Value!.Select(suggestion => suggestion.Name));
        Assert.Equal((ResultOutcome.Done, 0, 1), (blank.Outcome, blank.Value!.Count, handler.Requests));
    }
}
