/*
 * Exposes GoDaddy to the host panel as a registrar by implementing the SDK's registrar,
 * domain-list, suggestion and status interfaces. Each call is forwarded, with its context and
 * token unchanged, to one of six operation objects. The constructor builds one API client over the
 * host-supplied transport, with a response deadline and a clock, and gives it to all six. The
 * order, settings and DNS operations also share one domain loader. Transfer cancellation and TLD
 * pricing answer NotSupported directly. The status check reads credentials from configuration and
 * reuses the connection test to build its report.
 */
using System.Collections.Generic;
using Hostpanel.Sdk.Base;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// GoDaddy registrar plugin; each operation is delegated to its operation set.
/// </summary>
public sealed class GoDaddyRegistrarPlugin
    : RegistrarProviderBase, IRegistrarOperationsPlugin, IRegistrarPlugin, IRegistrarDomainListPlugin, IRegistrarSuggestionsPlugin, IPluginStatus
{
    /// <summary>The plugin id the host marries this implementation to.</summary>
    public const string PluginId = "godaddy";

    /// <summary>
    /// The six operation sets are built once in the constructor and never replaced. Each interface
    /// method below forwards to exactly one of them.
    /// </summary>
    private readonly GoDaddyOrderOperations _orders;
    private readonly GoDaddySettingsOperations _settings;
    private readonly GoDaddyDnsOperations _dns;
    private readonly GoDaddyAccountOperations _account;
    private readonly GoDaddyDomainListOperations _domainList;
    private readonly GoDaddySuggestionsOperations _suggestions;

    /// <summary>
    /// Host entry point: uses GoDaddyLimits.ResponseDeadline and the system clock, so the public
    /// surface cannot change timing.
    /// </summary>
    public GoDaddyRegistrarPlugin(IConfiguration configuration, ILogger<GoDaddyRegistrarPlugin> logger, IPanelTransport transport)
        : this(configuration, logger, transport, GoDaddyLimits.ResponseDeadline, TimeProvider.System)
    {
    }

    /// <summary>
    /// Takes the deadline and TimeProvider as parameters, which lets internal callers run the
    /// plugin with a different clock or timeout. The base constructor receives PluginId, which ties
    /// configuration lookups through GetConfig to this plugin.
    /// </summary>
    internal GoDaddyRegistrarPlugin(IConfiguration configuration, ILogger<GoDaddyRegistrarPlugin> logger, IPanelTransport transport, TimeSpan deadline, TimeProvider time)
        : base(PluginId, configuration, logger)
    {
        // A single client and HTTP layer serve every operation set. A change to the transport,
        // deadline or clock here therefore affects all of them together.
        var api = new GoDaddyApiClient(new GoDaddyHttp(transport, deadline, time), logger);
        // Shared by orders, settings and DNS, so all three load domains the same way through the
        // same client.
        var domains = new GoDaddyDomainLoader(api);
        // Only the order operations receive the clock besides the HTTP layer.
        _orders = new GoDaddyOrderOperations(api, domains, time);
        _settings = new GoDaddySettingsOperations(api, domains);
        _dns = new GoDaddyDnsOperations(api, domains);
        // Account operations get the plugin logger directly, alongside the one the API client
        // already holds.
        _account = new GoDaddyAccountOperations(api, logger);
        _domainList = new GoDaddyDomainListOperations(api);
        _suggestions = new GoDaddySuggestionsOperations(api);
    }

    public Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(RegistrarAvailabilityContext context, CancellationToken ct)
        => _orders.CheckAvailabilityAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(RegistrarRegisterContext context, CancellationToken ct)
        => _orders.RegisterAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(RegistrarTransferContext context, CancellationToken ct)
        => _orders.TransferAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(RegistrarRenewContext context, CancellationToken ct)
        => _orders.RenewAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(RegistrarDomainContext context, CancellationToken ct)
        => _orders.CheckDomainActiveAsync(context, ct);

    /// <summary>
    /// Answered without any API call; the result is always NotSupported.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(RegistrarDomainContext context, CancellationToken ct)
        => Task.FromResult(OperationResult<RegistrarRefusalReason>.NotSupported());

    public Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(RegistrarDomainContext context, CancellationToken ct)
        => _settings.InitiateOutgoingTransferAsync(context, ct);

    public Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(RegistrarDomainContext context, CancellationToken ct)
        => _settings.GetEppCodeAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(RegistrarNameserversContext context, CancellationToken ct)
        => _settings.SetNameserversAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(RegistrarFlagContext context, CancellationToken ct)
        => _settings.SetAutoRenewAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(RegistrarFlagContext context, CancellationToken ct)
        => _settings.SetWhoisPrivacyAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(RegistrarFlagContext context, CancellationToken ct)
        => _settings.SetRegistrarLockAsync(context, ct);

    public Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(RegistrarDomainContext context, CancellationToken ct)
        => _settings.GetContactAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(RegistrarContactContext context, CancellationToken ct)
        => _settings.SetContactAsync(context, ct);

    public Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(RegistrarDomainContext context, CancellationToken ct)
        => _dns.GetDnsRecordsAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(RegistrarDnsRecordContext context, CancellationToken ct)
        => _dns.AddDnsRecordAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(RegistrarDnsRecordUpdateContext context, CancellationToken ct)
        => _dns.UpdateDnsRecordAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(RegistrarDnsRecordRemovalContext context, CancellationToken ct)
        => _dns.DeleteDnsRecordAsync(context, ct);

    /// <summary>
    /// Pricing is never fetched; callers always get NotSupported.
    /// </summary>
    public Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(RegistrarPricingContext context, CancellationToken ct)
        => Task.FromResult(ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>.NotSupported());

    public Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListDomainsAsync(RegistrarDomainListContext context, CancellationToken ct)
        => _domainList.ListDomainsAsync(context, ct);

    public Task<ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>> GetSuggestionsAsync(RegistrarSuggestionsContext context, CancellationToken ct)
        => _suggestions.GetSuggestionsAsync(context, ct);

    public Task<PanelConnectionTestResult> TestConnectionAsync(RegistrarTestConnectionContext context, CancellationToken ct)
        => _account.TestConnectionAsync(context, ct);

    /// <summary>
    /// Builds a connection from the plugin's own configuration rather than from a caller's context.
    /// It runs the same test the host can invoke through TestConnectionAsync.
    /// </summary>
    public async Task<PluginStatusReport> GetStatusAsync(CancellationToken ct)
    {
        // test_mode counts as on only if the setting parses as a boolean true, such as "true" or
        // "True". A missing or unparseable value leaves it off.
        var testMode = bool.TryParse(GetConfig("test_mode"), out var parsed) && parsed;
        // The fourth argument is passed as null; the others come straight from the api_username,
        // api_key and client_ip settings.
        var connection = new RegistrarConnection(GetConfig("api_username"), GetConfig("api_key"), null, GetConfig("client_ip"), testMode);
        var result = await TestConnectionAsync(new RegistrarTestConnectionContext(connection), ct);
        // Passes both the test result and the connection it was run with, so the report can
        // describe the configuration that was tested.
        return GoDaddyStatusReports.From(result, connection);
    }
}
