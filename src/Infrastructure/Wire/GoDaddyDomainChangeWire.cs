namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>Update body for the partial-update endpoints.</summary>
internal sealed record GoDaddyDomainChangeWire(
    bool? Locked,
    IReadOnlyList<string>? NameServers,
    bool? RenewAuto)
{
}
