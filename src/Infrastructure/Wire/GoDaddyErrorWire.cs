namespace Renrelia.Hostpanel.Plugins.GoDaddy.Infrastructure.Wire;

/// <summary>
/// Maps GoDaddy Domains API V1 ErrorResponseV1.
/// Code is the error type code; Fields carries per-field validation details.
/// </summary>
internal sealed record GoDaddyErrorWire(string Code, IReadOnlyList<GoDaddyErrorFieldWire> Fields)
{
    /// <summary>
    /// Replaces the record's ToString member list, so only Code is printed and Fields never is.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Code = ").Append(Code);
        return true;
    }
}
