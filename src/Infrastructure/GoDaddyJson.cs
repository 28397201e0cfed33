using System.Text.Json;
using System.Text.Json.Serialization;

using Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure;

/// <summary>The one place this plugin turns bytes into wire models and models into bytes.</summary>
/// <remarks>
/// The wire models are plain records read through the reflection path. Reading is lenient about members the API
/// adds, because refusing an answer over an unknown field would turn every additive change here into a maintenance
/// release.
/// </remarks>
internal static class GoDaddyJson
{
    /// <summary>
    /// Names are camelCase and match case-sensitively; quoted numbers are refused; null members are
    /// left out of written requests.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy        = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = false,
        NumberHandling              = JsonNumberHandling.Strict,
        DefaultIgnoreCondition      = JsonIgnoreCondition.WhenWritingNull,
    };

    public static string Write<T>(T value) => JsonSerializer.Serialize(value, Options);

    /// <summary>Reads a document or returns <c>null</c> when it is not JSON of the documented shape.</summary>
    public static T? TryRead<T>(string body) where T : class
    {
        try
        {
            // Only JsonException is caught. A body holding the JSON literal null also comes back
            // as null, which Read refuses.
            return JsonSerializer.Deserialize<T>(body, Options);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>Reads a document that must have the shape, or names the operation in the refusal.</summary>
    public static T Read<T>(string operation, string body) where T : class =>
        TryRead<T>(body) ?? throw new GoDaddyUnexpectedReplyException(
            operation, "the answer is not JSON of the documented shape");

    /// <summary>Reads a documented array and refuses an absent element rather than carrying a null through.</summary>
    public static IReadOnlyList<T> ReadList<T>(string operation, string body) where T : class =>
        Read<IReadOnlyList<T>>(operation, body).Select(item => item ?? throw EmptyElement(operation)).ToList();

    private static GoDaddyUnexpectedReplyException EmptyElement(string operation) =>
        new(operation, "the answer has an empty element");
}
