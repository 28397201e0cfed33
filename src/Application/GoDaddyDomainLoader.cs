/*
 * Turns raw panel input into a validated GoDaddyConnection and a parsed GoDaddyDomainName, runs
 * one API read with them, and wraps the result in GoDaddyLoaded. A loaded value carries either a
 * GoDaddyFailure or the connection, the name and the value read. This lets the calling operations
 * write back with the same connection and name without checking them again. The three public
 * methods differ only in which read they pass to LoadAsync.
 */
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// Opens a validated connection and a parsed domain name, then reads what is needed from
/// them.
/// </summary>
internal sealed class GoDaddyDomainLoader
{
    private readonly IGoDaddyApi _api;

    public GoDaddyDomainLoader(IGoDaddyApi api) => _api = api;

    public Task<GoDaddyLoaded<GoDaddyDomainInfo>> LoadDomainAsync(
        RegistrarConnection raw,
        RegistrarDomain domain,
        CancellationToken ct)
    {
        // The lambda captures ct, so the shared helper needs no token of its own.
        return LoadAsync(raw, domain, (connection, name) =>
            _api.GetDomainAsync(connection, name, ct));
    }

    public Task<GoDaddyLoaded<IReadOnlyList<RegistrarDnsRecord>>> LoadZoneAsync(
        RegistrarConnection raw,
        RegistrarDomain domain,
        CancellationToken ct)
    {
        // Reads every record in the zone.
        return LoadAsync(raw, domain, (connection, name) =>
            _api.GetRecordsAsync(connection, name, ct));
    }

    public Task<GoDaddyLoaded<IReadOnlyList<RegistrarDnsRecord>>> LoadRecordSetAsync(
        RegistrarConnection raw,
        RegistrarDomain domain,
        RegistrarDnsRecord like,
        CancellationToken ct)
    {
        // The like record decides which record set the API returns.
        return LoadAsync(raw, domain, (connection, name) =>
            _api.GetRecordSetAsync(connection, name, like, ct));
    }

    /// <summary>
    /// Checks the connection and the domain name, and turns a failed read into a reason
    /// before the operation can do any work.
    /// </summary>
    private static async Task<GoDaddyLoaded<T>> LoadAsync<T>(
        RegistrarConnection raw,
        RegistrarDomain domain,
        Func<GoDaddyConnection, GoDaddyDomainName, Task<GoDaddyReply<T>>> read)
        where T : class
    {
        var connection = GoDaddyConnection.TryCreate(raw);
        if (connection is null)
        {
            // Unusable settings are reported as AccessDenied, so callers treat them the same as a
            // denial from the registrar.
            return GoDaddyLoaded<T>.Failed(GoDaddyFailure.AccessDenied);
        }

        var name = GoDaddyDomainName.TryParse(domain.Name);
        if (name is null)
        {
            // A name that will not parse is reported as NotFound, and no request is made.
            return GoDaddyLoaded<T>.Failed(GoDaddyFailure.NotFound);
        }

        // The read runs only after both checks have passed.
        var outcome = await read(connection, name);
        // When there is no failure, Value is taken as present, and it is bundled with the checked
        // connection and name for the caller's later writes.
        return outcome.Failure is { } failure
            ? GoDaddyLoaded<T>.Failed(failure)
            : GoDaddyLoaded<T>.Found(connection, name, outcome.Value!);
    }
}
