using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;

using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;

/// <summary>The DNS records between Hostpanel's model and GoDaddy's.</summary>
internal static class GoDaddyRecordMapper
{
    // The GoDaddy wire spellings of the record types, as they appear on a record
    // document and in a replace-set body.
    private const string A = "A";
    private const string Aaaa = "AAAA";
    private const string Cname = "CNAME";
    private const string Mx = "MX";
    private const string Txt = "TXT";
    private const string Ns = "NS";

    /// <summary>The wire spelling of <paramref name="type"/>; outside the plugin's six, never.</summary>
    public static string WordOf(RegistrarDnsRecordType type) => type switch
    {
        RegistrarDnsRecordType.A => A,
        RegistrarDnsRecordType.Aaaa => Aaaa,
        RegistrarDnsRecordType.Cname => Cname,
        RegistrarDnsRecordType.Mx => Mx,
        RegistrarDnsRecordType.Txt => Txt,
        RegistrarDnsRecordType.Ns => Ns,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, "The plugin cannot write this type."),
    };

    /// <summary>One read GoDaddy sent; <c>null</c> for a type of none of the six.</summary>
    public static RegistrarDnsRecord? FromWire(GoDaddyRecordWire wire)
    {
        // The match is on the exact wire spelling, so a type in another case, such as "cname",
        // maps to null and the record is skipped like an unknown type.
        RegistrarDnsRecordType? type = wire.Type switch
        {
            A => RegistrarDnsRecordType.A,
            Aaaa => RegistrarDnsRecordType.Aaaa,
            Cname => RegistrarDnsRecordType.Cname,
            Mx => RegistrarDnsRecordType.Mx,
            Txt => RegistrarDnsRecordType.Txt,
            Ns => RegistrarDnsRecordType.Ns,
            _ => null,
        };
        // A record without a name or data is dropped rather than guessed at. A missing TTL reads
        // as 0. A priority is kept only for MX, so one sent on another type is not carried in.
        return type is not { } kind || wire.Name is null || wire.Data is null
            ? null
            : new RegistrarDnsRecord(null, kind, wire.Name, wire.Data, wire.Ttl ?? 0,
                kind is RegistrarDnsRecordType.Mx ? wire.Priority : null);
    }

    /// <summary>One record in the shape GoDaddy's write endpoints take.</summary>
    public static GoDaddyRecordWire ToWire(RegistrarDnsRecord record) => new(
        WordOf(record.Type),
        record.Host,
        record.Value,
        TtlOf(record),
        PriorityOf(record));

    /// <summary>One record's value, TTL and priority — the form an "add" record set takes.</summary>
    public static GoDaddyRecordItemWire ToItem(RegistrarDnsRecord record) => new(
        record.Value,
        TtlOf(record),
        PriorityOf(record));

    /// <summary>
    /// A TTL of 0 or below is sent as null, which leaves the TTL to GoDaddy. This pairs with
    /// FromWire reading a missing TTL as 0.
    /// </summary>
    private static int? TtlOf(RegistrarDnsRecord record) => record.Ttl > 0 ? record.Ttl : null;

    /// <summary>
    /// Only an MX record carries a priority on the wire. A priority set on any other type is left
    /// off.
    /// </summary>
    private static int? PriorityOf(RegistrarDnsRecord record) =>
        record.Type is RegistrarDnsRecordType.Mx ? record.Priority : null;
}
