using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.GoDaddy.Application.Interfaces;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Application;

/// <summary>
/// The names of the settings a registrar admin fills in.
/// </summary>
internal static class GoDaddyConfigKeys
{
    /// <summary>
    /// The key of the API key.
    /// </summary>
    public const string ApiKey = "api_username";

    /// <summary>
    /// The key of the API secret. The field name does not say what the
    /// value is.
    /// </summary>
    public const string ApiSecret = "api_key";

    /// <summary>
    /// The key of the consent IP address.
    /// </summary>
    public const string ConsentAddress = "client_ip";

    /// <summary>
    /// The key of the test-environment switch.
    /// </summary>
    public const string TestMode = "test_mode";

    /// <summary>
    /// A fresh install talks to production.
    /// </summary>
    public const bool TestModeDefault = false;
}
