/*
 * Maps the panel's registrar operations (availability, register, transfer, renew and the active
 * check) onto IGoDaddyApi calls, turning each reply into a ValueResult carrying a
 * RegistrarRefusalReason. Register and transfer first check their input locally in a fixed order:
 * connection, extended attributes, consent witness, name, years and contacts. They then look the
 * domain up, so a domain already held is answered from its current state. Only after that do they
 * fetch agreement keys and submit. Renew and the active check get connection, name and domain info
 * together from GoDaddyDomainLoader. The TimeProvider stamps consent only when an operation
 * carries no agreement of its own.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

internal sealed class GoDaddyOrderOperations
{
    private readonly IGoDaddyApi _api;
    private readonly GoDaddyDomainLoader _loader;
    private readonly TimeProvider _time;

    public GoDaddyOrderOperations(IGoDaddyApi api, GoDaddyDomainLoader loader, TimeProvider time)
    {
        _api = api;
        _loader = loader;
        _time = time;
    }

    public async Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(
        RegistrarAvailabilityContext context,
        CancellationToken ct)
    {
        // When the panel's connection settings yield no connection, the call ends through
        // GoDaddyOutcomes.Denied before the name is parsed or anything is sent.
        var connection = GoDaddyConnection.TryCreate(context.Connection);
        if (connection is null)
        {
            return GoDaddyOutcomes.Denied<RegistrarAvailability>();
        }

        var name = GoDaddyDomainName.TryParse(context.DomainName);
        if (name is null)
        {
            return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.InvalidDomainName);
        }

        var reply = await _api.CheckAvailabilityAsync(connection, name, ct).ConfigureAwait(false);
        // A failed availability call is handed to GoDaddyOutcomes.Refused with ProviderProblem as
        // the reason it is given; otherwise the reply value is returned unchanged.
        return reply.Failure is { } failure
            ? GoDaddyOutcomes.Refused<RegistrarAvailability>(failure, RegistrarRefusalReason.ProviderProblem)
            : ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Done(reply.Value);
    }

    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        RegistrarRegisterContext context,
        CancellationToken ct)
    {
        var connection = GoDaddyConnection.TryCreate(context.Connection);
        if (connection is null)
        {
            return GoDaddyOutcomes.Denied<RegistrarOrder>();
        }

        // Extended attributes that cannot be sent stop the order before any consent, parsing or
        // network work is done.
        if (GoDaddyExtendedAttributes.CannotBeSent(context.ExtendedAttributes))
        {
            return Refused(RegistrarRefusalReason.UnsupportedExtendedAttribute);
        }

        // The witness is built before the name is parsed, so a missing or invalid consent address
        // is reported even when the name would also have failed.
        var witness = WitnessOf(connection, context.Agreement);
        if (witness.Failure is { } consentWrong)
        {
            return GoDaddyOutcomes.Refused<RegistrarOrder>(consentWrong, RegistrarRefusalReason.ProviderProblem);
        }

        var name = GoDaddyDomainName.TryParse(context.DomainName);
        if (name is null)
        {
            return Refused(RegistrarRefusalReason.InvalidDomainName);
        }

        // A term outside GoDaddyLimits.MinYears to MaxYears is refused with ProviderProblem, not
        // with a term-specific reason.
        if (context.Years is < GoDaddyLimits.MinYears or > GoDaddyLimits.MaxYears)
        {
            return Refused(RegistrarRefusalReason.ProviderProblem);
        }

        // Contacts are built from the main contact and the role contacts, and an incomplete set is
        // refused before GoDaddy is contacted.
        var contacts = GoDaddyRoleContacts.Of(context.Contact, context.RoleContacts);
        if (!contacts.IsComplete())
        {
            return Refused(RegistrarRefusalReason.IncompleteContacts);
        }

        // A null result from NormalizeServers is taken as an invalid nameserver list.
        var nameservers = GoDaddyHostName.NormalizeServers(context.Nameservers);
        if (nameservers is null)
        {
            return Refused(RegistrarRefusalReason.InvalidNameserver);
        }

        // A repeated register call for a domain GoDaddy already holds is answered from that domain
        // and never reaches PurchaseAsync. A NotFound lookup returns null, and the purchase goes
        // ahead.
        var claimed = await AnswerFromHeldAsync(connection, name, ct).ConfigureAwait(false);
        if (claimed is not null)
        {
            return claimed;
        }

        // The acceptance takes the agreement keys answered for the domain's TLD.
        var keys = await _api.GetAgreementKeysAsync(connection, name.Tld, context.WhoisPrivacy, false, ct)
            .ConfigureAwait(false);
        if (keys.Failure is { } keysFailure)
        {
            return GoDaddyOutcomes.Refused<RegistrarOrder>(keysFailure, RegistrarRefusalReason.ProviderProblem);
        }

        // The witness is keyed with the agreement keys just fetched. That key request differs from
        // the one in TransferAsync only in its fourth argument: false here, true there.
        var purchase = new GoDaddyPurchase(
            name,
            context.Years,
            context.WhoisPrivacy,
            context.AutoRenew,
            nameservers,
            contacts.Normalized(),
            witness.Value.Keyed(keys.Value));

        var answer = await _api.PurchaseAsync(connection, purchase, ct).ConfigureAwait(false);
        // Success gives an order with no expiry and the third flag true. A StateConflict becomes
        // InvalidDomainName, and every other failure goes through GoDaddyOutcomes.Refused with
        // ProviderProblem.
        return answer.Failure is null
            ? Ordered(name)
            : answer.Failure is GoDaddyFailure.StateConflict
                ? Refused(RegistrarRefusalReason.InvalidDomainName)
                : GoDaddyOutcomes.Refused<RegistrarOrder>(answer.Failure.Value, RegistrarRefusalReason.ProviderProblem);
    }

    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(
        RegistrarTransferContext context,
        CancellationToken ct)
    {
        var connection = GoDaddyConnection.TryCreate(context.Connection);
        if (connection is null)
        {
            return GoDaddyOutcomes.Denied<RegistrarOrder>();
        }

        if (GoDaddyExtendedAttributes.CannotBeSent(context.ExtendedAttributes))
        {
            return Refused(RegistrarRefusalReason.UnsupportedExtendedAttribute);
        }

        var witness = WitnessOf(connection, context.Agreement);
        if (witness.Failure is { } consentWrong)
        {
            return GoDaddyOutcomes.Refused<RegistrarOrder>(consentWrong, RegistrarRefusalReason.ProviderProblem);
        }

        var name = GoDaddyDomainName.TryParse(context.DomainName);
        if (name is null)
        {
            return Refused(RegistrarRefusalReason.InvalidDomainName);
        }

        if (context.Years is < GoDaddyLimits.MinYears or > GoDaddyLimits.MaxYears)
        {
            return Refused(RegistrarRefusalReason.ProviderProblem);
        }

        // A null, empty or whitespace EPP code is refused here. A code that passes is trimmed
        // before it goes into the transfer.
        if (string.IsNullOrWhiteSpace(context.EppCode))
        {
            return Refused(RegistrarRefusalReason.MissingEppCode);
        }

        var contacts = GoDaddyRoleContacts.Of(context.Contact, context.RoleContacts);
        if (!contacts.IsComplete())
        {
            return Refused(RegistrarRefusalReason.IncompleteContacts);
        }

        // As in RegisterAsync, a domain GoDaddy already holds is answered from its state, and
        // TransferInAsync is not called.
        var claimed = await AnswerFromHeldAsync(connection, name, ct).ConfigureAwait(false);
        if (claimed is not null)
        {
            return claimed;
        }

        var keys = await _api.GetAgreementKeysAsync(connection, name.Tld, context.WhoisPrivacy, true, ct)
            .ConfigureAwait(false);
        if (keys.Failure is { } keysFailure)
        {
            return GoDaddyOutcomes.Refused<RegistrarOrder>(keysFailure, RegistrarRefusalReason.ProviderProblem);
        }

        var transfer = new GoDaddyTransfer(
            name,
            context.EppCode.Trim(),
            context.Years,
            context.WhoisPrivacy,
            contacts.Normalized(),
            witness.Value.Keyed(keys.Value));

        var answer = await _api.TransferInAsync(connection, transfer, ct).ConfigureAwait(false);
        // For a transfer a StateConflict maps to NotEligible, where registration maps it to
        // InvalidDomainName.
        return answer.Failure is null
            ? Ordered(name)
            : answer.Failure is GoDaddyFailure.StateConflict
                ? Refused(RegistrarRefusalReason.NotEligible)
                : GoDaddyOutcomes.Refused<RegistrarOrder>(answer.Failure.Value, RegistrarRefusalReason.ProviderProblem);
    }

    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(
        RegistrarRenewContext context,
        CancellationToken ct)
    {
        // The term is checked before the domain is loaded, so an invalid term costs no API call.
        if (context.Years is < GoDaddyLimits.MinYears or > GoDaddyLimits.MaxYears)
        {
            return Refused(RegistrarRefusalReason.ProviderProblem);
        }

        // A load failure goes out through GoDaddyOutcomes.ValueFailure, not Refused as in the
        // order paths.
        var loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        if (loaded.Failure is { } read)
        {
            return GoDaddyOutcomes.ValueFailure<RegistrarOrder>(read, RegistrarRefusalReason.ProviderProblem);
        }

        // An expiry that already covers the asked term means the renewal is already done.
        if (context.CurrentExpiresAt is { } paidThrough)
        {
            // Suppose the caller's paid-through date is D and Years is 2. A GoDaddy expiry at or
            // after D plus two years returns AlreadyDone with that expiry and makes no renew call.
            // A domain with no expiry throws GoDaddyUnexpectedReplyException instead of being
            // treated as unrenewed.
            var covered = loaded.Value.ExpiresAt ??
                          throw new GoDaddyUnexpectedReplyException("GetDomain", "the domain shows no expiry");
            if (covered >= paidThrough.AddYears(context.Years))
            {
                return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(
                    new RegistrarOrder(loaded.Name.Name, covered, false));
            }
        }

        // The renew reply's value is never read, so a successful renewal reports a null expiry and
        // the third flag false.
        var reply = await _api.RenewAsync(loaded.Connection, loaded.Name, context.Years, ct).ConfigureAwait(false);
        return reply.Failure is { } failure
            ? GoDaddyOutcomes.ValueFailure<RegistrarOrder>(failure, RegistrarRefusalReason.ProviderProblem)
            : ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(
                new RegistrarOrder(loaded.Name.Name, null, false));
    }

    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        var loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        // A loaded domain in Failed status is refused with ProviderProblem. Any other status
        // yields the order built by OrderOf.
        return loaded.Failure is { } failure
            ? GoDaddyOutcomes.ValueFailure<RegistrarOrder>(failure, RegistrarRefusalReason.ProviderProblem)
            : loaded.Value.Status is GoDaddyDomainStatus.Failed
                ? Refused(RegistrarRefusalReason.ProviderProblem)
                : ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(OrderOf(loaded.Value));
    }

    /// <summary>Answers from a domain GoDaddy already holds; <c>null</c> when no such domain is held to find.</summary>
    private async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>?> AnswerFromHeldAsync(
        GoDaddyConnection connection,
        GoDaddyDomainName name,
        CancellationToken ct)
    {
        // Only NotFound counts as "not held" and returns null so the caller carries on. Any other
        // lookup failure ends the operation through GoDaddyOutcomes.Refused.
        var held = await _api.GetDomainAsync(connection, name, ct).ConfigureAwait(false);
        if (held.Failure is { } failure)
        {
            return failure is GoDaddyFailure.NotFound
                ? null
                : GoDaddyOutcomes.Refused<RegistrarOrder>(failure, RegistrarRefusalReason.ProviderProblem);
        }

        // A held domain in Failed status is refused instead of being reported as already done.
        return held.Value.Status is GoDaddyDomainStatus.Failed
            ? Refused(RegistrarRefusalReason.ProviderProblem)
            : ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(OrderOf(held.Value));
    }

    private static ValueResult<RegistrarOrder, RegistrarRefusalReason> Ordered(GoDaddyDomainName domain) =>
        ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(
            new RegistrarOrder(domain.Name, null, true));

    /// <summary>
    /// The third flag is true whenever Status is not Active, the same value Ordered gives a fresh
    /// order.
    /// </summary>
    private static RegistrarOrder OrderOf(GoDaddyDomainInfo held) =>
        new(held.Name.Name, held.ExpiresAt, held.Status is not GoDaddyDomainStatus.Active);

    /// <summary>Turns the acceptance an operation carries into the one GoDaddy records — refusing an invalid or missing address.</summary>
    private GoDaddyReply<GoDaddyConsentWitness> WitnessOf(
        GoDaddyConnection connection,
        RegistrarAgreement? agreement)
    {
        // An agreement carried by the operation takes precedence, and its own IP address must
        // parse. A bad address fails with ConsentAddressInvalid and does not fall back to the
        // connection's address.
        if (agreement is not null)
        {
            var witnessed = GoDaddyConsentAddress.TryParse(agreement.IpAddress);
            return witnessed is null
                ? GoDaddyReply<GoDaddyConsentWitness>.Refused(GoDaddyFailure.ConsentAddressInvalid)
                : GoDaddyReply<GoDaddyConsentWitness>.Answered(new GoDaddyConsentWitness(agreement.AcceptedAt, witnessed));
        }

        // Without an agreement, the connection's configured consent address is used, stamped with
        // the current UTC time from _time. If the connection has none, the result is
        // ConsentAddressMissing.
        return connection.ConsentAddress is null
            ? GoDaddyReply<GoDaddyConsentWitness>.Refused(GoDaddyFailure.ConsentAddressMissing)
            : GoDaddyReply<GoDaddyConsentWitness>.Answered(new GoDaddyConsentWitness(_time.GetUtcNow(), connection.ConsentAddress));
    }

    /// <summary>
    /// Builds a refusal with only a reason; provider failures go through GoDaddyOutcomes instead.
    /// </summary>
    private static ValueResult<RegistrarOrder, RegistrarRefusalReason> Refused(RegistrarRefusalReason reason) =>
        ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(reason);
}
