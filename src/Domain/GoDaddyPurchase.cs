using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>What it costs to buy a domain: how long, where it points, and who it says is holding it.</summary>
internal sealed record GoDaddyPurchase(
    GoDaddyDomainName Domain,
    int Years,
    bool Privacy,
    bool AutoRenew,
    IReadOnlyList<string>? Nameservers,
    GoDaddyRoleContacts? Contacts,
    GoDaddyConsent Consent);
