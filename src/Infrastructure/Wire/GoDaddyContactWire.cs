using System.Text;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>Wire-format contact used for create / modify operations.</summary>
internal sealed record GoDaddyContactWire(
    GoDaddyAddressWire AddressMailing,
    string Email,
    string NameFirst,
    string NameLast,
    string? Organization,
    string Phone)
{
    /// <summary>Keeps personal contact data out of the string form.</summary>
    private bool PrintMembers(StringBuilder builder)
    {
        // Fixed text replaces all members, so a logged contact never shows email, phone, names or
        // address.
        builder.Append("the members are not printed");
        return true;
    }
}
