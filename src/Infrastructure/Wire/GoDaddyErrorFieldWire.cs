namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>Mirrors GoDaddy's ErrorField struct.</summary>
internal sealed record GoDaddyErrorFieldWire(string Path)
{
}
