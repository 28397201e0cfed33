// Stands in for the hosting panel's SDK (Hostpanel.Sdk), which cannot be had here: only what the plugin calls.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Hostpanel.Sdk.Base;

/// <summary>
/// The base of a registrar plugin: it holds the settings the panel saved for the plugin.
/// </summary>
public abstract class RegistrarProviderBase
{
    private readonly IConfiguration _configuration;

    /// <summary>
    /// The id and the logger are taken as the panel hands them in; the plugin reads neither back from here.
    /// </summary>
    protected RegistrarProviderBase(string pluginId, IConfiguration configuration, ILogger logger)
    {
        _configuration = configuration;
    }

    /// <summary>The saved setting of that name; <c>null</c> when none is saved.</summary>
    protected string? GetConfig(string key) => _configuration[key];
}
