/*
 * Returns one page of the account's domains for the panel. The cursor is the name of the last
 * domain on the previous page; it is parsed into a marker that the API lists after. Rows with
 * Failed status are left out of the page, and a next cursor is given only when the page came back
 * full.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// Lists the account's domains a page at a time.
/// </summary>
internal sealed class GoDaddyDomainListOperations
{
    private readonly IGoDaddyApi _api;

    public GoDaddyDomainListOperations(IGoDaddyApi api) => _api = api;

    public async Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListDomainsAsync(
        RegistrarDomainListContext context,
        CancellationToken ct)
    {
        // Unusable settings are reported through GoDaddyOutcomes.Denied, without a request.
        var connection = GoDaddyConnection.TryCreate(context.Connection);
        if (connection is null)
        {
            return GoDaddyOutcomes.Denied<RegistrarDomainPage>();
        }

        // A null cursor means the first page. A cursor that is present but will not parse is
        // refused, rather than silently restarting from the first page.
        var marker = GoDaddyDomainName.TryParse(context.Cursor);
        if (context.Cursor is not null && marker is null)
        {
            return ValueResult<RegistrarDomainPage, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.CouldNotBeEncoded);
        }

        var reply = await _api.ListDomainsAsync(connection, marker, GoDaddyLimits.DomainPageSize, ct);

        if (reply.Failure is { } failure)
        {
            return GoDaddyOutcomes.Refused<RegistrarDomainPage>(
                failure, RegistrarRefusalReason.CouldNotBeEncoded);
        }

        var rows = reply.Value.Rows;

        // The domain's name is passed as both arguments of RegistrarDomain.
        var domains = rows
            .Where(row => row.Status != GoDaddyDomainStatus.Failed)
            .Select(row => new RegistrarListedDomain(
                new RegistrarDomain(row.Name.Name, row.Name.Name),
                row.ExpiresAt))
            .ToList();

        // The cursor comes from the unfiltered rows, so a Failed last row still moves paging
        // forward. For example, with a page size of 100, 100 rows give the last name as the
        // cursor, and 99 rows give null, which ends paging.
        string? next = rows.Count < GoDaddyLimits.DomainPageSize ? null : rows[^1].Name.Name;
        return ValueResult<RegistrarDomainPage, RegistrarRefusalReason>.Done(
            new RegistrarDomainPage(domains, next));
    }
}
