namespace Renrelia.Hostpanel.Plugins.GoDaddy.Domain;

/// <summary>
/// Thrown where the SDK's void contract has nothing an operator could use to act on: that an answer
/// which arrived did not match what GoDaddy's own API document promises, so what it carries may be
/// wrong rather than merely unknown.
/// </summary>
internal sealed class GoDaddyUnexpectedReplyException : Exception
{
    /// <summary>
    /// The reason is followed by a full stop here, so it should not end with one itself.
    /// </summary>
    public GoDaddyUnexpectedReplyException(string operation, string reason)
        : base($"GoDaddy's answer to {operation} is not what the API documents: {reason}.")
    {
    }
}
