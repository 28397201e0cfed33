namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// A whole estate read back from the enumeration call.
/// </summary>
internal sealed record GoDaddyDomainPage(IReadOnlyList<GoDaddyDomainSummary> Rows);
