using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>What makes a DNS record one GoDaddy will accept as a zone entry.</summary>
internal static class GoDaddyDnsRecords
{
    /// <summary>The highest MX priority GoDaddy accepts.</summary>
    private const int MaxPriority = 65535;

    /// <summary>True for a type the plugin can write.</summary>
    public static bool IsSupported(RegistrarDnsRecordType type) => type is RegistrarDnsRecordType.A
        or RegistrarDnsRecordType.Aaaa or RegistrarDnsRecordType.Cname or RegistrarDnsRecordType.Mx
        or RegistrarDnsRecordType.Txt or RegistrarDnsRecordType.Ns;

    /// <summary>
    /// True when the record could exist — a known type, an acceptable record host name, a value, a
    /// non-negative TTL, and an MX priority GoDaddy accepts.
    /// </summary>
    public static bool IsAcceptable(RegistrarDnsRecord record) =>
        IsSupported(record.Type)
        && GoDaddyHostName.IsRecordName(record.Host)
        && !string.IsNullOrWhiteSpace(record.Value)
        && record.Ttl >= 0
        && (record.Type is not RegistrarDnsRecordType.Mx
            || (record.Priority is { } priority and >= 0 and <= MaxPriority));

    /// <summary>
    /// True when the two are edits of one another — the same type under the same host, case aside —
    /// which both writes preserve.
    /// </summary>
    public static bool InSameSet(RegistrarDnsRecord first, RegistrarDnsRecord second) =>
        first.Type == second.Type
        && string.Equals(first.Host, second.Host, StringComparison.OrdinalIgnoreCase);

    /// <summary>True when the two are the same record — the type, the host, the value and, for a mail exchange, the priority.</summary>
    public static bool Same(RegistrarDnsRecord first, RegistrarDnsRecord second) =>
        InSameSet(first, second)
        && (first.Type is not RegistrarDnsRecordType.Mx || first.Priority == second.Priority)
        && (first.Type is RegistrarDnsRecordType.Txt
            ? string.Equals(first.Value, second.Value, StringComparison.Ordinal)
            : string.Equals(Plain(first.Value), Plain(second.Value), StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// True when <paramref name="held"/> answers for <paramref name="wanted"/> — the record itself,
    /// and a requested TTL like the one
    /// it has. A TTL of nothing requested lets GoDaddy choose; a priority is part of
    /// <see cref="Same"/>, since it reorders mail exchange traffic.
    /// </summary>
    public static bool Satisfies(RegistrarDnsRecord held, RegistrarDnsRecord wanted) =>
        Same(held, wanted) && (wanted.Ttl == 0 || held.Ttl == wanted.Ttl);

    /// <summary>
    /// The set GoDaddy should hold after <paramref name="current"/> is replaced by
    /// <paramref name="updated"/>. When another record already satisfies <paramref name="updated"/>,
    /// the matches of <paramref name="current"/> are dropped; otherwise the first is replaced and the
    /// rest are dropped.
    /// </summary>
    public static List<RegistrarDnsRecord> Replace(
        IEnumerable<RegistrarDnsRecord> set,
        RegistrarDnsRecord current,
        RegistrarDnsRecord updated)
    {
        // The input is listed once because it is walked twice, by Any and by the loop; a lazy
        // sequence would otherwise be enumerated twice.
        List<RegistrarDnsRecord> records = set.ToList();
        // This is true when a record other than current already satisfies updated. Every match of
        // current is then dropped and updated is not added, so the set never holds it twice.
        bool retained = records.Any(record => !Same(record, current) && Satisfies(record, updated));
        List<RegistrarDnsRecord> outcome = [];
        foreach (RegistrarDnsRecord record in records)
        {
            // Records other than current are kept in their original order.
            if (!Same(record, current))
            {
                outcome.Add(record);
            }
            else if (!retained)
            {
                // Only the first match of current is replaced, in its own position; later matches
                // fall through and are dropped because retained is now true. For example, [x, x,
                // y] with current x gives [updated, y].
                outcome.Add(updated);
                retained = true;
            }
        }

        // If nothing matches current and no other record satisfies updated, the set comes back
        // unchanged and updated is not added.
        return outcome;
    }

    /// <summary>The set GoDaddy should hold instead once <paramref name="removed"/> is taken out of it.</summary>
    public static List<RegistrarDnsRecord> Without(IEnumerable<RegistrarDnsRecord> set, RegistrarDnsRecord removed) =>
        set.Where(record => !Same(record, removed)).ToList();

    /// <summary>A value with no trailing host-name dot — <c>MAIL.EXAMPLE.COM.</c> and <c>mail.example.com</c> name the same host.</summary>
    private static string Plain(string value) => value.Trim().TrimEnd('.');
}
