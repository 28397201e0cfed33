/*
 * Converts between the SDK's flat RegistrarContact and the nested wire contact, in both
 * directions. ToWire moves the address fields into their own address record, and FromWire flattens
 * them back out.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;

using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;
using global::Hostpanel.Sdk.Plugins.Registrar;

internal static class GoDaddyContactMapper
{
    public static GoDaddyContactWire ToWire(RegistrarContact contact) =>
        new(
            new GoDaddyAddressWire(contact.Address1, contact.Address2, contact.City, contact.Country, contact.PostalCode, contact.State),
            contact.Email,
            contact.FirstName,
            contact.LastName,
            contact.Organization,
            contact.Phone);

    /// <summary>
    /// Missing reply fields never fail the read. Absent names, email, phone and required address
    /// parts become empty strings, while Organization and Address2 stay null. A missing mailing
    /// address gives empty address fields.
    /// </summary>
    public static RegistrarContact FromWire(GoDaddyContactWire wire)
    {
        var address = wire.AddressMailing;

        return new RegistrarContact(
            wire.NameFirst ?? string.Empty,
            wire.NameLast ?? string.Empty,
            wire.Organization,
            wire.Email ?? string.Empty,
            wire.Phone ?? string.Empty,
            address?.Address1 ?? string.Empty,
            address?.Address2,
            address?.City ?? string.Empty,
            address?.State ?? string.Empty,
            address?.PostalCode ?? string.Empty,
            address?.Country ?? string.Empty);
    }
}
