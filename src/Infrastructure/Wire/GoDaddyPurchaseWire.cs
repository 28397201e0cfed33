namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>
/// Request wire for POST /v1/domains/purchase (DomainPurchase).
/// </summary>
internal sealed record GoDaddyPurchaseWire(
    GoDaddyConsentWire Consent,
    GoDaddyContactWire ContactAdmin,
    GoDaddyContactWire ContactBilling,
    GoDaddyContactWire ContactRegistrant,
    GoDaddyContactWire ContactTech,
    string Domain,
    IReadOnlyList<string> NameServers,
    int Period,
    bool Privacy,
    bool RenewAuto);
