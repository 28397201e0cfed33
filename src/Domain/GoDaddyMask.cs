/*
 * Provides one shared constant, the three-asterisk string, from an internal static class.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

internal static class GoDaddyMask
{
    public const string Text = "***";
}
