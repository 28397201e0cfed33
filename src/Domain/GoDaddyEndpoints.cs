/*
 * Maps a configured environment to one of two fixed API host names, given without scheme or path.
 */
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// GoDaddy's two hosts, chosen by how the registrar is configured.
/// </summary>
internal static class GoDaddyEndpoints
{
    public const string ProductionHost = "api.godaddy.com";
    public const string OteHost = "api.ote-godaddy.com";

    /// <summary>
    /// Any value other than the two named members, such as an integer cast to the enum, throws
    /// ArgumentOutOfRangeException rather than falling back to a host.
    /// </summary>
    public static string HostOf(GoDaddyEnvironment environment) =>
        environment switch
        {
            GoDaddyEnvironment.Production => ProductionHost,
            GoDaddyEnvironment.Ote => OteHost,
            _ => throw new ArgumentOutOfRangeException(
                nameof(environment),
                environment,
                "Not a GoDaddy environment."
            ),
        };
}
