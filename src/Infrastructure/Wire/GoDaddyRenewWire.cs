namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>
/// Request wire for POST /v1/domains/{domain}/renew (DomainRenewal).
/// </summary>
internal sealed record GoDaddyRenewWire(int Period);
