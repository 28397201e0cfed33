namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>Thin projection of a domain returned by the list endpoint.</summary>
internal sealed record GoDaddyDomainSummaryWire(
    string Domain,
    string? Status,
    string? Expires)
{
}
