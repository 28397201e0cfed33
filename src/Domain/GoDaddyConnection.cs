using System.Text;

using Hostpanel.Sdk.Plugins.Registrar;

using Renrelia.Hostpanel.Plugins.GoDaddy.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>What one GoDaddy registrar account needs to be spoken to — and who is asking.</summary>
internal sealed record GoDaddyConnection(string Key, string Secret, string? ConsentAddress, Uri BaseUri)
{
    /// <summary>The connection on <paramref name="connection"/>; <c>null</c> for one unusable or unsafe.</summary>
    public static GoDaddyConnection? TryCreate(RegistrarConnection connection)
    {
        // Trimming first lets pasted surrounding whitespace pass the shape check. A null for
        // either credential means no connection.
        string? key = connection.AccountName?.Trim();
        string? secret = connection.ApiKey?.Trim();
        // Checked before any header is built, so a line break or other stray character never
        // reaches a request header.
        if (key is null || secret is null || !IsCredential(key) || !IsCredential(secret))
        {
            return null;
        }

        // Test mode selects the OTE host, and an operator URL must then match that environment's
        // host, not the other one.
        GoDaddyEnvironment environment = connection.TestMode ? GoDaddyEnvironment.Ote : GoDaddyEnvironment.Production;
        Uri? baseUri = ResolveBase(connection.ApiUrl, environment);
        // An unusable client address only leaves ConsentAddress null; it does not reject the
        // connection.
        return baseUri is null ? null : new GoDaddyConnection(key, secret, GoDaddyConsentAddress.TryParse(connection.ClientIp), baseUri);
    }

    /// <summary>
    /// A credential element in the shape GoDaddy issues — an ASCII letter, a digit, a dash or an
    /// underscore; checked before it is set as a header.
    /// </summary>
    private static bool IsCredential(string text) => text.Length is >= GoDaddyLimits.MinLength and <= GoDaddyLimits.MaxCredentialLength
        && text.All(static character => char.IsAsciiLetterOrDigit(character) || character is '-' or '_');

    /// <summary>
    /// The host to send to, normalized to <see cref="Uri.UriSchemeHttps"/> with a trailing slash, for
    /// the environment's official host or an operator-supplied HTTPS origin that is an exact official
    /// host. Any URL part GoDaddyHttp appends by relative resolution must be empty; otherwise connection
    /// test would succeed while that client fails before sending credentials.
    /// </summary>
    private static Uri? ResolveBase(string? apiUrl, GoDaddyEnvironment environment)
    {
        string officialHost = GoDaddyEndpoints.HostOf(environment);
        Uri fallback = new(Uri.UriSchemeHttps + Uri.SchemeDelimiter + officialHost + "/");
        if (string.IsNullOrWhiteSpace(apiUrl))
        {
            return fallback;
        }

        // The fallback is returned, not the parsed uri, so a host typed in other letter case still
        // comes out in the official spelling. Anything else, such as another host, a port, a path
        // or a query, gives null and so no connection.
        return Uri.TryCreate(apiUrl.Trim(), UriKind.Absolute, out Uri? uri)
            && uri.Scheme == Uri.UriSchemeHttps
            && uri.IsDefaultPort
            && uri.UserInfo.Length is 0
            && uri.AbsolutePath == "/"
            && uri.Query.Length is 0
            && uri.Fragment.Length is 0
            && string.Equals(uri.Host, officialHost, StringComparison.OrdinalIgnoreCase)
                ? fallback
                : null;
    }

    /// <summary>The members as text, with the credentials masked.</summary>
    private bool PrintMembers(StringBuilder builder)
    {
        // This replaces the record's generated member text, so ToString, and any log built from
        // it, never shows the key or the secret.
        builder.Append("Key = ***, Secret = ***, ConsentAddress = ").Append(ConsentAddress);
        builder.Append(", BaseUri = ").Append(BaseUri);
        return true;
    }
}
