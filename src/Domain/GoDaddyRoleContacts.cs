using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// Who GoDaddy is told holds each role of a domain, resolved from what the order entry asked of it.
/// </summary>
/// <remarks>
/// The four roles arrive separately and may name four people. Setting one of them to a contact that
/// differs from the others hands the domain's control to that person, so a role left blank is filled
/// from the registrant rather than invented.
/// </remarks>
internal sealed record GoDaddyRoleContacts(
    RegistrarContact Registrant,
    RegistrarContact Admin,
    RegistrarContact Technical,
    RegistrarContact Billing)
{
    /// <summary>
    /// The registrant goes in as given, and each other role is taken from the roles the order sent,
    /// with the registrant passed as its fallback.
    /// </summary>
    public static GoDaddyRoleContacts Of(RegistrarContact registrant, RegistrarRoleContacts roles) => new(
        registrant,
        roles.AdminOr(registrant),
        roles.TechnicalOr(registrant),
        roles.BillingOr(registrant));

    /// <summary>
    /// All four roles must pass, so one incomplete contact, even a copied registrant, fails the
    /// whole set.
    /// </summary>
    public bool IsComplete()
        => GoDaddyContacts.IsComplete(Registrant)
            && GoDaddyContacts.IsComplete(Admin)
            && GoDaddyContacts.IsComplete(Technical)
            && GoDaddyContacts.IsComplete(Billing);

    /// <summary>Whether the account already holds exactly these four people, in every role.</summary>
    /// <remarks>
    /// A domain carries one registrant, one administrative, one technical and one billing contact,
    /// and only ever the same four. Reading them back is what makes an order not to bill twice.
    /// </remarks>
    public bool IsHeldBy(GoDaddyDomainInfo info)
        => Holds(info.Registrant, Registrant)
            && Holds(info.Admin, Admin)
            && Holds(info.Technical, Technical)
            && Holds(info.Billing, Billing);

    /// <summary>
    /// Builds a new set and leaves this one as it was, so comparisons elsewhere still see the raw
    /// contacts.
    /// </summary>
    public GoDaddyRoleContacts Normalized()
        => new(
            GoDaddyContacts.Normalize(Registrant),
            GoDaddyContacts.Normalize(Admin),
            GoDaddyContacts.Normalize(Technical),
            GoDaddyContacts.Normalize(Billing));

    /// <summary>
    /// Both sides are normalised before comparing, so differences Normalize removes don't count. A
    /// role the domain does not report never matches, so the order goes ahead.
    /// </summary>
    private static bool Holds(RegistrarContact? held, RegistrarContact wanted)
        => held is not null && GoDaddyContacts.Normalize(held) == GoDaddyContacts.Normalize(wanted);
}
