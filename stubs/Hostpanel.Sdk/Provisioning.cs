// Stands in for the hosting panel's SDK (Hostpanel.Sdk), which cannot be had here: only what the plugin calls.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>The answer of a connection test.</summary>
public sealed class PanelConnectionTestResult
{
    private PanelConnectionTestResult(PanelConnectionOutcome outcome) => Outcome = outcome;

    public PanelConnectionOutcome Outcome { get; }

    public static PanelConnectionTestResult Connected() => new(PanelConnectionOutcome.Connected);

    public static PanelConnectionTestResult Failed(PanelConnectionOutcome outcome) => new(outcome);
}

/// <summary>The panel's HTTP transport, handed to a plugin so that every request leaves through the panel.</summary>
public interface IPanelTransport
{
    HttpClient CreateClient();
}
