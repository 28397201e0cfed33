namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>
/// Maps GoDaddy Domains API V1 DNSRecordForUpdate.
/// </summary>
internal sealed record GoDaddyRecordItemWire(string Data, int? Ttl, int? Priority);
