using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// One row of the estate listing: a name, its status, and when it
/// expires. No contacts, no nameservers, no lock state—the listing carries none
/// of them, which is why these are a type of their own.
/// </summary>
internal sealed record GoDaddyDomainSummary(
    GoDaddyDomainName Name,
    GoDaddyDomainStatus Status,
    DateTimeOffset? ExpiresAt
);
