namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>Maps to GoDaddy's ContactsV2 schema object (admin + billing + registrant + tech).</summary>
internal sealed record GoDaddyContactsWire(
    GoDaddyContactWire ContactAdmin,
    GoDaddyContactWire ContactBilling,
    GoDaddyContactWire ContactRegistrant,
    GoDaddyContactWire ContactTech)
{
}
