namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>The <c>consent</c> object the registration request carries alongside the agreements array.</summary>
/// <remarks>
/// It records who agreed, when, and to which agreement keys.
/// </remarks>
internal sealed record GoDaddyConsentWire(
    string? AgreedAt,
    string? AgreedBy,
    IReadOnlyList<string>? AgreementKeys);
