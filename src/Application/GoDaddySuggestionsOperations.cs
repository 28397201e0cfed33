using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;
using RefusalReason = Hostpanel.Sdk.Plugins.Enums.RegistrarRefusalReason;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// The suggestions answer behind the order page's search.
/// </summary>
internal sealed class GoDaddySuggestionsOperations
{
    /// <summary>
    /// Takes <paramref name="api"/>, the gateway to GoDaddy.
    /// </summary>
    /// <param name="api">The gateway.</param>
    public GoDaddySuggestionsOperations(IGoDaddyApi api) => _api = api;

    /// <summary>
    /// Gets suggestions named after the asked-for name, under the tlds the
    /// panel passes, bounded by the limit the panel asks.
    /// </summary>
    /// <param name="context">The connection, the name and the limit.</param>
    /// <param name="ct">Cancels the call.</param>
    /// <returns>The suggestions, or the reason none can be had.</returns>
    public async Task<ValueResult<IReadOnlyList<RegistrarSuggestion>, RefusalReason>> GetSuggestionsAsync(
        RegistrarSuggestionsContext context,
        CancellationToken ct)
    {
        // The settings are checked before the query, so unusable settings are denied even for a
        // blank search.
        GoDaddyConnection? connection = GoDaddyConnection.TryCreate(context.Connection);

        if (connection is null)
        {
            return GoDaddyOutcomes.Denied<IReadOnlyList<RegistrarSuggestion>>();
        }

        // A blank query or a limit below 1 answers an empty list without calling GoDaddy.
        if (string.IsNullOrWhiteSpace(context.Query) || context.Limit < 1)
        {
            return Answer(Array.Empty<RegistrarSuggestion>());
        }

        // The trimmed query is sent. The limit goes to GoDaddy and is applied again to the reply.
        GoDaddyReply<IReadOnlyList<string>> reply = await _api.GetSuggestionsAsync(
            connection,
            context.Query.Trim(),
            context.Tlds,
            context.Limit,
            ct);

        if (reply.Failure is { } failure)
        {
            // Any failure from GoDaddy is refused as operation failed.
            return GoDaddyOutcomes.Refused<IReadOnlyList<RegistrarSuggestion>>(
                failure,
                RefusalReason.OperationFailed);
        }

        // The names are read back as domain names; an entry that is not one
        // is left out, and a name that appears twice is kept once.
        IReadOnlyList<RegistrarSuggestion> suggestions = reply.Value!
            .Select(GoDaddyDomainName.TryParse)
            .OfType<GoDaddyDomainName>()
            .Select(static name => name.Name)
            .Distinct(StringComparer.Ordinal)
            .Take(context.Limit)
            .Select(static name => new RegistrarSuggestion(name, null))
            .ToList();

        // The limit is applied after unparsable and repeated names are dropped, so a reply can
        // yield fewer than the limit. For example, with limit 3 a reply of a.com, a.com, b.com
        // answers a.com and b.com.
        return Answer(suggestions);
    }

    /// <summary>
    /// Wraps suggestions as a done answer.
    /// </summary>
    /// <param name="suggestions">The suggestions.</param>
    /// <returns>The answer.</returns>
    private static ValueResult<IReadOnlyList<RegistrarSuggestion>, RefusalReason> Answer(
        IReadOnlyList<RegistrarSuggestion> suggestions)
    {
        return ValueResult<IReadOnlyList<RegistrarSuggestion>, RefusalReason>.Done(suggestions);
    }

    private readonly IGoDaddyApi _api;
}
