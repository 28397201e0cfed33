/*
 * Transfer request body holding the auth code, consent, four role contacts, period, privacy and
 * auto-renew flag.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

internal sealed record GoDaddyTransferWire(
    string AuthCode,
    GoDaddyConsentWire Consent,
    GoDaddyContactWire ContactAdmin,
    GoDaddyContactWire ContactBilling,
    GoDaddyContactWire ContactRegistrant,
    GoDaddyContactWire ContactTech,
    int Period,
    bool Privacy,
    bool RenewAuto
) {
    /// <summary>
    /// Replaces the generated member list, so ToString shows only Period and a masked AuthCode.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder) {
        builder.Append("Period = ").Append(Period).Append(", AuthCode = ").Append("***");
        return true;
    }
}
