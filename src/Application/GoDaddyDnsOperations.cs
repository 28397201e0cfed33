/*
 * Reads and changes a domain's DNS records. Each method checks the incoming record first, then
 * loads data through GoDaddyDomainLoader: either the whole zone, or the record set that the API
 * matches to a given record. It compares the records already held with the request, so work that
 * is already done returns AlreadyDone and makes no write. Writes act on whole record sets. Adding
 * sends the new record. Removing replaces the set with the records that remain, or deletes the set
 * when none would remain. Loader and reply failures are turned into panel results through
 * GoDaddyOutcomes.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// Reads, adds, replaces, and removes DNS records.
/// </summary>
internal sealed class GoDaddyDnsOperations
{
    private readonly IGoDaddyApi _api;
    private readonly GoDaddyDomainLoader _loader;

    public GoDaddyDnsOperations(IGoDaddyApi api, GoDaddyDomainLoader loader)
    {
        _api = api;
        _loader = loader;
    }

    public async Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        // The whole zone is loaded; a failure is mapped with CouldNotBeEncoded as the refusal
        // reason, unlike the write methods, which pass NothingToDo.
        var loaded = await _loader.LoadZoneAsync(context.Connection, context.Domain, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ValueFailure<IReadOnlyList<RegistrarDnsRecord>>(
                failure, RegistrarRefusalReason.CouldNotBeEncoded);
        }

        return ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>.Done(loaded.Value);
    }

    public async Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(
        RegistrarDnsRecordContext context,
        CancellationToken ct)
    {
        // A record that fails IsAcceptable is refused before any request is made.
        if (!GoDaddyDnsRecords.IsAcceptable(context.Record))
        {
            return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.NothingToDo);
        }

        var loaded = await _loader.LoadRecordSetAsync(context.Connection, context.Domain, context.Record, ct);

        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ActionFailure(failure, RegistrarRefusalReason.NothingToDo);
        }

        // If an equal record is already held, adding again would duplicate it, so the call reports
        // AlreadyDone and writes nothing.
        if (loaded.Value.Any(held => GoDaddyDnsRecords.Same(held, context.Record)))
        {
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        }

        // The connection and parsed name come from the loader, so they are not checked a second
        // time.
        return Answer(await _api.AddRecordsAsync(loaded.Connection, loaded.Name, [context.Record], ct));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(
        RegistrarDnsRecordUpdateContext context,
        CancellationToken ct)
    {
        // Both the old and the new record must pass, because either one may be written or used to
        // find a set.
        if (!GoDaddyDnsRecords.IsAcceptable(context.Current)
            || !GoDaddyDnsRecords.IsAcceptable(context.Updated))
        {
            return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.NothingToDo);
        }

        var currentLoad = await _loader.LoadRecordSetAsync(context.Connection, context.Domain, context.Current, ct);

        if (currentLoad.Failure is { } currentFailure)
        {
            return GoDaddyOutcomes.ActionFailure(currentFailure, RegistrarRefusalReason.NothingToDo);
        }

        // When both records fall in one set, the first load is reused and no second read is made;
        // otherwise the set for the updated record is loaded separately.
        bool sameSet = GoDaddyDnsRecords.InSameSet(context.Current, context.Updated);
        var updatedLoad = sameSet
            ? currentLoad
            : await _loader.LoadRecordSetAsync(context.Connection, context.Domain, context.Updated, ct);

        if (updatedLoad.Failure is { } updatedFailure)
        {
            return GoDaddyOutcomes.ActionFailure(updatedFailure, RegistrarRefusalReason.NothingToDo);
        }

        var held = currentLoad.Value.FirstOrDefault(record => GoDaddyDnsRecords.Same(record, context.Current));
        // The current record is gone. If a record already satisfies the update, the change counts
        // as made; otherwise the call reports NotFound.
        if (held is null)
        {
            return updatedLoad.Value.Any(record => GoDaddyDnsRecords.Satisfies(record, context.Updated))
                ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                : OperationResult<RegistrarRefusalReason>.NotFound();
        }

        // The held record already matches the requested values, so no write is needed.
        if (GoDaddyDnsRecords.Satisfies(held, context.Updated))
        {
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        }

        // Within one set, a single replace writes the set with the current record swapped for the
        // updated one.
        if (sameSet)
        {
            var remaining = GoDaddyDnsRecords.Replace(updatedLoad.Value, context.Current, context.Updated);
            return Answer(await _api.ReplaceRecordsAsync(updatedLoad.Connection, updatedLoad.Name,
                context.Updated, remaining, ct));
        }

        // Across sets, the updated record is added before the current one is removed. If the add
        // fails, the call returns early and the old record stays in place. If the record is
        // already present, only the removal runs.
        if (!updatedLoad.Value.Any(record => GoDaddyDnsRecords.Satisfies(record, context.Updated)))
        {
            var added = await _api.AddRecordsAsync(updatedLoad.Connection, updatedLoad.Name,
                [context.Updated], ct);
            if (added.Failure is not null)
            {
                return Answer(added);
            }
        }

        // Removal works on the set loaded for the current record, not on the updated record's set.
        return Answer(await RemoveAsync(currentLoad, context.Current, ct));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(
        RegistrarDnsRecordRemovalContext context,
        CancellationToken ct)
    {
        // Only the type and host are checked here, unlike add and update, which check the whole
        // record with IsAcceptable.
        if (!GoDaddyDnsRecords.IsSupported(context.Record.Type)
            || !GoDaddyHostName.IsRecordName(context.Record.Host))
        {
            return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.NothingToDo);
        }

        var loaded = await _loader.LoadRecordSetAsync(context.Connection, context.Domain, context.Record, ct);
        if (loaded.Failure is { } failure)
        {
            return GoDaddyOutcomes.ActionFailure(failure, RegistrarRefusalReason.NothingToDo);
        }

        // Deleting a record that is not held counts as already done.
        if (loaded.Value.All(held => !GoDaddyDnsRecords.Same(held, context.Record)))
        {
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        }

        return Answer(await RemoveAsync(loaded, context.Record, ct));
    }

    /// <summary>
    /// Computes the set without the record. For example, removing one of two records at a host
    /// leaves one, so the set is replaced; removing the only record leaves zero, so the set is
    /// deleted.
    /// </summary>
    private async Task<Domain.GoDaddyReply> RemoveAsync(
        GoDaddyLoaded<IReadOnlyList<RegistrarDnsRecord>> set,
        RegistrarDnsRecord record,
        CancellationToken ct)
    {
        var remaining = GoDaddyDnsRecords.Without(set.Value, record);
        return remaining.Count == 0
            ? await _api.DeleteRecordsAsync(set.Connection, set.Name, record, ct)
            : await _api.ReplaceRecordsAsync(set.Connection, set.Name, record, remaining, ct);
    }

    /// <summary>
    /// Maps a reply without a failure to Done and passes any failure through GoDaddyOutcomes with
    /// NothingToDo.
    /// </summary>
    private static OperationResult<RegistrarRefusalReason> Answer(Domain.GoDaddyReply reply)
    {
        return reply.Failure is { } failure
            ? GoDaddyOutcomes.ActionFailure(failure, RegistrarRefusalReason.NothingToDo)
            : OperationResult<RegistrarRefusalReason>.Done();
    }
}
