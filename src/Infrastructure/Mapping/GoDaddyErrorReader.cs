/*
 * Reduces an error reply to its status, a well-formed code and a capped list of field paths. A
 * body that is missing or cannot be read still gives an error carrying just the status.
 */
namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Mapping;

using System.Net;
using Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

internal static class GoDaddyErrorReader
{
    private const int MaxCodeLength = 64;

    private const int MaxPaths = 20;

    private const int MaxPathLength = 200;

    public static GoDaddyError Read(HttpStatusCode status, string? body)
    {
        var wire = GoDaddyJson.TryRead<GoDaddyErrorWire>(body);
        var code = wire?.Code;
        var error = code is not null && IsCode(code) ? code : null;

        // Null entries and null paths are skipped. Paths that are empty or longer than 200
        // characters are dropped, and at most 20 are kept, in reply order.
        var fields = (wire?.Fields ?? Array.Empty<GoDaddyErrorFieldWire>())
            .OfType<GoDaddyErrorFieldWire>()
            .Select(field => field.Path)
            .OfType<string>()
            .Where(path => path.Length is > 0 and <= MaxPathLength)
            .Take(MaxPaths)
            .ToList();

        return new(status, error, fields);
    }

    /// <summary>
    /// "INVALID_BODY" passes. "invalid_body", "1ERR" and codes over 64 characters are dropped as
    /// null.
    /// </summary>
    private static bool IsCode(string text) =>
        text.Length is >= 1 and <= MaxCodeLength && char.IsAsciiLetterUpper(text[0]) && text.All(IsCodeCharacter);

    private static bool IsCodeCharacter(char character) =>
        char.IsAsciiLetterUpper(character) || char.IsAsciiDigit(character) || character == '_';
}
