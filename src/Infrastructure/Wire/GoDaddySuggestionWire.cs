namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>
/// Maps a single item from the Domains V1 GET /v1/domains/available response array
/// (DomainSuggestion).
/// </summary>
internal sealed record GoDaddySuggestionWire(string Domain);
