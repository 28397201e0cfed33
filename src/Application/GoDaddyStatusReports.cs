using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// The wording a registrar reports on a status check, kept with the checks
/// that write it.
/// </summary>
internal static class GoDaddyStatusReports
{
    /// <summary>
    /// When the key answers production.
    /// </summary>
    public const string Live = "Connected to the GoDaddy production API.";

    /// <summary>
    /// When the key answers the OTE test environment, which sells nothing.
    /// </summary>
    public const string TestEnvironment = "Connected to the GoDaddy OTE test environment, " +
        "where no real domain is registered. Switch test mode off to sell domains.";

    /// <summary>
    /// When the key works but no usable consent IP address is saved.
    /// </summary>
    public const string ConsentAddressMissing = "Connected, but no consent IP address is saved, or it is not " +
        "a full IPv4 or IPv6 address, so every registration and " +
        "transfer that comes without the address of the buyer is refused until one is saved.";

    /// <summary>
    /// When the settings are not usable.
    /// </summary>
    public const string NotConfigured = "The API key or the API secret is not saved, or it is not usable.";

    /// <summary>
    /// When GoDaddy answers but refuses the key.
    /// </summary>
    public const string AccessDenied = "GoDaddy refused the key pair. Check that it belongs to the right " +
        "environment. GoDaddy also limits the Domains API to accounts with " +
        "enough domains, and refuses a smaller account whatever the key.";

    /// <summary>
    /// When GoDaddy cannot be reached or answers something the plugin does
    /// not read.
    /// </summary>
    public const string Unreachable = "GoDaddy could not be reached or gave an answer the plugin cannot read.";

    /// <summary>
    /// Reports what a connection test means for the registrar.
    /// </summary>
    /// <param name="test">The test's answer.</param>
    /// <param name="connection">What the key is, to say which environment the key opened.</param>
    /// <returns>The panel's report.</returns>
    public static PluginStatusReport From(PanelConnectionTestResult test, RegistrarConnection connection)
    {
        // Every outcome other than the three named here, including any added later, reports
        // unreachable.
        return test.Outcome switch
        {
            PanelConnectionOutcome.Connected => Connected(connection),
            PanelConnectionOutcome.InvalidSettings =>
                new PluginStatusReport(PluginHealth.Error, NotConfigured),
            PanelConnectionOutcome.AccessDenied =>
                new PluginStatusReport(PluginHealth.Error, AccessDenied),
            _ => new PluginStatusReport(PluginHealth.Error, Unreachable),
        };
    }

    /// <summary>
    /// Reports a connection that GoDaddy accepted. A missing consent
    /// address is reported first, then which environment the key opened.
    /// </summary>
    /// <param name="connection">The key pair.</param>
    /// <returns>The panel's report.</returns>
    private static PluginStatusReport Connected(RegistrarConnection connection)
    {
        // The key pair has already been accepted at this point, so settings that fail to narrow
        // still get the consent warning, not an error.
        GoDaddyConnection? narrowed = GoDaddyConnection.TryCreate(connection);

        // The consent check comes before the environment check. A test-mode key without a consent
        // address therefore shows the consent warning, not the test one.
        if (narrowed?.ConsentAddress is null)
        {
            return new PluginStatusReport(PluginHealth.Warning, ConsentAddressMissing);
        }

        // A working test key is a warning, not ok, because nothing real is registered there.
        return connection.TestMode
            ? new PluginStatusReport(PluginHealth.Warning, TestEnvironment)
            : new PluginStatusReport(PluginHealth.Ok, Live);
    }
}
