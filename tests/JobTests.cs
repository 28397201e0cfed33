/*
 * Runs each registrar job of GoDaddyRegistrarPlugin end to end over the in-memory GoDaddy account
 * from the harness. Jobs are chained so that later calls read what earlier ones wrote. Most tests
 * repeat a write to show the plugin answers AlreadyDone once the account already matches. The last
 * two use a handler that throws on any request, and its request count proves those jobs make no
 * call.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application;
using Xunit;
using static Renrelia.Hostpanel.Plugins.GoDaddy.Tests.PluginHarness;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Tests;

/// <summary>One test a job of the plugin, through its public constructor over the GoDaddy stand-in.</summary>
public sealed class JobTests
{
    /// <summary>
    /// xUnit builds a new JobTests for every test, so no test sees a plugin or account changed by
    /// another.
    /// </summary>
    private readonly GoDaddyRegistrarPlugin _plugin = Create();

    /// <summary>
    /// Registers one name with the harness order and fails the test unless the result succeeds.
    /// </summary>
    private Task Registered(string name = "example.com") => Succeeds(_plugin.RegisterAsync(Order(name), default));

    [Fact]
    public async Task TestConnectionReachesTheAccount()
    {
        var result = await _plugin.TestConnectionAsync(new RegistrarTestConnectionContext(Connection), default);

        Assert.Equal(PanelConnectionOutcome.Connected, result.Outcome);
    }

    [Fact]
    public async Task StatusIsOkForWorkingProductionSettings()
    {
        var report = await _plugin.GetStatusAsync(default);

        Assert.Equal(new PluginStatusReport(PluginHealth.Ok, GoDaddyStatusReports.Live), report);
    }

    [Fact]
    public async Task AvailabilityEndsWhenTheNameIsRegistered()
    {
        // The mixed-case name is asked both times, so availability follows the held lower-case
        // name regardless of case.
        var context = new RegistrarAvailabilityContext(Connection, "Example.COM");

        Assert.True((await _plugin.CheckAvailabilityAsync(context, default)).Value!.Available);
        await Registered();
        Assert.False((await _plugin.CheckAvailabilityAsync(context, default)).Value!.Available);
    }

    [Fact]
    public async Task SuggestionsComeFromTheQueryUnderTheTldsAskedAtMostTheLimit()
    {
        var context = new RegistrarSuggestionsContext(Connection, " blue shoes ", ["net"], 2);

        var result = await _plugin.GetSuggestionsAsync(context, default);

        Assert.Equal(["blueshoes.net", "blue-shoes.net"], result.Value!.Select(suggestion => suggestion.Name));
    }

    [Fact]
    public async Task RegisterBuysTheDomainOnceAndAnswersAlreadyDoneAfter()
    {
        var first = await _plugin.RegisterAsync(Order(contact: Ada with { Organization = " ", Country = "gb" }), default);
        // The second purchase meets a name already held, and the plugin reports that as
        // AlreadyDone with the domain's name rather than as a refusal.
        var again = await _plugin.RegisterAsync(Order(), default);

        Assert.Equal(ResultOutcome.Done, first.Outcome);
        Assert.Equal(ResultOutcome.AlreadyDone, again.Outcome);
        Assert.Equal("example.com", again.Value!.DomainName);
        // The contact is sent as GoDaddy reads it: no blank organization, the country upper-case.
        Assert.Equal(Ada, (await _plugin.GetContactAsync(At(), default)).Value);
        var listed = new RegistrarNameserversContext(Connection, DomainOf(), ["ns2.example.net", "ns1.example.net"]);
        // AlreadyDone shows the registration already set these two servers, compared without
        // regard to their order.
        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.SetNameserversAsync(listed, default)).Outcome);
    }

    [Fact]
    public async Task TransferStartsWithTheCodeAndTheDomainShowsPending()
    {
        var context = new RegistrarTransferContext(Connection, "moved.com", " EPP-123 ", 1, Ada with { Country = "gb" },
            new RegistrarRoleContacts(), false, null, NoAttributes);

        await Succeeds(_plugin.TransferAsync(context, default));

        var state = await _plugin.CheckDomainActiveAsync(At("moved.com"), default);
        Assert.True(state.Value!.Pending);
        Assert.Equal(Ada, (await _plugin.GetContactAsync(At("moved.com"), default)).Value);
    }

    [Fact]
    public async Task RenewExtendsTheTermAndAnswersAlreadyDoneWhenTheExpiryCoversIt()
    {
        await Registered();
        var paidThrough = (await _plugin.CheckDomainActiveAsync(At(), default)).Value!.ExpiresAt!.Value;
        var renewal = new RegistrarRenewContext(Connection, DomainOf(), 2, paidThrough);

        await Succeeds(_plugin.RenewAsync(renewal, default));

        Assert.Equal(paidThrough.AddYears(2), (await _plugin.CheckDomainActiveAsync(At(), default)).Value!.ExpiresAt);
        // Repeating the same renewal finds an expiry already two years past paidThrough, so
        // nothing is renewed again.
        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.RenewAsync(renewal, default)).Outcome);
    }

    [Fact]
    public async Task DomainStateGivesTheNameTheExpiryAndNotPending()
    {
        await Registered();

        var order = (await _plugin.CheckDomainActiveAsync(At(), default)).Value!;

        Assert.Equal(("example.com", false), (order.DomainName, order.Pending));
        Assert.InRange(order.ExpiresAt!.Value, DateTimeOffset.UtcNow.AddYears(1).AddMinutes(-1),
            DateTimeOffset.UtcNow.AddYears(1));
    }

    [Fact]
    public async Task ListDomainsGivesThePageInNameOrderAndNoCursorAtTheEnd()
    {
        await Registered("zeta.com");
        await Registered("alpha.com");

        var page = (await _plugin.ListDomainsAsync(new RegistrarDomainListContext(Connection, null), default)).Value!;

        Assert.Equal(["alpha.com", "zeta.com"], page.Domains.Select(row => row.Domain.Name));
        // Two domains fit in one page, so there is no cursor to a next one.
        Assert.Null(page.NextCursor);
    }

    [Fact]
    public async Task OutgoingTransferUnlocksTheDomain()
    {
        await Registered();

        // A registration leaves the domain locked, so this call has an unlock to write. After it,
        // both a second transfer and an explicit unlock find nothing left to change.
        await Succeeds(_plugin.InitiateOutgoingTransferAsync(At(), default));

        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.InitiateOutgoingTransferAsync(At(), default)).Outcome);
        Assert.Equal(ResultOutcome.AlreadyDone,
            (await _plugin.SetRegistrarLockAsync(new(Connection, DomainOf(), false), default)).Outcome);
    }

    [Fact]
    public async Task EppCodeIsTheDomainsAuthCode()
    {
        await Registered();

        var code = (await _plugin.GetEppCodeAsync(At(), default)).Value!.Code;

        Assert.Matches("^[0-9A-F]{16}$", code);
    }

    [Fact]
    public async Task NameserversAreWrittenWholeAndAlreadyDoneOnceListed()
    {
        await Registered();
        var context = new RegistrarNameserversContext(Connection, DomainOf(), ["NS3.Example.org.", "ns4.example.org"]);

        await Succeeds(_plugin.SetNameserversAsync(context, default));

        // The written servers are normalized, so the reversed, lower-case list matches what is
        // held.
        var reversed = context with { Nameservers = ["ns4.example.org", "ns3.example.org"] };
        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.SetNameserversAsync(reversed, default)).Outcome);
    }

    [Fact]
    public async Task AutoRenewSwitchesAndAlreadyDoneWhenItMatches()
    {
        await Registered();
        var off = new RegistrarFlagContext(Connection, DomainOf(), false);

        // The first call writes the change; the repeat finds auto-renew already off.
        await Succeeds(_plugin.SetAutoRenewAsync(off, default));

        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.SetAutoRenewAsync(off, default)).Outcome);
    }

    [Fact]
    public async Task RegistrarLockUnlocksAndLocksAgain()
    {
        await Registered();
        var unlock = new RegistrarFlagContext(Connection, DomainOf(), false);

        await Succeeds(_plugin.SetRegistrarLockAsync(unlock, default));
        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.SetRegistrarLockAsync(unlock, default)).Outcome);
        await Succeeds(_plugin.SetRegistrarLockAsync(unlock with { Enabled = true }, default));
        // Locked again, so an outgoing transfer has an unlock to write.
        await Succeeds(_plugin.InitiateOutgoingTransferAsync(At(), default));
    }

    [Fact]
    public async Task WhoisPrivacyIsAlreadyDoneWhenItMatchesAndNeverWritten()
    {
        await Registered();
        var context = new RegistrarFlagContext(Connection, DomainOf(), false);

        // A new registration has privacy off, so asking for off matches. Turning it on is answered
        // NotSupported, because the plugin never writes privacy.
        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.SetWhoisPrivacyAsync(context, default)).Outcome);
        Assert.Equal(ResultOutcome.NotSupported,
            (await _plugin.SetWhoisPrivacyAsync(context with { Enabled = true }, default)).Outcome);
    }

    [Fact]
    public async Task ContactReadsTheRegistrant()
    {
        await Registered();

        Assert.Equal(Ada, (await _plugin.GetContactAsync(At(), default)).Value);
    }

    [Fact]
    public async Task SetContactWritesEveryRoleAndAlreadyDoneWhenHeld()
    {
        await Registered();
        var grace = Ada with { FirstName = "Grace", LastName = "Hopper", Organization = "  " };
        var context = new RegistrarContactContext(Connection, DomainOf(), grace, new RegistrarRoleContacts(), NoAttributes);

        await Succeeds(_plugin.SetContactAsync(context, default));

        // A blank organization is sent as none, so it reads back as null.
        Assert.Equal(grace with { Organization = null }, (await _plugin.GetContactAsync(At(), default)).Value);
        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.SetContactAsync(context, default)).Outcome);
    }

    [Fact]
    public async Task DnsRecordsAreTheZone()
    {
        await Registered();
        await Succeeds(_plugin.AddDnsRecordAsync(new(Connection, DomainOf(), Record("@", "192.0.2.1")), default));

        var records = (await _plugin.GetDnsRecordsAsync(At(), default)).Value!;

        // The zone holds only the one added record, read back equal to what was sent.
        Assert.Equal([Record("@", "192.0.2.1")], records);
    }

    [Fact]
    public async Task AddDnsRecordAddsOnceAndAlreadyDoneWhenPresent()
    {
        await Registered();
        var mail = Record("@", "mail.example.com", RegistrarDnsRecordType.Mx, 0, 10);
        var context = new RegistrarDnsRecordContext(Connection, DomainOf(), mail);

        await Succeeds(_plugin.AddDnsRecordAsync(context, default));

        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.AddDnsRecordAsync(context, default)).Outcome);
        Assert.Equal([mail with { Ttl = 3600 }], (await _plugin.GetDnsRecordsAsync(At(), default)).Value!);
    }

    [Fact]
    public async Task UpdateDnsRecordReplacesInASetAndMovesAcrossSets()
    {
        await Registered();
        await Succeeds(_plugin.AddDnsRecordAsync(new(Connection, DomainOf(), Record("www", "192.0.2.1")), default));
        var inSet = new RegistrarDnsRecordUpdateContext(Connection, DomainOf(), Record("www", "192.0.2.1"),
            Record("www", "192.0.2.2"));
        var acrossSets = inSet with { Current = Record("www", "192.0.2.2"), Updated = Record("web", "192.0.2.2") };

        // Same type and name, so only the value changes within the www set.
        await Succeeds(_plugin.UpdateDnsRecordAsync(inSet, default));
        Assert.Equal([Record("www", "192.0.2.2")], (await _plugin.GetDnsRecordsAsync(At(), default)).Value!);
        // Changing the name moves the record out of the www set and into a web set, leaving www
        // empty.
        await Succeeds(_plugin.UpdateDnsRecordAsync(acrossSets, default));
        Assert.Equal([Record("web", "192.0.2.2")], (await _plugin.GetDnsRecordsAsync(At(), default)).Value!);
    }

    [Fact]
    public async Task DeleteDnsRecordRemovesAndAlreadyDoneWhenAbsent()
    {
        await Registered();
        await Succeeds(_plugin.AddDnsRecordAsync(new(Connection, DomainOf(), Record("www", "192.0.2.1")), default));
        await Succeeds(_plugin.AddDnsRecordAsync(new(Connection, DomainOf(), Record("www", "192.0.2.9")), default));
        // "WWW" still finds the lower-case record, since record names match without regard to
        // case.
        var context = new RegistrarDnsRecordRemovalContext(Connection, DomainOf(), Record("WWW", "192.0.2.1"));

        await Succeeds(_plugin.DeleteDnsRecordAsync(context, default));
        Assert.Equal([Record("www", "192.0.2.9")], (await _plugin.GetDnsRecordsAsync(At(), default)).Value!);
        await Succeeds(_plugin.DeleteDnsRecordAsync(context with { Record = Record("www", "192.0.2.9") }, default));
        Assert.Empty((await _plugin.GetDnsRecordsAsync(At(), default)).Value!);
        // The record is already gone, and that counts as AlreadyDone, not a failure.
        Assert.Equal(ResultOutcome.AlreadyDone, (await _plugin.DeleteDnsRecordAsync(context, default)).Outcome);
    }

    [Fact]
    public async Task CancelTransferIsNotSupportedWithoutARequest()
    {
        // The handler throws on any request, so a request count of 0 proves the job answered
        // without calling out.
        var handler = new AnsweringHandler((_, _) => throw new InvalidOperationException("No request is expected."));

        var result = await Create(handler).CancelTransferAsync(At(), default);

        Assert.Equal((ResultOutcome.NotSupported, 0), (result.Outcome, handler.Requests));
    }

    [Fact]
    public async Task TldPricingIsNotSupportedWithoutARequest()
    {
        var handler = new AnsweringHandler((_, _) => throw new InvalidOperationException("No request is expected."));

        var result = await Create(handler).GetTldPricingAsync(new RegistrarPricingContext(), default);

        Assert.Equal((ResultOutcome.NotSupported, 0), (result.Outcome, handler.Requests));
    }
}
