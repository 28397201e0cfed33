namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// The one account of DNS rules the integration trusts.
/// </summary>
/// <remarks>
/// A host name is letters, digits and hyphens in dot separated labels. The name itself may carry an
/// underscore, since a service name such as <c>_dmarc</c> or <c>_sip._tcp</c> is a legal DNS record
/// that GoDaddy hosts happily. The apex is written <c>"@"</c>, the way GoDaddy writes it.
/// </remarks>
internal static class GoDaddyHostName
{
    public const string Apex = "@";

    private const string Wildcard = "*";

    public static bool IsLabel(string label)
    {
        // Bounds are 1 to 63 characters, so the empty label that "a..b" splits into is refused
        // here.
        if (label.Length is < GoDaddyLimits.MinLength or > GoDaddyLimits.MaxLabelLength) return false;
        if (label[0] == '-' || label[label.Length - 1] == '-') return false;

        return label.All(character => char.IsAsciiLetterOrDigit(character) || character == '-');
    }

    public static string? Normalize(string? text)
    {
        // Trims spaces, every trailing dot and case first, so " Example.COM. " becomes
        // "example.com" before any check; null or blank gives null.
        var trimmed = text?.Trim().TrimEnd('.').ToLowerInvariant();
        if (string.IsNullOrEmpty(trimmed) || trimmed.Length > GoDaddyLimits.MaxNameLength) return null;

        var labels = trimmed.Split('.');
        // At least two labels are required, so a bare "localhost" is refused.
        return labels.Length >= 2 && labels.All(IsLabel) ? trimmed : null;
    }

    public static IReadOnlyList<string>? NormalizeServers(IEnumerable<string> servers)
    {
        var normalized = new List<string>();
        foreach (var server in servers)
        {
            var name = Normalize(server);
            // One bad or repeated server fails the whole list rather than being dropped, and the
            // repeat test runs after normalising, so "NS1.a.com" and "ns1.a.com." collide.
            if (name is null || normalized.Contains(name)) return null;
            normalized.Add(name);
        }

        // More than 13 servers is refused; an empty input gives an empty list, not null.
        return normalized.Count > GoDaddyLimits.MaxNameservers ? null : normalized;
    }

    /// <summary>The two server lists name the same servers, whatever order they were given in.</summary>
    public static bool SameServers(IReadOnlyList<string> first, IReadOnlyList<string> second)
        => first.Count == second.Count && !first.Except(second, StringComparer.Ordinal).Any();

    /// <summary>Whether a name could be handed to the DNS records endpoint without escaping.</summary>
    public static bool IsRecordName(string host)
    {
        if (string.IsNullOrEmpty(host) || host.Length > GoDaddyLimits.MaxNameLength) return false;
        if (host == Apex) return true;

        // Record names are relative, so a single label like "www" passes, and "*" may stand as any
        // label.
        return host.Split('.').All(IsRecordLabel);
    }

    private static bool IsRecordLabel(string label)
    {
        if (label == Wildcard) return true;
        if (label.Length is < GoDaddyLimits.MinLength or > GoDaddyLimits.MaxLabelLength) return false;

        return label.All(character => char.IsAsciiLetterOrDigit(character) || character is '-' or '_');
    }
}
