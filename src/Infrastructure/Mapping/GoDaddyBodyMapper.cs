/*
 * Turns purchase, transfer, contact and domain-change requests into the wire records sent as
 * request bodies. Purchase and Transfer both build their consent through Consent, so agreement
 * times are always written in one format. The four role contacts go through
 * GoDaddyContactMapper.ToWire.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;

using System.Globalization;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

internal static class GoDaddyBodyMapper
{
    /// <summary>
    /// Used on the UTC form of AgreedAt, so an agreement at 14:30:05 at +02:00 is written as
    /// 12:30:05 with a literal Z, and fractions of a second are dropped.
    /// </summary>
    private const string AgreedAtFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";

    /// <summary>
    /// Transfer takes no auto-renew input, so every transfer body sends RenewAuto as false.
    /// </summary>
    private const bool TransferRenewsAutomatically = false;

    public static GoDaddyConsentWire Consent(GoDaddyConsent consent) =>
        new(consent.AgreedAt.UtcDateTime.ToString(AgreedAtFormat, CultureInfo.InvariantCulture), consent.AgreedBy, consent.AgreementKeys);

    public static GoDaddyPurchaseWire Purchase(GoDaddyPurchase purchase) =>
        new(
            Consent(purchase.Consent),
            GoDaddyContactMapper.ToWire(purchase.Contacts.Admin),
            GoDaddyContactMapper.ToWire(purchase.Contacts.Billing),
            GoDaddyContactMapper.ToWire(purchase.Contacts.Registrant),
            GoDaddyContactMapper.ToWire(purchase.Contacts.Technical),
            purchase.Domain.Name,
            purchase.Nameservers.Count == 0 ? null : purchase.Nameservers,
            purchase.Years,
            purchase.Privacy,
            purchase.AutoRenew);

    public static GoDaddyTransferWire Transfer(GoDaddyTransfer transfer) =>
        new(
            transfer.AuthCode,
            Consent(transfer.Consent),
            GoDaddyContactMapper.ToWire(transfer.Contacts.Admin),
            GoDaddyContactMapper.ToWire(transfer.Contacts.Billing),
            GoDaddyContactMapper.ToWire(transfer.Contacts.Registrant),
            GoDaddyContactMapper.ToWire(transfer.Contacts.Technical),
            transfer.Years,
            transfer.Privacy,
            TransferRenewsAutomatically);

    public static GoDaddyContactsWire Contacts(GoDaddyRoleContacts contacts) =>
        new(
            GoDaddyContactMapper.ToWire(contacts.Admin),
            GoDaddyContactMapper.ToWire(contacts.Billing),
            GoDaddyContactMapper.ToWire(contacts.Registrant),
            GoDaddyContactMapper.ToWire(contacts.Technical));

    /// <summary>
    /// Values pass through unchanged. Unlike Purchase, an empty nameserver list is not turned into
    /// null here.
    /// </summary>
    public static GoDaddyDomainChangeWire DomainChange(GoDaddyDomainChange change) =>
        new(change.Locked, change.Nameservers, change.AutoRenew);
}
