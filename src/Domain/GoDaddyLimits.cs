namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>The bounds the adapter trusts, copied from the OpenAPI schema rather than invented.</summary>
internal static class GoDaddyLimits
{
    public const int MinLength = 1;

    public const int MinYears = 1;

    public const int MaxYears = 10;

    public const int DomainPageSize = 100;

    public const int ConnectionProbeSize = 1;

    public const int MaxNameservers = 13;

    /// <summary>
    /// Measured after the trailing dot is removed, so "example.com." counts as 11.
    /// </summary>
    public const int MaxNameLength = 253;

    public const int MaxLabelLength = 63;

    public const int MaxCredentialLength = 128;

    /// <summary>
    /// 4 × 1024 × 1024 is 4,194,304 bytes.
    /// </summary>
    public const int MaxResponseBytes = 4 * 1024 * 1024;

    public static readonly TimeSpan ResponseDeadline = TimeSpan.FromSeconds(30);
}
