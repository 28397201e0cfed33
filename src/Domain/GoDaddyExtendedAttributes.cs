namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// GoDaddy takes no extended attributes, so any populated bag cannot be sent.
/// </summary>
internal static class GoDaddyExtendedAttributes
{
    /// <summary>
    /// An empty bag can be sent; any single entry cannot.
    /// </summary>
    public static bool CannotBeSent(
        IReadOnlyDictionary<string, string> attributes
    ) => attributes.Count > 0;
}
