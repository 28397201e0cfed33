/*
 * Holds the query-string parameter names used on GoDaddy v1 requests, plus one parameter value.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Configuration;

internal static class GoDaddyQueryKeys
{
    public const string Domain = "domain";
    public const string CheckType = "checkType";
    /// <summary>
    /// FullCheck is a value, not a key: the availability check always sends it as checkType.
    /// </summary>
    public const string FullCheck = "FULL";
    public const string ForTransfer = "forTransfer";
    public const string Tlds = "tlds";
    public const string Privacy = "privacy";
    public const string Limit = "limit";
    public const string Marker = "marker";
    public const string Query = "query";
}
