namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>
/// The body of an answer from <c>GET /v1/domains/available</c>: the answer <em>and</em> whether the
/// registry could give one.
/// </summary>
/// <remarks>
/// Both members are nullable, so a reply that carries neither reads as absent rather than as <c>false</c>.
/// </remarks>
internal sealed record GoDaddyAvailabilityWire(bool? Available, bool? Definitive);
