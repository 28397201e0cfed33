namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// A GoDaddy domain name, split at its first dot.
/// </summary>
internal sealed record GoDaddyDomainName(string Name, string Tld)
{
    public static GoDaddyDomainName? TryParse(string? text)
    {
        var normalized = GoDaddyHostName.Normalize(text);
        if (normalized is null)
        {
            return null;
        }

        // With no dot IndexOf gives -1, so Tld is the whole name; "example.co.uk" gives "co.uk".
        var dot = normalized.IndexOf('.');
        return new GoDaddyDomainName(normalized, normalized[(dot + 1)..]);
    }
}
