using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// The words GoDaddy answers with where a domain's registration is.
/// </summary>
internal static class GoDaddyStatusWords
{
    public const string Active = "ACTIVE";

    /// <summary>
    /// Ordinal, so case matters: "cancelled" is not matched and reads as Pending.
    /// </summary>
    private static readonly HashSet<string> FailedWords = new(StringComparer.Ordinal)
    {
        "CANCELLED",
        "CONFISCATED",
        "EXPIRED_REASSIGNED",
        "REVERTED",
        "TRANSFERRED_OUT",
        "UPDATED_OWNERSHIP",
    };

    /// <summary>
    /// Each prefix ends in an underscore, so "CANCELLED_X" matches while "CANCELLED" itself is
    /// caught only by the set above.
    /// </summary>
    private static readonly string[] FailedPrefixes = { "FAILED_", "CANCELLED_", "UPDATED_OWNERSHIP_" };

    /// <summary>
    /// Reads a registry word, giving a word the adapter has never met the benefit of the doubt.
    /// </summary>
    /// <remarks>
    /// Failed is kept for the words that end a registration and for the FAILED_*, CANCELLED_* and
    /// UPDATED_OWNERSHIP_* families, so a word that means nothing there, such as RESTORABLE for a
    /// domain still in redemption, is Pending rather than a verdict. No word at all is Pending too.
    /// </remarks>
    public static GoDaddyDomainStatus Parse(string? word)
    {
        if (word is null) return GoDaddyDomainStatus.Pending;
        // Ordinal too, so "active" in lower case reads as Pending, not Active.
        if (string.Equals(word, Active, StringComparison.Ordinal)) return GoDaddyDomainStatus.Active;

        return IsTerminal(word) ? GoDaddyDomainStatus.Failed : GoDaddyDomainStatus.Pending;
    }

    private static bool IsTerminal(string word) => FailedWords.Contains(word)
        || FailedPrefixes.Any(prefix => word.StartsWith(prefix, StringComparison.Ordinal));
}
