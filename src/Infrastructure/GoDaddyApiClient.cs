/*
 * Maps registrar operations onto GoDaddy REST calls. Each public method builds a GoDaddyCall from
 * an operation name, HTTP method, path and optional JSON body, then hands it to one of three
 * senders. QueryAsync parses a successful body into a typed result. ChangeAsync only reports
 * acceptance, and OrderAsync also requires the reply to carry an order id. Every refusal goes
 * through FailureOf, which reads and classifies the error, logs it unless it is a not-found, and
 * throws when no classification applies.
 */
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure;

internal sealed class GoDaddyApiClient : IGoDaddyApi
{
    /// <summary>
    /// The one HTTP sender used by QueryAsync, ChangeAsync and OrderAsync; the connection is passed
    /// per call rather than stored, so one client can serve several accounts.
    /// </summary>
    private readonly GoDaddyHttp _http;
    /// <summary>
    /// Used only by FailureOf, to warn about refused calls.
    /// </summary>
    private readonly ILogger _logger;

    public GoDaddyApiClient(GoDaddyHttp http, ILogger logger)
    {
        _http = http;
        _logger = logger;
    }

    /// <inheritdoc/>
    public Task<GoDaddyReply<GoDaddyDomainInfo>> GetDomainAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, CancellationToken ct)
        => QueryAsync(
            connection,
            new GoDaddyCall("GetDomain", HttpMethod.Get, GoDaddyPaths.Domain(domain.Name), null, true),
            body => GoDaddyDomainReader.Read(domain, GoDaddyJson.Read<GoDaddyDomainWire>("GetDomain", body)),
            ct);

    /// <inheritdoc/>
    public Task<GoDaddyReply<RegistrarAvailability>> CheckAvailabilityAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, CancellationToken ct)
    {
        // A FULL check is requested, and ReadAvailability trusts the answer only when it is also
        // marked definitive.
        var path = GoDaddyPaths.WithQuery(
            "/v1/domains/available",
            ("domain", domain.Name),
            ("checkType", "FULL"));

        return QueryAsync(
            connection,
            new GoDaddyCall("CheckAvailability", HttpMethod.Get, path),
            body => ReadAvailability("CheckAvailability", body),
            ct);
    }

    /// <inheritdoc/>
    public Task<GoDaddyReply<IReadOnlyList<string>>> GetAgreementKeysAsync
        (GoDaddyConnection connection, string tld, bool privacy, bool forTransfer, CancellationToken ct)
    {
        // Only one TLD is sent in the tlds parameter. GoDaddyPaths.Flag turns each bool into its
        // query-string form.
        var path = GoDaddyPaths.WithQuery(
            "/v1/domains/agreements",
            ("tlds", tld),
            ("privacy", GoDaddyPaths.Flag(privacy)),
            ("forTransfer", GoDaddyPaths.Flag(forTransfer)));

        return QueryAsync(
            connection,
            new GoDaddyCall("GetAgreements", HttpMethod.Get, path),
            body => ReadAgreementKeys("GetAgreements", body),
            ct);
    }

    /// <inheritdoc/>
    public Task<GoDaddyReply> PurchaseAsync
        (GoDaddyConnection connection, GoDaddyPurchase purchase, CancellationToken ct)
        => OrderAsync(
            connection,
            new GoDaddyCall(
                "Purchase",
                HttpMethod.Post,
                "/v1/domains/purchase",
                GoDaddyJson.Write(GoDaddyBodyMapper.Purchase(purchase))),
            ct);

    /// <inheritdoc/>
    public Task<GoDaddyReply> RenewAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, int years, CancellationToken ct)
        => OrderAsync(
            connection,
            new GoDaddyCall(
                "Renew",
                HttpMethod.Post,
                GoDaddyPaths.Renew(domain.Name),
                GoDaddyJson.Write(new GoDaddyRenewWire(years))),
            ct);

    /// <inheritdoc/>
    public Task<GoDaddyReply> TransferInAsync
        (GoDaddyConnection connection, GoDaddyTransfer transfer, CancellationToken ct)
        => OrderAsync(
            connection,
            new GoDaddyCall(
                "TransferIn",
                HttpMethod.Post,
                GoDaddyPaths.Transfer(transfer.Domain.Name),
                GoDaddyJson.Write(GoDaddyBodyMapper.Transfer(transfer))),
            ct);

    /// <inheritdoc/>
    public Task<GoDaddyReply> ChangeDomainAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, GoDaddyDomainChange change, CancellationToken ct)
        => ChangeAsync(
            connection,
            new GoDaddyCall(
                "ChangeDomain",
                HttpMethod.Patch,
                GoDaddyPaths.Domain(domain.Name),
                GoDaddyJson.Write(GoDaddyBodyMapper.DomainChange(change))),
            ct);

    /// <inheritdoc/>
    public Task<GoDaddyReply> ChangeContactsAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, GoDaddyRoleContacts contacts, CancellationToken ct)
        => ChangeAsync(
            connection,
            new GoDaddyCall(
                "ChangeContacts",
                HttpMethod.Patch,
                GoDaddyPaths.Contacts(domain.Name),
                GoDaddyJson.Write(GoDaddyBodyMapper.Contacts(contacts))),
            ct);

    /// <inheritdoc/>
    public Task<GoDaddyReply<IReadOnlyList<RegistrarDnsRecord>>> GetRecordsAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, CancellationToken ct)
        => QueryAsync(
            connection,
            new GoDaddyCall("GetRecords", HttpMethod.Get, GoDaddyPaths.Records(domain.Name), null, true),
            body => ReadRecords("GetRecords", body),
            ct);

    /// <inheritdoc/>
    public Task<GoDaddyReply<IReadOnlyList<RegistrarDnsRecord>>> GetRecordSetAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, RegistrarDnsRecord like, CancellationToken ct)
        => QueryAsync(
            connection,
            new GoDaddyCall(
                "GetRecordSet",
                HttpMethod.Get,
                GoDaddyPaths.RecordSet(domain.Name, GoDaddyRecordMapper.WordOf(like.Type), like.Host),
                null,
                true),
            body => ReadRecords("GetRecordSet", body),
            ct);

    /// <inheritdoc/>
    public Task<GoDaddyReply> AddRecordsAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, IReadOnlyList<RegistrarDnsRecord> records, CancellationToken ct)
    {
        // Every record goes out in one PATCH to the domain's records path, mapped with ToWire.
        // ReplaceRecordsAsync maps with ToItem instead.
        var wire = records.Select(GoDaddyRecordMapper.ToWire).ToList();

        return ChangeAsync(
            connection,
            new GoDaddyCall(
                "AddRecords",
                HttpMethod.Patch,
                GoDaddyPaths.Records(domain.Name),
                GoDaddyJson.Write(wire)),
            ct);
    }

    /// <inheritdoc/>
    public Task<GoDaddyReply> ReplaceRecordsAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, RegistrarDnsRecord like, IReadOnlyList<RegistrarDnsRecord> records, CancellationToken ct)
    {
        // The record set is addressed only by the Type and Host of like; its other fields do not
        // affect the path. The PUT body replaces that set with records.
        var path = GoDaddyPaths.RecordSet(domain.Name, GoDaddyRecordMapper.WordOf(like.Type), like.Host);
        var wire = records.Select(GoDaddyRecordMapper.ToItem).ToList();

        return ChangeAsync(
            connection,
            new GoDaddyCall("ReplaceRecords", HttpMethod.Put, path, GoDaddyJson.Write(wire)),
            ct);
    }

    /// <inheritdoc/>
    public Task<GoDaddyReply> DeleteRecordsAsync
        (GoDaddyConnection connection, GoDaddyDomainName domain, RegistrarDnsRecord like, CancellationToken ct)
    {
        // Only Type and Host of like are used, so the DELETE targets the whole set at that path,
        // whatever the other fields of like hold.
        var path = GoDaddyPaths.RecordSet(domain.Name, GoDaddyRecordMapper.WordOf(like.Type), like.Host);

        return ChangeAsync(
            connection,
            new GoDaddyCall("DeleteRecords", HttpMethod.Delete, path),
            ct);
    }

    /// <inheritdoc/>
    public Task<GoDaddyReply<GoDaddyDomainPage>> ListDomainsAsync
        (GoDaddyConnection connection, GoDaddyDomainName? marker, int limit, CancellationToken ct)
    {
        // The limit is formatted with the invariant culture so the digits do not depend on the
        // server's locale. For example, limit 50 with no marker yields only limit=50.
        var query = new List<(string, string)> { ("limit", limit.ToString(System.Globalization.CultureInfo.InvariantCulture)) };

        // A null marker means the first page, so the parameter is left out entirely rather than
        // sent empty.
        if (marker is not null)
        {
            query.Add(("marker", marker.Name));
        }

        var path = GoDaddyPaths.WithQuery("/v1/domains", [.. query]);

        return QueryAsync(
            connection,
            new GoDaddyCall("ListDomains", HttpMethod.Get, path),
            body => ReadDomainPage("ListDomains", body),
            ct);
    }

    /// <inheritdoc/>
    public Task<GoDaddyReply<IReadOnlyList<string>>> GetSuggestionsAsync
        (GoDaddyConnection connection, string query, IReadOnlyList<string> tlds, int limit, CancellationToken ct)
    {
        // Parameters are added in this order: query, then tlds if any, then limit. For example,
        // tlds ["com","net"] becomes tlds=com,net, and an empty list omits tlds.
        var parts = new List<(string, string)> { ("query", query) };

        if (tlds.Count > 0)
        {
            parts.Add(("tlds", string.Join(',', tlds)));
        }

        parts.Add(("limit", limit.ToString(System.Globalization.CultureInfo.InvariantCulture)));

        var path = GoDaddyPaths.WithQuery("/v1/domains/suggest", [.. parts]);

        return QueryAsync(
            connection,
            new GoDaddyCall("GetSuggestions", HttpMethod.Get, path),
            body => ReadSuggestions("GetSuggestions", body),
            ct);
    }

    /// <summary>
    /// Turns the availability JSON into the plugin's availability type.
    /// </summary>
    private static RegistrarAvailability ReadAvailability(string operation, string body)
    {
        var wire = GoDaddyJson.Read<GoDaddyAvailabilityWire>(operation, body);

        // Both flags are nullable, so a missing value counts as false. For example, Available true
        // with Definitive null reports the domain as not available.
        return new RegistrarAvailability(wire.Available == true && wire.Definitive == true);
    }

    /// <summary>
    /// Keys that are null are dropped by OfType&lt;string&gt;, then blank or whitespace keys are
    /// dropped, and the rest keep the API's order.
    /// </summary>
    private static IReadOnlyList<string> ReadAgreementKeys(string operation, string body)
        => GoDaddyJson.ReadList<GoDaddyAgreementWire>(operation, body)
            .Select(agreement => agreement.AgreementKey)
            .OfType<string>()
            .Where(key => !string.IsNullOrWhiteSpace(key))
            .ToList();

    /// <summary>
    /// Each summary row is converted through ReadSummary with the operation name, so any failure
    /// there surfaces as an exception from the query rather than a skipped row.
    /// </summary>
    private static GoDaddyDomainPage ReadDomainPage(string operation, string body)
        => new(
            GoDaddyJson.ReadList<GoDaddyDomainSummaryWire>(operation, body)
                .Select(row => GoDaddyDomainReader.ReadSummary(operation, row))
                .ToList());

    /// <summary>
    /// Suggestions whose Domain is null are skipped. Unlike agreement keys, blank strings are kept.
    /// </summary>
    private static IReadOnlyList<string> ReadSuggestions(string operation, string body)
        => GoDaddyJson.ReadList<GoDaddySuggestionWire>(operation, body)
            .Select(suggestion => suggestion.Domain)
            .OfType<string>()
            .ToList();

    /// <summary>
    /// Any record that FromWire yields as null is filtered out by OfType, so the returned list can
    /// be shorter than the JSON array.
    /// </summary>
    private static IReadOnlyList<RegistrarDnsRecord> ReadRecords(string operation, string body)
        => GoDaddyJson.ReadList<GoDaddyRecordWire>(operation, body)
            .Select(GoDaddyRecordMapper.FromWire)
            .OfType<RegistrarDnsRecord>()
            .ToList();

    /// <summary>
    /// Sends the call and runs read on the body only when the HTTP reply succeeded. A refusal
    /// becomes a Refused reply through FailureOf, and exceptions thrown by read propagate to the
    /// caller.
    /// </summary>
    private async Task<GoDaddyReply<T>> QueryAsync<T>
        (GoDaddyConnection connection, GoDaddyCall call, Func<string, T> read, CancellationToken ct)
        where T : class
    {
        var answer = await _http.SendAsync(connection, call, ct);

        return answer.IsSuccess
            ? GoDaddyReply<T>.Answered(read(answer.Body))
            : GoDaddyReply<T>.Refused(FailureOf(call, answer));
    }

    /// <summary>
    /// Used for PATCH, PUT and DELETE calls where a successful body carries nothing the caller
    /// needs, so it is not read.
    /// </summary>
    private async Task<GoDaddyReply> ChangeAsync
        (GoDaddyConnection connection, GoDaddyCall call, CancellationToken ct)
    {
        var answer = await _http.SendAsync(connection, call, ct);

        return answer.IsSuccess
            ? GoDaddyReply.Accepted
            : GoDaddyReply.Refused(FailureOf(call, answer));
    }

    /// <summary>
    /// Used for purchase, renew and transfer. Unlike ChangeAsync, a success status alone is not
    /// enough: the body must also parse as an order.
    /// </summary>
    private async Task<GoDaddyReply> OrderAsync
        (GoDaddyConnection connection, GoDaddyCall call, CancellationToken ct)
    {
        var answer = await _http.SendAsync(connection, call, ct);

        if (!answer.IsSuccess)
        {
            return GoDaddyReply.Refused(FailureOf(call, answer));
        }

        var order = GoDaddyJson.Read<GoDaddyOrderWire>(call.Operation, answer.Body);

        // A success reply without an order id is treated as an unexpected answer and thrown,
        // rather than reported as Accepted.
        if (order.OrderId is null)
        {
            throw new GoDaddyUnexpectedReplyException(call.Operation, "the answer holds no order");
        }

        return GoDaddyReply.Accepted;
    }

    /// <summary>
    /// Turns a refused HTTP reply into a GoDaddyFailure, or throws when the refusal cannot be
    /// classified.
    /// </summary>
    private GoDaddyFailure FailureOf(GoDaddyCall call, GoDaddyHttpReply reply)
    {
        var error = GoDaddyErrorReader.Read(reply.Status, reply.Body);
        // The call's NotFoundIsAbsence flag is passed to the classifier along with the parsed
        // error.
        var classified = GoDaddyFailures.Classify(error, call.NotFoundIsAbsence);

        // Not-found refusals are kept out of the warning log. A null classification is compared as
        // the enum's default value, so it is logged unless NotFound is that default.
        if (classified.GetValueOrDefault() != GoDaddyFailure.NotFound)
        {
            // The status is logged as its number, and a missing error code is shown as "none".
            _logger.LogWarning(
                "GoDaddy refused {Operation} with HTTP {Status} and code {Code}.",
                call.Operation, (int)reply.Status, error.Code ?? "none");
        }

        // The warning is written before this check, so an unclassified refusal is normally logged
        // first and then thrown instead of returned.
        if (classified is not { } failure)
        {
            throw new GoDaddyUnexpectedReplyException(call.Operation, "the refusal is not one the API documents");
        }

        return failure;
    }
}
