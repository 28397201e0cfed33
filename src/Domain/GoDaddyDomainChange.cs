using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// A change to one domain: its lock, its nameservers or its renewal. A field
/// left null is not changed.
/// </summary>
internal sealed record GoDaddyDomainChange(
    bool? Locked,
    IReadOnlyList<string>? Nameservers,
    bool? AutoRenew
)
{
    /// <summary>
    /// Locks the domain when <paramref name="locked"/> is true, unlocks it otherwise.
    /// </summary>
    public static GoDaddyDomainChange Lock(bool locked) => new(locked, null, null);

    /// <summary>Replaces all of the domain's nameservers.</summary>
    public static GoDaddyDomainChange Servers(IReadOnlyList<string> nameservers) =>
        new(null, nameservers, null);

    /// <summary>
    /// Enables or disables renewal.
    /// </summary>
    public static GoDaddyDomainChange Renewal(bool autoRenew) => new(null, null, autoRenew);
}
