// Stands in for the hosting panel's SDK (Hostpanel.Sdk), which cannot be had here: only what the plugin calls.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>The registrar settings a panel admin saved, as the panel hands them to each call.</summary>
public sealed record RegistrarConnection(
    string? AccountName, string? ApiKey, string? ApiUrl, string? ClientIp, bool TestMode);

/// <summary>A domain the panel knows: its ASCII name and the name the panel shows.</summary>
public sealed record RegistrarDomain(string Name, string DisplayName);

/// <summary>Whether a name can be registered.</summary>
public sealed record RegistrarAvailability(bool Available);

/// <summary>Where an order for a domain stands.</summary>
public sealed record RegistrarOrder(string DomainName, DateTimeOffset? ExpiresAt, bool Pending);

/// <summary>One DNS record of a zone.</summary>
public sealed record RegistrarDnsRecord(
    string? Id, RegistrarDnsRecordType Type, string Host, string Value, int Ttl, int? Priority);

/// <summary>A domain contact.</summary>
public sealed record RegistrarContact(
    string FirstName,
    string LastName,
    string? Organization,
    string Email,
    string Phone,
    string Address1,
    string? Address2,
    string City,
    string State,
    string PostalCode,
    string Country);

/// <summary>The contacts of the roles beside the registrant; a role left empty is held by the given contact.</summary>
public sealed record RegistrarRoleContacts(
    RegistrarContact? Admin = null, RegistrarContact? Technical = null, RegistrarContact? Billing = null)
{
    public RegistrarContact AdminOr(RegistrarContact contact) => Admin ?? contact;

    public RegistrarContact TechnicalOr(RegistrarContact contact) => Technical ?? contact;

    public RegistrarContact BillingOr(RegistrarContact contact) => Billing ?? contact;
}

/// <summary>When a buyer accepted the registry's agreements, and from which address.</summary>
public sealed record RegistrarAgreement(DateTimeOffset AcceptedAt, string IpAddress);

/// <summary>A domain's transfer code.</summary>
public sealed record RegistrarEppCode(string Code);

/// <summary>One row of a domain listing.</summary>
public sealed record RegistrarListedDomain(RegistrarDomain Domain, DateTimeOffset? ExpiresAt);

/// <summary>A page of a domain listing, and the cursor of the next page; <c>null</c> on the last.</summary>
public sealed record RegistrarDomainPage(IReadOnlyList<RegistrarListedDomain> Domains, string? NextCursor);

/// <summary>A name offered for a search, with a price where the registrar gives one.</summary>
public sealed record RegistrarSuggestion(string Name, decimal? Price);

/// <summary>A TLD's prices.</summary>
public sealed record RegistrarTldPricing;

/// <summary>A connection test.</summary>
public sealed record RegistrarTestConnectionContext(RegistrarConnection Connection);

/// <summary>An operation on one domain.</summary>
public sealed record RegistrarDomainContext(RegistrarConnection Connection, RegistrarDomain Domain);

/// <summary>An availability check.</summary>
public sealed record RegistrarAvailabilityContext(RegistrarConnection Connection, string DomainName);

/// <summary>A registration.</summary>
public sealed record RegistrarRegisterContext(
    RegistrarConnection Connection,
    string DomainName,
    int Years,
    RegistrarContact Contact,
    RegistrarRoleContacts RoleContacts,
    IReadOnlyList<string> Nameservers,
    bool WhoisPrivacy,
    bool AutoRenew,
    RegistrarAgreement? Agreement,
    IReadOnlyDictionary<string, string> ExtendedAttributes);

/// <summary>A transfer in.</summary>
public sealed record RegistrarTransferContext(
    RegistrarConnection Connection,
    string DomainName,
    string EppCode,
    int Years,
    RegistrarContact Contact,
    RegistrarRoleContacts RoleContacts,
    bool WhoisPrivacy,
    RegistrarAgreement? Agreement,
    IReadOnlyDictionary<string, string> ExtendedAttributes);

/// <summary>A renewal; the expiry the panel knows, where it knows one.</summary>
public sealed record RegistrarRenewContext(
    RegistrarConnection Connection, RegistrarDomain Domain, int Years, DateTimeOffset? CurrentExpiresAt);

/// <summary>A change of nameservers.</summary>
public sealed record RegistrarNameserversContext(
    RegistrarConnection Connection, RegistrarDomain Domain, IReadOnlyList<string> Nameservers);

/// <summary>A switch turned on or off.</summary>
public sealed record RegistrarFlagContext(RegistrarConnection Connection, RegistrarDomain Domain, bool Enabled);

/// <summary>A change of contacts.</summary>
public sealed record RegistrarContactContext(
    RegistrarConnection Connection,
    RegistrarDomain Domain,
    RegistrarContact Contact,
    RegistrarRoleContacts RoleContacts,
    IReadOnlyDictionary<string, string> ExtendedAttributes);

/// <summary>A DNS record to add.</summary>
public sealed record RegistrarDnsRecordContext(
    RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Record);

/// <summary>A DNS record to change.</summary>
public sealed record RegistrarDnsRecordUpdateContext(
    RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Current, RegistrarDnsRecord Updated);

/// <summary>A DNS record to delete.</summary>
public sealed record RegistrarDnsRecordRemovalContext(
    RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Record);

/// <summary>A page of the account's domains; no cursor asks for the first.</summary>
public sealed record RegistrarDomainListContext(RegistrarConnection Connection, string? Cursor);

/// <summary>A search for names.</summary>
public sealed record RegistrarSuggestionsContext(
    RegistrarConnection Connection, string Query, IReadOnlyList<string> Tlds, int Limit);

/// <summary>A request for TLD prices.</summary>
public sealed record RegistrarPricingContext;

/// <summary>A registrar: the connection test, orders, renewals and prices.</summary>
public interface IRegistrarPlugin
{
    Task<PanelConnectionTestResult> TestConnectionAsync(RegistrarTestConnectionContext context, CancellationToken ct);

    Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(RegistrarAvailabilityContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(RegistrarRegisterContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(RegistrarTransferContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(RegistrarRenewContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(RegistrarPricingContext context, CancellationToken ct);
}

/// <summary>A registrar that manages the domains it holds: transfers out, settings, contacts and DNS.</summary>
public interface IRegistrarOperationsPlugin
{
    Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(RegistrarNameserversContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(RegistrarContactContext context, CancellationToken ct);

    Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(RegistrarDnsRecordContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(RegistrarDnsRecordUpdateContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(RegistrarDnsRecordRemovalContext context, CancellationToken ct);
}

/// <summary>A registrar that lists the account's domains.</summary>
public interface IRegistrarDomainListPlugin
{
    Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListDomainsAsync(RegistrarDomainListContext context, CancellationToken ct);
}

/// <summary>A registrar that suggests names for a search.</summary>
public interface IRegistrarSuggestionsPlugin
{
    Task<ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>> GetSuggestionsAsync(RegistrarSuggestionsContext context, CancellationToken ct);
}
