namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>
/// Maps GoDaddy Domains API V1 DNSRecord.
/// </summary>
internal sealed record GoDaddyRecordWire(string Type, string Name, string Data, int? Ttl, int? Priority);
