/*
 * Builds the request paths for GoDaddy's domains API, each starting from a "/v1/domains" root,
 * with every caller-supplied name, type or host escaped so it stays one path segment.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Configuration;

/// <summary>
/// The paths GoDaddy's domains API is reached at, with each name escaped as a path segment.
/// </summary>
internal static class GoDaddyPaths
{
    public const string Available = "/v1/domains/available";
    public const string Agreements = "/v1/domains/agreements";
    public const string Purchase = "/v1/domains/purchase";
    public const string Domains = "/v1/domains";
    public const string Suggest = "/v1/domains/suggest";

    private const string DomainRoot = "/v1/domains/";
    private const string FlagOn = "true";
    private const string FlagOff = "false";

    /// <summary>
    /// For example "example.com" gives "/v1/domains/example.com", and a "/" inside a name becomes
    /// "%2F" rather than a new segment.
    /// </summary>
    public static string Domain(string name) => DomainRoot + Uri.EscapeDataString(name);

    public static string Contacts(string name) => Domain(name) + "/contacts";

    public static string Renew(string name) => Domain(name) + "/renew";

    public static string Transfer(string name) => Domain(name) + "/transfer";

    public static string Records(string name) => Domain(name) + "/records";

    public static string RecordSet(string name, string type, string host) =>
        Records(name) + "/" + Uri.EscapeDataString(type) + "/" + Uri.EscapeDataString(host);

    /// <summary>
    /// Only values are escaped; keys go in as given, and with no pairs the path ends in a bare "?".
    /// </summary>
    public static string WithQuery(string path, params (string Key, string Value)[] query) =>
        path + "?" + string.Join("&", query.Select(pair => pair.Key + "=" + Uri.EscapeDataString(pair.Value)));

    /// <summary>
    /// Lower-case text, the form written into a query value.
    /// </summary>
    public static string Flag(bool flag) => flag ? FlagOn : FlagOff;
}
