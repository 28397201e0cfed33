using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// One named domain. Only the detail response carries the contacts, the
/// nameservers and the EPP code; the listing is the same fields without them,
/// kept separate so a listing row cannot be asked for something it doesn't have.
/// </summary>
internal sealed record GoDaddyDomainInfo(
    GoDaddyDomainName Name,
    GoDaddyDomainStatus Status,
    DateTimeOffset? ExpiresAt,
    bool AutoRenew,
    bool Privacy,
    bool Locked,
    IReadOnlyList<string> Nameservers,
    string? AuthCode,
    RegistrarContact Registrant,
    RegistrarContact Admin,
    RegistrarContact Technical,
    RegistrarContact Billing
)
{
    /// <summary>
    /// Masks <see cref="AuthCode"/>: the transfer secret never appears in the
    /// record's text.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // A member added to the record must be appended here by hand, or it is left out of the
        // text.
        builder.Append("Name = ").Append(Name);
        builder.Append(", Status = ").Append(Status);
        builder.Append(", ExpiresAt = ").Append(ExpiresAt);
        builder.Append(", AutoRenew = ").Append(AutoRenew);
        builder.Append(", Privacy = ").Append(Privacy);
        builder.Append(", Locked = ").Append(Locked);
        // Only the count is written, so nameserver names never reach the text: two servers print
        // as 2.
        builder.Append(", Nameservers = ").Append(Nameservers.Count);
        // A null code prints as "null" so a missing code can be told from a present one; any
        // present value prints only as ***.
        builder.Append(", AuthCode = ").Append(AuthCode is null ? "null" : "***");
        builder.Append(", Registrant = ").Append(Registrant);
        builder.Append(", Admin = ").Append(Admin);
        builder.Append(", Technical = ").Append(Technical);
        builder.Append(", Billing = ").Append(Billing);
        // Returning true makes the record's ToString add a space before the closing brace.
        return true;
    }
}
