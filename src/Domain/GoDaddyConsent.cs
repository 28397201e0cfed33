using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// The consent a purchase's document is built from — when the customer agreed, who they are, and
/// which agreement documents they agreed to.
/// </summary>
/// <param name="AgreedAt">When the customer agreed.</param>
/// <param name="AgreedBy">The customer's address.</param>
/// <param name="AgreementKeys">The documents agreed to; <c>null</c> before the calendar has listed them.</param>
internal sealed record GoDaddyConsent(DateTimeOffset AgreedAt, string AgreedBy, IReadOnlyList<string>? AgreementKeys)
{
    /// <summary>The members as text, with the customer's address masked.</summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("AgreedAt = ").Append(AgreedAt);
        // Only the number of agreement keys is printed. A null list prints nothing after the
        // equals sign.
        builder.Append(", AgreedBy = ***, AgreementKeys = ").Append(AgreementKeys?.Count);
        return true;
    }
}

/// <summary>
/// What the customer agreed to, before GoDaddy's calendar has named the documents.
/// </summary>
internal sealed record GoDaddyConsentWitness(DateTimeOffset AgreedAt, string AgreedBy)
{
    /// <summary>This consent keyed by the agreement <paramref name="agreementKeys"/> will be shown under.</summary>
    public GoDaddyConsent Keyed(IReadOnlyList<string>? agreementKeys) => new(AgreedAt, AgreedBy, agreementKeys);

    /// <summary>The members as text, with the customer's address masked.</summary>
    private bool PrintMembers(StringBuilder builder)
    {
        // This record has no keys yet, so only the time and the masked address are printed.
        builder.Append("AgreedAt = ").Append(AgreedAt);
        builder.Append(", AgreedBy = ***");
        return true;
    }
}

/// <summary>Which address to tell GoDaddy a customer's consent came from.</summary>
internal static class GoDaddyConsentAddress
{
    // The dots of an IPv4 address.
    private const int Ipv4Dots = 3;

    /// <summary>
    /// The address to send; <c>null</c> for one neither IPv4 nor IPv6 would make sense of — a
    /// registrar account may carry a server name
    /// or a comma-separated list where the field asks for a single address.
    /// </summary>
    public static string? TryParse(string? text)
    {
        // IPAddress.TryParse also accepts shorthand IPv4 such as "10.1", read as 10.0.0.1.
        // Requiring exactly three dots for anything that is not IPv6 turns that shorthand away, so
        // only a full dotted quad or an IPv6 address gets through.
        if (string.IsNullOrWhiteSpace(text)
            || !IPAddress.TryParse(text.Trim(), out IPAddress? address)
            || (address.AddressFamily != AddressFamily.InterNetworkV6 && text.Count(static c => c is '.') != Ipv4Dots))
        {
            // Null means no consent address is sent; the caller still gets a connection.
            return null;
        }

        // The canonical text form of the parsed address.
        return address.ToString();
    }
}
