using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;
using RefusalReason = Hostpanel.Sdk.Plugins.Enums.RegistrarRefusalReason;
using RoleContacts = Renrelia.Hostpanel.Plugins.GoDaddy.Domain.GoDaddyRoleContacts;
using SdkContact = Hostpanel.Sdk.Plugins.Registrar.RegistrarContact;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// The registrar operations that change or read the settings of an
/// existing domain: locking it, starting a transfer, its nameservers,
/// its contacts and the flags a buyer can turn off and on.
/// </summary>
internal sealed class GoDaddySettingsOperations
{
    /// <summary>
    /// Takes <paramref name="api"/> and <paramref name="loader"/>.
    /// </summary>
    /// <param name="api">The GoDaddy gateway.</param>
    /// <param name="loader">The domain lookup.</param>
    public GoDaddySettingsOperations(IGoDaddyApi api, GoDaddyDomainLoader loader)
    {
        _api = api;
        _loader = loader;
    }

    /// <summary>
    /// Starts an outgoing transfer by unlocking the domain. Already
    /// unlocked answers already done.
    /// </summary>
    /// <param name="context">The domain and the connection.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The outcome, never the code itself.</returns>
    public async Task<OperationResult<RefusalReason>> InitiateOutgoingTransferAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        // Each operation loads the domain first, so a state GoDaddy already holds answers already
        // done and no write is sent. A failed load ends the call before anything is changed.
        GoDaddyLoaded<GoDaddyDomainInfo> loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ActionFailure(failure, RefusalReason.OperationFailed);
        }

        // Unlocking is the whole start of the transfer. An unlocked domain has nothing left to do,
        // so only a locked one gets a write, and that write is Lock(false).
        if (!loaded.Value.Locked)
        {
            return OperationResult<RefusalReason>.AlreadyDone();
        }

        return await ChangeAsync(loaded, GoDaddyDomainChange.Lock(false), RefusalReason.OperationFailed, ct);
    }

    /// <summary>
    /// Reads the registrar's own code the outgoing transfer is done with.
    /// </summary>
    /// <param name="context">The domain and the connection.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The code, or a refusal.</returns>
    public async Task<ValueResult<RegistrarEppCode, RefusalReason>> GetEppCodeAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        GoDaddyLoaded<GoDaddyDomainInfo> loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ValueFailure<RegistrarEppCode>(failure, RefusalReason.OperationFailed);
        }

        // A domain GoDaddy reports without a code is refused as data not available, not failed, so
        // the caller can tell it apart from a failed lookup.
        return loaded.Value.AuthCode is { } code
            ? ValueResult<RegistrarEppCode, RefusalReason>.Done(new RegistrarEppCode(code))
            : ValueResult<RegistrarEppCode, RefusalReason>.Refused(RefusalReason.DataNotAvailable);
    }

    /// <summary>
    /// Points the domain at the nameservers the order asks for. The list
    /// is written whole.
    /// </summary>
    /// <param name="context">The domain, the nameservers and the connection.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The outcome.</returns>
    public async Task<OperationResult<RefusalReason>> SetNameserversAsync(
        RegistrarNameserversContext context,
        CancellationToken ct)
    {
        // The servers are normalized before both the empty check and the comparison, so what is
        // compared is exactly what is written.
        IReadOnlyList<string> wanted = GoDaddyHostName.NormalizeServers(context.Nameservers);

        // An empty or null list is refused before any GoDaddy call, so this path never writes an
        // empty server list.
        if (wanted is not { Count: > 0 })
        {
            return OperationResult<RefusalReason>.Refused(RefusalReason.NameserversNotSet);
        }

        GoDaddyLoaded<GoDaddyDomainInfo> loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ActionFailure(failure, RefusalReason.NameserversNotSet);
        }

        // When GoDaddy already lists the wanted servers, no write is sent.
        if (GoDaddyHostName.SameServers(loaded.Value.Nameservers, wanted))
        {
            return OperationResult<RefusalReason>.AlreadyDone();
        }

        return await ChangeAsync(loaded, GoDaddyDomainChange.Servers(wanted), RefusalReason.NameserversNotSet, ct);
    }

    /// <summary>
    /// Turns auto-renew of the domain off and on.
    /// </summary>
    /// <param name="context">The domain, the switch and the connection.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The outcome.</returns>
    public async Task<OperationResult<RefusalReason>> SetAutoRenewAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        GoDaddyLoaded<GoDaddyDomainInfo> loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ActionFailure(failure, RefusalReason.OperationFailed);
        }

        // A switch that already matches answers already done without a write.
        if (loaded.Value.AutoRenew == context.Enabled)
        {
            return OperationResult<RefusalReason>.AlreadyDone();
        }

        return await ChangeAsync(
            loaded,
            GoDaddyDomainChange.Renewal(context.Enabled),
            RefusalReason.OperationFailed,
            ct);
    }

    /// <summary>
    /// Turns the transfer lock of the domain off and on.
    /// </summary>
    /// <param name="context">The domain, the switch and the connection.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The outcome.</returns>
    public async Task<OperationResult<RefusalReason>> SetRegistrarLockAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        GoDaddyLoaded<GoDaddyDomainInfo> loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ActionFailure(failure, RefusalReason.OperationFailed);
        }

        // Enabled means locked. A matching lock answers already done without a write.
        if (loaded.Value.Locked == context.Enabled)
        {
            return OperationResult<RefusalReason>.AlreadyDone();
        }

        return await ChangeAsync(
            loaded,
            GoDaddyDomainChange.Lock(context.Enabled),
            RefusalReason.OperationFailed,
            ct);
    }

    /// <summary>
    /// Reports the privacy switch GoDaddy reports, and refuses to change
    /// it: a switch that already matches answers already done, any other
    /// answers not supported.
    /// </summary>
    /// <param name="context">The domain and the connection.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The outcome.</returns>
    public async Task<OperationResult<RefusalReason>> SetWhoisPrivacyAsync(
        RegistrarFlagContext context,
        CancellationToken ct)
    {
        GoDaddyLoaded<GoDaddyDomainInfo> loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ActionFailure(failure, RefusalReason.OperationFailed);
        }

        // Privacy is never written here. Only a state that already matches succeeds, and any
        // request to change it answers not supported.
        return loaded.Value.Privacy == context.Enabled
            ? OperationResult<RefusalReason>.AlreadyDone()
            : OperationResult<RefusalReason>.NotSupported();
    }

    /// <summary>
    /// Reads the registrant details GoDaddy reports for the domain.
    /// </summary>
    /// <param name="context">The domain and the connection.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The contact, or a reason it cannot be reported.</returns>
    public async Task<ValueResult<SdkContact, RefusalReason>> GetContactAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        GoDaddyLoaded<GoDaddyDomainInfo> loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ValueFailure<SdkContact>(failure, RefusalReason.OperationFailed);
        }

        // A domain without a reported registrant answers not found rather than a refusal.
        return loaded.Value.Registrant is { } contact
            ? ValueResult<SdkContact, RefusalReason>.Done(contact)
            : ValueResult<SdkContact, RefusalReason>.NotFound();
    }

    /// <summary>
    /// Replaces the registrant GoDaddy holds for the domain. All roles are
    /// written together with it.
    /// </summary>
    /// <param name="context">The domain, the new registrant and the connection.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The outcome.</returns>
    public async Task<OperationResult<RefusalReason>> SetContactAsync(
        RegistrarContactContext context,
        CancellationToken ct)
    {
        // Attributes that cannot be sent are refused before any call, so nothing is loaded or
        // written for them.
        if (GoDaddyExtendedAttributes.CannotBeSent(context.ExtendedAttributes))
        {
            return OperationResult<RefusalReason>.Refused(RefusalReason.Other);
        }

        // The registrant and the role contacts are joined into one set. An incomplete set is
        // refused before the domain is loaded.
        RoleContacts contacts = RoleContacts.Of(context.Contact, context.RoleContacts);

        if (!contacts.IsComplete())
        {
            return OperationResult<RefusalReason>.Refused(RefusalReason.AdminContactRequired);
        }

        GoDaddyLoaded<GoDaddyDomainInfo> loaded = await _loader.LoadDomainAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ActionFailure(failure, RefusalReason.AdminContactRequired);
        }

        // When GoDaddy already holds this exact set, no write is sent.
        if (contacts.IsHeldBy(loaded.Value))
        {
            return OperationResult<RefusalReason>.AlreadyDone();
        }

        // Contacts go through their own call, not ChangeDomainAsync, and always as the normalized
        // set, so every role is rewritten together.
        GoDaddyReply reply = await _api.ChangeContactsAsync(
            loaded.Connection,
            loaded.Name,
            contacts.Normalized(),
            ct);

        return Answer(reply, RefusalReason.AdminContactRequired);
    }

    /// <summary>
    /// Applies one change and answers what GoDaddy said to it.
    /// </summary>
    /// <param name="loaded">The domain and its connection.</param>
    /// <param name="change">What GoDaddy is asked to change.</param>
    /// <param name="whenInvalid">What a rejected change means.</param>
    /// <param name="ct">Cancels GoDaddy's request.</param>
    /// <returns>The outcome.</returns>
    private async Task<OperationResult<RefusalReason>> ChangeAsync(
        GoDaddyLoaded<GoDaddyDomainInfo> loaded,
        GoDaddyDomainChange change,
        RefusalReason whenInvalid,
        CancellationToken ct)
    {
        // The write uses the connection and name the load resolved, not the raw context, so it
        // targets the domain exactly as it was found.
        GoDaddyReply reply = await _api.ChangeDomainAsync(loaded.Connection, loaded.Name, change, ct);

        return Answer(reply, whenInvalid);
    }

    /// <summary>
    /// Translates one change result.
    /// </summary>
    /// <param name="reply">What GoDaddy answered.</param>
    /// <param name="whenInvalid">What a rejected change means.</param>
    /// <returns>The outcome.</returns>
    private static OperationResult<RefusalReason> Answer(GoDaddyReply reply, RefusalReason whenInvalid)
    {
        // Any reply without a failure counts as done. A failure carries whenInvalid as its reason.
        return reply.Failure is { } failure
            ? GoDaddyOutcomes.ActionFailure(failure, whenInvalid)
            : OperationResult<RefusalReason>.Done();
    }

    private readonly IGoDaddyApi _api;

    private readonly GoDaddyDomainLoader _loader;
}
