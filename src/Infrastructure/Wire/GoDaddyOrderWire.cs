namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>
/// Response wire for POST /v1/domains/purchase (DomainPurchaseResponse).
/// </summary>
internal sealed record GoDaddyOrderWire(long? OrderId);
