using System.Text;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>Maps to GoDaddy's authoritative domain response.</summary>
internal sealed record GoDaddyDomainWire(
    string? Status,
    string? Expires,
    bool? RenewAuto,
    bool? Privacy,
    bool? Locked,
    IReadOnlyList<string>? NameServers,
    string? AuthCode,
    GoDaddyContactWire? ContactRegistrant,
    GoDaddyContactWire? ContactAdmin,
    GoDaddyContactWire? ContactBilling,
    GoDaddyContactWire? ContactTech)
{
    /// <summary>Prints only the status, keeping the auth code and contacts out of the string form.</summary>
    private bool PrintMembers(StringBuilder builder)
    {
        // Only Status reaches ToString, and a null Status prints as nothing. Keep AuthCode and the
        // contacts out of here.
        builder.Append("Status = ").Append(Status);
        return true;
    }
}
