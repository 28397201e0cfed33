namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>The <c>address</c> object the registration request carries inside a contact.</summary>
/// <remarks>
/// Every member is optional on the wire; <c>Country</c> is an ISO 3166-1 alpha-2 code. The printed form names no
/// member, so an address never reaches a log through <c>ToString</c>.
/// </remarks>
internal sealed record GoDaddyAddressWire(
    string? Address1,
    string? Address2,
    string? City,
    string? Country,
    string? PostalCode,
    string? State)
{
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // A fixed text stands for all members, so a member added later still stays out of
        // ToString.
        builder.Append("the members are not printed");
        return true;
    }
}
