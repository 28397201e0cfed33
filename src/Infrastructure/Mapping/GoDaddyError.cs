namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;

using System.Net;

/// <summary>
/// An error reply reduced to its status, a well-formed error code and the reported field paths.
/// </summary>
internal sealed record GoDaddyError(HttpStatusCode Status, string? Code, IReadOnlyList<string> FieldPaths);
