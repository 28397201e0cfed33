using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>What makes a contact one GoDaddy will accept, and the shape it is sent in.</summary>
internal static class GoDaddyContacts
{
    // The length of an ISO 3166-1 alpha-2 country code.
    private const int CountryCodeLength = 2;

    /// <summary>
    /// True when no required detail is left out; spaces alone leave a field missing, at the command
    /// rather than at GoDaddy.
    /// </summary>
    public static bool IsComplete(RegistrarContact contact) =>
        contact.Country.Trim() is { Length: CountryCodeLength } country && country.All(char.IsAsciiLetter)
        && !string.IsNullOrWhiteSpace(contact.FirstName)
        && !string.IsNullOrWhiteSpace(contact.LastName)
        && !string.IsNullOrWhiteSpace(contact.Email)
        && !string.IsNullOrWhiteSpace(contact.Phone)
        && !string.IsNullOrWhiteSpace(contact.Address1)
        && !string.IsNullOrWhiteSpace(contact.City)
        && !string.IsNullOrWhiteSpace(contact.State)
        && !string.IsNullOrWhiteSpace(contact.PostalCode);

    /// <summary>
    /// The contact with every field trimmed, a blank organization or second address set to
    /// <c>null</c> — GoDaddy reads <c>null</c> where the details do not apply, never a blank. The
    /// country code is written out upper-case.
    /// </summary>
    public static RegistrarContact Normalize(RegistrarContact contact) => new(
        contact.FirstName.Trim(),
        contact.LastName.Trim(),
        NullWhenBlank(contact.Organization),
        contact.Email.Trim(),
        contact.Phone.Trim(),
        contact.Address1.Trim(),
        NullWhenBlank(contact.Address2),
        contact.City.Trim(),
        contact.State.Trim(),
        contact.PostalCode.Trim(),
        contact.Country.Trim().ToUpperInvariant());

    /// <summary>
    /// A null or all-space value becomes null; anything else is trimmed, so "  Suite 4 " becomes
    /// "Suite 4".
    /// </summary>
    private static string? NullWhenBlank(string? text) =>
        text?.Trim() is { Length: > 0 } trimmed ? trimmed : null;
}
