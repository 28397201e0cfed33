namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>One element of <c>GET /v1/domains/agreements</c>: an agreement the API wants recorded.</summary>
internal sealed record GoDaddyAgreementWire(string? AgreementKey);
