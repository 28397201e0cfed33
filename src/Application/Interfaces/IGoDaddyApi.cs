using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;

/// <summary>
/// The 15 GoDaddy v1 calls the plugin makes. Each returns a <see cref="GoDaddyReply{T}" /> rather than throwing,
/// because a not-found answer is an answer and not an exception.
/// </summary>
internal interface IGoDaddyApi
{
    /// <summary>GET /v1/domains/{domain}.</summary>
    Task<GoDaddyReply<GoDaddyDomainInfo>> GetDomainAsync(GoDaddyConnection connection, GoDaddyDomainName domain, CancellationToken ct);

    /// <summary>GET /v1/domains/available, always with checkType=FULL.</summary>
    Task<GoDaddyReply<RegistrarAvailability>> CheckAvailabilityAsync(GoDaddyConnection connection, GoDaddyDomainName domain, CancellationToken ct);

    /// <summary>GET /v1/domains/agreements. Returns the keys to echo on purchase or transfer.</summary>
    Task<GoDaddyReply<IReadOnlyList<string>>> GetAgreementKeysAsync(GoDaddyConnection connection, string tld, bool privacy, bool forTransfer, CancellationToken ct);

    /// <summary>POST /v1/domains/purchase.</summary>
    Task<GoDaddyReply> PurchaseAsync(GoDaddyConnection connection, GoDaddyPurchase purchase, CancellationToken ct);

    /// <summary>POST /v1/domains/{domain}/renew.</summary>
    Task<GoDaddyReply> RenewAsync(GoDaddyConnection connection, GoDaddyDomainName domain, int years, CancellationToken ct);

    /// <summary>POST /v1/domains/{domain} with an authCode and contacts.</summary>
    Task<GoDaddyReply> TransferInAsync(GoDaddyConnection connection, GoDaddyTransfer transfer, CancellationToken ct);

    /// <summary>PATCH /v1/domains/{domain}, lock flag and management auth code.</summary>
    Task<GoDaddyReply> ChangeDomainAsync(GoDaddyConnection connection, GoDaddyDomainName domain, GoDaddyDomainChange change, CancellationToken ct);

    /// <summary>PATCH /v1/domains/{domain}/contacts/{role}.</summary>
    Task<GoDaddyReply> ChangeContactsAsync(GoDaddyConnection connection, GoDaddyDomainName domain, GoDaddyRoleContacts contacts, CancellationToken ct);

    /// <summary>GET /v1/domains/{domain}/records. The full zone.</summary>
    Task<GoDaddyReply<IReadOnlyList<RegistrarDnsRecord>>> GetRecordsAsync(GoDaddyConnection connection, GoDaddyDomainName domain, CancellationToken ct);

    /// <summary>GET /v1/domains/{domain}/records/{TYPE}/{name}.</summary>
    Task<GoDaddyReply<IReadOnlyList<RegistrarDnsRecord>>> GetRecordSetAsync(GoDaddyConnection connection, GoDaddyDomainName domain, RegistrarDnsRecord like, CancellationToken ct);

    /// <summary>PATCH /v1/domains/{domain}/records with the `add` directive.</summary>
    Task<GoDaddyReply> AddRecordsAsync(GoDaddyConnection connection, GoDaddyDomainName domain, IReadOnlyList<RegistrarDnsRecord> records, CancellationToken ct);

    /// <summary>PUT /v1/domains/{domain}/records/{TYPE} to rename a record. Never mixes types.</summary>
    Task<GoDaddyReply> ReplaceRecordsAsync(GoDaddyConnection connection, GoDaddyDomainName domain, RegistrarDnsRecord like, IReadOnlyList<RegistrarDnsRecord> records, CancellationToken ct);

    /// <summary>DELETE /v1/domains/{domain}/records/{TYPE}/{name}.</summary>
    Task<GoDaddyReply> DeleteRecordsAsync(GoDaddyConnection connection, GoDaddyDomainName domain, RegistrarDnsRecord like, CancellationToken ct);

    /// <summary>GET /v1/domains. Used only by the credentials test.</summary>
    Task<GoDaddyReply<GoDaddyDomainPage>> ListDomainsAsync(GoDaddyConnection connection, GoDaddyDomainName marker, int limit, CancellationToken ct);

    /// <summary>GET /v1/domains/suggest. Used only by the credentials test, on OTE.</summary>
    Task<GoDaddyReply<IReadOnlyList<string>>> GetSuggestionsAsync(GoDaddyConnection connection, string query, IReadOnlyList<string> tlds, int limit, CancellationToken ct);
}
