using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>What it costs to pull a domain in: the holder's code and who it says will hold it.</summary>
internal sealed record GoDaddyTransfer(
    GoDaddyDomainName Domain,
    string AuthCode,
    int Years,
    bool Privacy,
    GoDaddyRoleContacts? Contacts,
    GoDaddyConsent Consent)
{
    /// <summary>The auth code is masked, so printing a transfer never leaks it.</summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // This replaces the record's generated member list, so a member added to the record is
        // left out of ToString until it is written here too.
        builder.Append("Domain = ").Append(Domain);
        builder.Append(", AuthCode = ").Append("***");
        builder.Append(", Years = ").Append(Years);
        builder.Append(", Privacy = ").Append(Privacy);
        builder.Append(", Contacts = ").Append(Contacts);
        builder.Append(", Consent = ").Append(Consent);

        // Returning true tells the record's ToString that members were written.
        return true;
    }
}
