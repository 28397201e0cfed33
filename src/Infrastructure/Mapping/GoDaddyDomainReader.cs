/*
 * Builds domain details and list summaries from reply records by parsing status words, expiry
 * text, nameservers and contacts. Absent values become null, false or empty rather than errors.
 * The only throw is in ReadSummary, when a listed name cannot be parsed either as given or in its
 * IDN ASCII form.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;

using System.Globalization;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

internal static class GoDaddyDomainReader
{
    public static GoDaddyDomainInfo Read(GoDaddyDomainName name, GoDaddyDomainWire wire)
    {
        // Each nameserver is normalized, and entries that come back null are dropped, so a null
        // list gives an empty one.
        var nameservers = (wire.NameServers ?? Array.Empty<string>()).Select(GoDaddyHostName.Normalize).OfType<string>().ToList();

        return new(
            name,
            GoDaddyStatusWords.Parse(wire.Status),
            ParseExpiry(wire.Expires),
            wire.RenewAuto.GetValueOrDefault(),
            wire.Privacy.GetValueOrDefault(),
            wire.Locked.GetValueOrDefault(),
            nameservers,
            string.IsNullOrWhiteSpace(wire.AuthCode) ? null : wire.AuthCode.Trim(),
            ContactOf(wire.ContactRegistrant),
            ContactOf(wire.ContactAdmin),
            ContactOf(wire.ContactTech),
            ContactOf(wire.ContactBilling));
    }

    public static GoDaddyDomainSummary ReadSummary(string operation, GoDaddyDomainSummaryWire wire) =>
        new(
            GoDaddyDomainName.TryParse(wire.Domain)
            ?? GoDaddyDomainName.TryParse(ToPunycode(wire.Domain))
            ?? throw new GoDaddyUnexpectedReplyException(operation, "a listed domain has no usable name"),
            GoDaddyStatusWords.Parse(wire.Status),
            ParseExpiry(wire.Expires));

    private static global::Hostpanel.Sdk.Plugins.Registrar.RegistrarContact? ContactOf(GoDaddyContactWire? wire) =>
        wire is null ? null : GoDaddyContactMapper.FromWire(wire);

    /// <summary>
    /// Gives null for null text or for text IdnMapping rejects, so the fallback TryParse gets null
    /// instead of an exception.
    /// </summary>
    private static string? ToPunycode(string? text)
    {
        try
        {
            return text is null ? null : new IdnMapping().GetAscii(text.Trim());
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    /// <summary>
    /// Text without an offset is taken as UTC, and the result is moved to offset zero. Null or
    /// unparsable text gives null.
    /// </summary>
    private static DateTimeOffset? ParseExpiry(string? text)
    {
        var styles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;

        return DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, styles, out var expires) ? expires : null;
    }
}
